/*
 * Shows one introduction page. The page's image and title are taken from an Introduction object.
 * OnCreateView inflates the layout, fills in the title, and loads the image with Glide. The
 * UserVisibleHint setter reports the page's Position to parentDelegate whenever the page becomes
 * visible. IntroductionPageAdapter supplies both the Introduction and the delegate.
 */
using AndroidX.Fragment.App;
using Bumptech.Glide;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using EvneRex.Models;
using EvneRex.Interfaces;

namespace EvneRex
{
    public class IntroductionFragment: Fragment
    {
        private Introduction Introduction;

        internal IIntroductionFragment parentDelegate;
        /// <summary>
        /// Android uses the parameterless constructor when it recreates a fragment. Introduction
        /// then stays null, so OnCreateView returns the bare layout.
        /// </summary>
        public IntroductionFragment()
        { }
        public IntroductionFragment(Introduction introduction)
        {
            Introduction = introduction;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup viewGrp, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.introduction_fragment_layout, viewGrp, false);
            ImageView img = view.FindViewById<ImageView>(Resource.Id.backgroundImage);
            TextView titleText = view.FindViewById<TextView>(Resource.Id.titleText);

            if (Introduction == null)
                return view;

            titleText.Text = Introduction.Title;

            // Phones get a fixed 30sp title. Tablets keep the size set in the layout.
            if (!EvneRex.ScreenHelper.IsTablet)
            {
                titleText.SetTextSize(ComplexUnitType.Sp, 30);
            }

            // Only the first page gets the extra space below its title. The 90 is in dp, so it is
            // converted to pixels for the current screen density.
            if (Introduction.Position == 0)
            {
                int bottom = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 90, Resources.DisplayMetrics);
                titleText.SetPadding(0, 0, 0, bottom);
            }

            Glide.With(Context)
                .Load(Introduction.Image)
                .Into(img);

            return view;
        }

        public override bool UserVisibleHint {
            get
            {
                return base.UserVisibleHint;
            }
            set
            {
                base.UserVisibleHint = value;
                // The parent is told only when the hint turns on. Hiding a page sends nothing.
                if (value)
                {
                    parentDelegate?.ShowingFragmentPosition(Introduction.Position);
                }
            }
        }

    }
}
