/*
 * Horizontal linear layout manager that shrinks each item's second child by its distance from the
 * given centre x as the list scrolls. The scale is 1 at the centre and falls linearly to 0.8 at x
 * = 0 and at x = 2·center.
 */
using Android.Content;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace EvneRex.Helpers
{
    public class TransformationLinearLayoutManager : LinearLayoutManager
    {
        int center;
        int max;
        float scope = 0.2f;
        public TransformationLinearLayoutManager(Context context, int center) : base(context, Horizontal, false)
        {
            this.center = center;
            max = center * 2;
        }

        public override void OffsetChildrenHorizontal(int dx)
        {
            base.OffsetChildrenHorizontal(dx);
            // A zero offset moves nothing, so the scales are left as they are.
            if (dx == 0)
                return;

            var amountOfButtons = ChildCount;
            for (int i = 0; i < amountOfButtons; i++)
            {
                // Each item is expected to be a LinearLayout; its child at index 1 is the view
                // that gets scaled.
                var layout = GetChildAt(i) as LinearLayout;
                var view = layout.GetChildAt(1);

                // x is the item's horizontal midpoint in the parent's coordinates.
                var x = layout.GetX() + layout.Width / 2;

                if (x >= center)
                {
                    // Right of centre: with center 500 and x 750, the scale is 1 − 250·0.2/500 =
                    // 0.9.
                    var scale = 1f - ((x - center) * scope / center);
                    view.ScaleY = scale;
                    view.ScaleX = scale;
                }
                else if (x <= center)
                {
                    // Left of centre: with center 500 and x 250, the scale is 1 − (0.2 −
                    // 250·0.2/500) = 0.9; at x 0 it is 0.8.
                    var scale = 1.0f - (scope - (x * scope / center));
                    view.ScaleY = scale;
                    view.ScaleX = scale;
                }
                else
                {
                    view.ScaleY = 1.0f;
                    view.ScaleX = 1.0f;
                }
            }
        }
    }
}
