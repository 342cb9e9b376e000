/*
 * Slide and release report a Boolean isItMin flag with a Double temp; OnDown takes nothing.
 */
using System;

namespace EvneRex.Interfaces
{
    public interface IDoubleSliderView
    {
        void OnSliderSlided(Boolean isItMin, Double temp);

        void OnDown();

        void OnUp(Boolean isItMin, Double temp);
    }
}
