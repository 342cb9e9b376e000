/*
 * One callback carrying the sender object and a bool on/off state.
 */
using Android.Views;
using System;

namespace EvneRex.Interfaces
{
    public interface ISwitchView
    {
        void SwitchClicked(Object sender, bool on);
    }
}
