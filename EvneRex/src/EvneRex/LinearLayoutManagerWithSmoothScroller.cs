/*
 * A LinearLayoutManager, vertical by default, whose smooth scrolls end with the target item
 * aligned to the start of the list. The scroll runs at a fixed speed scaled by screen density.
 */
using Android.Content;
using AndroidX.RecyclerView.Widget;

namespace EvneRex
{
    public class LinearLayoutManagerWithSmoothScroller: LinearLayoutManager
    {
        public LinearLayoutManagerWithSmoothScroller(Context context) : base(context, LinearLayoutManager.Vertical, false)
        {
        }

        public LinearLayoutManagerWithSmoothScroller(Context context, int orientation, bool reverseLayout) : base(context, orientation, reverseLayout)
        {
        }

        /// <summary>
        /// Replaces the stock smooth scroll with a TopSnappedSmoothScroller aimed at the given
        /// position; the state argument is not used.
        /// </summary>
        public override void SmoothScrollToPosition(RecyclerView recyclerView, RecyclerView.State state, int position)
        {
            var topSnappedSmoothScroller = new TopSnappedSmoothScroller(recyclerView.Context, this);
            topSnappedSmoothScroller.TargetPosition = position;
            this.StartSmoothScroll(topSnappedSmoothScroller);
        }

        class TopSnappedSmoothScroller: LinearSmoothScroller
        {
            LinearLayoutManager _outerThis;
            public TopSnappedSmoothScroller(Context context, LinearLayoutManager outerThis) : base(context)
            {
                _outerThis = outerThis;
            }

            public override Android.Graphics.PointF ComputeScrollVectorForPosition(int targetPosition)
            {
                // Delegates to the layout manager, so the scroll direction follows its orientation
                // and reverse-layout setting.
                return _outerThis.ComputeScrollVectorForPosition(targetPosition);
            }

            protected override int VerticalSnapPreference => LinearSmoothScroller.SnapToStart;

            /// <summary>
            /// Returns milliseconds per pixel. At density 2.0 this is 1.25 ms, so about 800 pixels
            /// take roughly one second.
            /// </summary>
            protected override float CalculateSpeedPerPixel(Android.Util.DisplayMetrics displayMetrics)
            {
                return (2.5f / displayMetrics.Density);
            }
        }

    }
}
