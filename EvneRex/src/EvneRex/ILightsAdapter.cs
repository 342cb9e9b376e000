/*
 * One callback taking an action title as a System.String.
 */
using System;

namespace EvneRex
{
    public interface ILightsAdapter
    {
        void OnLightClick(String actionTitle);
    }
}
