/*
 * Moves or hides the parent view that sits over a horizontally scrolled zone list while the list
 * scrolls. Nothing happens until Activated is set. Each scroll reads from the adapter the position
 * of a tracked item and of the last item of its group, and remembers them. Their left edges then
 * decide whether the parent view is pinned, slides out with the group, or is hidden.
 */
using System;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Content;
using Android.Util;

namespace EvneRex
{
    public class ZoneOnScrollListener : RecyclerView.OnScrollListener
    {
        LinearLayoutManager LayoutManager;
        ZoneListParentItemView zoneParentView;
        ZoneNavigationAdapter adapter;
        /// <summary>
        /// Kept from the last scroll that had a valid last-child position, so the view can still be
        /// placed when the adapter reports -1.
        /// </summary>
        int lastSelectedPosition = -1;
        int lastSelectedLastChildPosition = -1;
        float lastDifference = 0;
        /// <summary>
        /// Last known left edge of the last child, held while that child is off screen.
        /// </summary>
        float lastOffsetChild = 1;
        
        public bool Activated { get; set; } = false;
        public bool SelfMode { get; set; } = false;

        public ZoneOnScrollListener(LinearLayoutManager layoutManager, ZoneListParentItemView zoneParentView, ZoneNavigationAdapter adapter) : base()
        {
            this.LayoutManager = layoutManager;
            this.zoneParentView = zoneParentView;
            this.adapter = adapter;
        }

        public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
        {
            base.OnScrolled(recyclerView, dx, dy);

            if (!Activated)
                return;

            // mudanca por causa do self no navigation e nao no setup

            var selectedPosition = adapter.GetSelectedPosition;
            var selectedPositionChildLast = adapter.GetSelectedItemLastChildPosition;

            if (!SelfMode)
            {
                // Outside SelfMode the parent and sibling positions are tracked instead, and the
                // parent view's selection is reset.
                selectedPosition = adapter.GetSelectedParentPosition;
                selectedPositionChildLast = adapter.GetSelectedBrotherPosition;
                zoneParentView.SetSelection(new System.Guid());                
            }

            if (selectedPositionChildLast != -1)
            {
                lastSelectedPosition = selectedPosition;
                lastSelectedLastChildPosition = selectedPositionChildLast;
            }

            // FindViewByPosition gives null for items not laid out, so a null offset means off
            // screen.
            var viewLeft = LayoutManager.FindViewByPosition(lastSelectedPosition)?.Left;
            var offsetPositionSelect = viewLeft == null ? (float?)null : viewLeft;

            viewLeft = LayoutManager.FindViewByPosition(lastSelectedLastChildPosition)?.Left;
            var offsetPositionLast = viewLeft == null ? (float?)null : viewLeft;

            if(offsetPositionLast != null)
                lastOffsetChild = offsetPositionLast.Value;

            // Right edge of the parent view if placed at the last child's left: left -120 with
            // width 300 gives 180, still showing; 0 or less means fully gone.
            var difference =  lastOffsetChild + zoneParentView.Width;

            if ((offsetPositionSelect >= 0 && offsetPositionSelect != null) || difference <= 0 || (difference == lastDifference && difference < 200f && offsetPositionSelect == null && offsetPositionLast == null)) // equal when end of the list
            {
                var firstPosition = LayoutManager.FindFirstCompletelyVisibleItemPosition();
                if (adapter.GetItemByPosition(firstPosition).Parent?.Id == zoneParentView.GetCurrentZone.Id)
                    zoneParentView.SetX(0);
                else
                    zoneParentView.Visibility = ViewStates.Gone;
            }
            else
            {
                zoneParentView.Visibility = ViewStates.Visible;
                // Slides the parent view out together with the group's last child.
                if (offsetPositionLast != null && lastOffsetChild <= 0)
                {
                    zoneParentView.SetX(lastOffsetChild);
                }
                else if (offsetPositionSelect == null && offsetPositionLast == null)
                {
                    zoneParentView.Visibility = ViewStates.Gone;
                }
                else
                {
                    zoneParentView.SetX(0);
                }
            }

            // Compared against on the next scroll to detect an unchanged position.
            lastDifference = lastOffsetChild + zoneParentView.Width;

        }
    }
}
