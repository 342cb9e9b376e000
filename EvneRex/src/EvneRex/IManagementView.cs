/*
 * Like the modal timeline callbacks, but without a Scheduler: only the save handler is required,
 * and the rest default to null.
 */
using System;
using Android.Runtime;

namespace EvneRex
{
    public interface IManagementView
    {
        void OnTimelineClick(EventHandler onSaveClick, Rule ActiveRule = null, EventHandler onDeleteClick = null, EventHandler onEditClick = null);

    }
}
