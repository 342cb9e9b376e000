/*
 * One callback carrying a light list, a room light mode, a scheduler and a Java Boolean object,
 * which can be null.
 */
using System;
using System.Collections.Generic;
using Java.Lang;

namespace EvneRex
{
    public interface ILightingView
    {
        void OnLightsExpandClick(List<Veltelio.ControllerObject> _lights, Veltelio.RoomLightModus roomLightModus, Veltelio.LightScheduler scheduler, Java.Lang.Boolean noSaveButton);
    }
}
