/*
 * Callbacks for the silent and speaker toggles, rejecting a call, and entering conversation mode.
 */
using Android.Views;
using System;
using EvneRex.PortSip;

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
