using Android.Views;
using System;
using EvneRex.PortSip;
using static EvneRex.Fragments.OpenDoorHistoryFragment;

namespace EvneRex.Interfaces
{
    public interface ICallView
    {
        void OnSilentClick(Boolean on);

        void OnSpeakersClick(Boolean on);

        void OnRejectClick();

        void OnConversationModeEntered();
    }
}
