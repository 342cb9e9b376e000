/*
 * Callbacks for bubbles keyed by a string group id: moves report a bubble id and an x position,
 * and a move's end adds a details string.
 */
using System;

namespace EvneRex
{
    public interface ISchedulerDayView
    {
        void OnBubbleWasMoved(String groupId, int bubbleId, float x);

        void OnBubbleClick(String groupId);

        void BubbleEndMoving(String groupId, String details);

        void BubbleStartMoving();
    }
}
