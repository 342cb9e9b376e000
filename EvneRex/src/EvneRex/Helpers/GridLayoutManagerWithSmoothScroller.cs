/*
 * Grid layout manager whose smooth scrolls end with the target item aligned to the top of the
 * list, at a pace set by screen density. SmoothScrollToPosition builds a TopSnappedSmoothScroller
 * for the requested position and starts it.
 */
using AndroidX.RecyclerView.Widget;
using Android.Content;
using Android.Graphics;
using Android.Util;

namespace EvneRex.Helpers
{
    public class GridLayoutManagerWithSmoothScroller : GridLayoutManager
    {
        /// <summary>
        /// Asks the outer grid manager for the scroll direction toward targetPosition, and snaps
        /// the target to the start vertically.
        /// </summary>
        class TopSnappedSmoothScroller : LinearSmoothScroller
        {
            private GridLayoutManager _outerThis;

            public TopSnappedSmoothScroller(Context context,GridLayoutManager outerThis) : base(context)
            {
                _outerThis = outerThis;
            }

            public override PointF ComputeScrollVectorForPosition(int targetPosition)
            {
                return this._outerThis.ComputeScrollVectorForPosition(targetPosition);
            }

            protected override int VerticalSnapPreference
            {
                get
                {
                    return (SnapToStart);
                }
            }

            protected override float CalculateSpeedPerPixel(DisplayMetrics displayMetrics)
            {
                // This is the time in milliseconds to scroll one pixel. At density 2 it is 2.5 / 2
                // = 1.25 ms, so 1000 px take about 1.25 s.
                return 2.5f / displayMetrics.Density;
            }
        }

        // constructor member functions
        public GridLayoutManagerWithSmoothScroller(Context context) : base(context, 1, 1, false) { }
        public GridLayoutManagerWithSmoothScroller(Context context, int spanCount, int orientation, bool reverseLayout) : base(context, spanCount, orientation, reverseLayout) { }

        public override void SmoothScrollToPosition(RecyclerView recyclerView, RecyclerView.State state, int position)
        {
            // A new scroller is built for each request and given the target position before it
            // starts.
            var topSnappedSmoothScroller = new TopSnappedSmoothScroller(recyclerView.Context, this);
            topSnappedSmoothScroller.TargetPosition = position;
            StartSmoothScroll(topSnappedSmoothScroller);
        }
    }
}
