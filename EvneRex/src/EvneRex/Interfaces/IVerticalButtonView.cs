/*
 * One callback that receives a single Boolean selected flag.
 */
using System;

namespace EvneRex.Interfaces
{
    public interface IVerticalButtonView
    {
        void SelectedFeedback(Boolean selected);
    }
}
