/*
 * One callback needing a Scheduler and a save handler; the rule, delete and edit handlers default
 * to null.
 */
using System;
using Android.Runtime;

namespace EvneRex
{
    public interface IBlindsModalView
    {
        void OnTimelineClick(Scheduler scheduler, EventHandler onSaveClick, Rule ActiveRule = null, EventHandler onDeleteClick = null, EventHandler onEditClick = null);

    }
}
