/*
 * One callback needing a Scheduler and a save handler; the rule, delete and edit handlers are
 * optional and null by default.
 */
using System;

namespace EvneRex
{
    public interface ILightingModalView
    {
        void OnTimelineClick(Scheduler scheduler, EventHandler onSaveClick, Rule ActiveRule = null, EventHandler onDeleteClick = null, EventHandler onEditClick = null);

    }
}
