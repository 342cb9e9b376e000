/*
 * Runs an introduction slideshow in a ViewPager, with tab dots and two text buttons. OnCreate
 * reads whether the activity was opened from help, picks the tablet or phone layout, and routes
 * page selection to ShowingFragmentPosition. That method remembers the page and switches the
 * buttons when the last slide is shown. Both buttons end in LeftButtonClick, which on a first run
 * saves that the introduction was seen and opens AutomationActivity before finishing. Orientation
 * and screen-size changes are handled in place by rebuilding the adapter.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Tabs;
using EvneRex.Adapters;
using EvneRex.Interfaces;
using EvneRex.Models;
using System;

namespace EvneRex
{
    [Activity(ConfigurationChanges = ConfigChanges.Orientation
                                    | ConfigChanges.ScreenSize, ScreenOrientation = Android.Content.PM.ScreenOrientation.Behind, Theme = "@style/VeltelioDarkTheme")]
    public class IntroductionActivity : BaseActivity, IIntroductionFragment
    {
        [Bind(Resource.Id.left_btn)]
        TextView LeftButton { get; set; }
        [Bind(Resource.Id.right_btn)]
        TextView RightButton { get; set; }
        [Bind(Resource.Id.vp_block)]
        ViewPager ViewPager { get; set; }
        [Bind(Resource.Id.dots)]
        TabLayout Tabs { get; set; }

        IntroductionPageAdapter adapter;
        /// <summary>
        /// Page to return to after a configuration change.
        /// </summary>
        int lastPosition;
        /// <summary>
        /// Decides whether the right button advances the pager or finishes the activity.
        /// </summary>
        bool isCurrentSlideIsLast = false;
        bool _isFromHelp = false;

        protected override void OnCreate(Bundle savedInstanceState, params object[] args)
        {
            _isFromHelp = Intent.GetBooleanExtra("isFromHelp", false);
            var ResourceID = _isTablet ? Resource.Layout.activity_introduction_tablet : Resource.Layout.activity_introduction;
            SetContentView(ResourceID);
            InitializeBindings();
            adapter = new IntroductionPageAdapter(this.SupportFragmentManager, this, this);
            ViewPager.Adapter = adapter;
            Tabs.SetupWithViewPager(ViewPager, true);
            // The adapter resumes only the current page and gives no visible hints, so the pager
            // reports the shown page.
            ViewPager.PageSelected += (sender, e) => ShowingFragmentPosition(e.Position);
            LeftButton.Click += LeftButtonClick;
            RightButton.Click += RightButtonClick;
        }

        public void ShowingFragmentPosition(int position)
        {
            // Selecting the first page returns early, so the buttons and lastPosition keep the
            // values set by the page shown before it.
            if (position == 0)
                return;

            lastPosition = position;
            // The last slide is found by comparing the position with
            // IntroductionPages.IntroductionsLastIndex.
            isCurrentSlideIsLast = IntroductionPages.IntroductionsLastIndex == position;
            if (isCurrentSlideIsLast)
            {
                LeftButton.Visibility = ViewStates.Gone;
                RightButton.Text = GetString(Resource.String.introduction_finish_button_title);
            }
            else
            {
                LeftButton.Visibility = ViewStates.Visible;
                RightButton.Text = GetString(Resource.String.introduction_next_button_title);
            }
        }

        public void LeftButtonClick(object sender, EventArgs args)
        {
            // When opened from help, the activity only finishes and returns to its caller, without
            // saving the preference or starting another screen.
            if (!_isFromHelp)
            {
                ApplicationPreferences.SaveIntroduction();
                StartActivity(new Intent(this, typeof(AutomationActivity)));
            }
            Finish();
        }

        public void RightButtonClick(object sender, EventArgs args)
        {
            // On the last slide the right button behaves exactly like the left one.
            if (isCurrentSlideIsLast)
            {
                LeftButtonClick(sender, args);
                return;
            }

            // Moves forward one page with a smooth scroll; PageSelected then updates the buttons.
            var position = ViewPager.CurrentItem + 1;
            ViewPager.SetCurrentItem(position, true);
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            // The activity is not recreated on orientation or screen-size changes, so the adapter
            // is rebuilt here and the pager jumps back to lastPosition.
            adapter = new IntroductionPageAdapter(this.SupportFragmentManager, this, this);
            ViewPager.Adapter = adapter;
            ViewPager.SetCurrentItem(lastPosition, true);
        }
    }
}
