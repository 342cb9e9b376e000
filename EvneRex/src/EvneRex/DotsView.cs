/*
 * Shows a row of dot indicators with at most one dot marked as selected. SetParams rebuilds every
 * dot from scratch inside the inflated DotsLayout and hides the whole control when there are fewer
 * than two dots. Select then only flips each existing dot's Selected state. SetParams must
 * therefore run before Select, or Select has no dots to update.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace EvneRex
{
    [Register("com.veltelio.DotsView")]
    public class DotsView : LinearLayout
    {
        Context _context;
        internal static float ControlHeight = 42f;

        internal int selectedPosition;

        [Bind(Resource.Id.dotsLayout)]
        public LinearLayout DotsLayout { get; private set; }

        List<View> dots = new List<View>();

        public DotsView(Context context) : base(context)
        {
            Initialize(context);
        }

        public DotsView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public DotsView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        /// <summary>
        /// Inflation comes first so the dotsLayout child is already in this view's hierarchy when
        /// the bindings are set up.
        /// </summary>
        void Initialize(Context context)
        {
            View.Inflate(context, Resource.Layout.DotsViewLayout, this);
            Utils.InitializeBindings(this);
            this._context = context;
        }

        public void SetParams(int initDotsCount, int selectedPosition, ThemeHelper ThemeHelper)
        {
            this.selectedPosition = selectedPosition;

            // A new list replaces the old one and RemoveAllViews clears the previous dots, so
            // repeated calls replace the dots rather than adding to them.
            dots = new List<View>();

            this.DotsLayout.RemoveAllViews();

            // ApplyDimension converts dp to pixels for the screen density. At density 2.0, 8 dp
            // becomes 16 px and 10 dp becomes 20 px, and the int casts drop any fraction.
            int DOT_MARGIN = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 8, this.Resources.DisplayMetrics);
            int DOT_SIZE = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 10, this.Resources.DisplayMetrics);

            for (int i = 0; i < initDotsCount; i++)
            {
                // Only the dot whose index equals selectedPosition starts Selected, so a position
                // outside 0..count-1 leaves every dot unselected.
                View dot = new View(_context)
                {
                    Background = (Drawable)ThemeHelper.GetDotSelector(),
                    Selected = (i == selectedPosition)
                };
                dots.Add(dot);

                // Each dot is a DOT_SIZE (10 dp) square with DOT_MARGIN (8 dp) on each side.
                DotsLayout.AddView(dot, new LayoutParams(DOT_SIZE, DOT_SIZE));

                (dot.LayoutParameters as LayoutParams).SetMargins(DOT_MARGIN, 0, DOT_MARGIN, 0);
                dot.RequestLayout();
            }

            // With zero or one dot the control is Gone and takes no layout space; with two or more
            // it is Visible.
            if (initDotsCount < 2)
            {
                this.Visibility = ViewStates.Gone;
            }
            else
            {
                this.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Changes only the Selected flags of the dots built by SetParams. An out-of-range position
        /// clears them all, but it is still stored in selectedPosition.
        /// </summary>
        public void Select(int selectedPosition)
        {
            this.selectedPosition = selectedPosition;

            for (int i = 0; i < dots.Count; i++)
            {
                dots[i].Selected = i == selectedPosition;
            }
        }
    }
}
