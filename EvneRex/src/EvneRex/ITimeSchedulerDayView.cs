/*
 * Callbacks for timelines keyed by a string group id, covering moves with an x position, clicks,
 * drag start and end, tooltip show and hide, and opening details.
 */
using Android.Views;
using EvneRex.Views;
using System;

namespace EvneRex
{
    public interface ITimeSchedulerDayView
    {
        void OnTimelineWasMoved(String groupId, int timelineId, float x);

        void OnTimelineClick(String groupId);

        void TimelineEndMoving(String groupId, String details);

        void TimelineStartMoving();

        /// <summary>
        /// The type selects one of the NonTouchableCircleButtonTypes colours; the details text, x,
        /// circle width and a View come with it.
        /// </summary>
        void ShowTooltip(NonTouchableCircleButtonTypes type, String details, float x, int circleWidth, View view);

        void HideTooltip();

        void ShowTimelineDetails(String groupId);
    }
}
