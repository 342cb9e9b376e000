/*
 * An on/off switch tile with an optional timer read-out. Tapping the container flips the visible
 * state through Select and reports the new state to parentDelegate. Select redraws the on or off
 * look and, when on, redraws the timer from the last value given to ShowTime; _on and time are the
 * state these methods share. SetParams must run before Select(true), since the on look takes its
 * colours from ThemeHelper.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;

namespace EvneRex.Views
{
    /// <summary>
    /// Registers the Java class name for this view, so layouts can refer to it by that name.
    /// </summary>
    [Register("com.veltelio.SwitchView")]
    public class SwitchView : RelativeLayout
    {
        private ThemeHelper ThemeHelper;
        private Context _context;
        /// <summary>
        /// Stored state, changed only by Select with reselect true and used by ShowTime to adjust
        /// the minutes shown.
        /// </summary>
        private bool _on;
        internal object CustomTileTag;

        internal Interfaces.ISwitchView parentDelegate;

        [Bind(Resource.Id.switchView_off_button)]
        public TextView OffButton { get; private set; }

        [Bind(Resource.Id.switchView_on_button)]
        public TextView OnButton { get; private set; }

        [Bind(Resource.Id.switchView_container)]
        public RelativeLayout Container { get; private set; }

        [Bind(Resource.Id.switchView_iv_timer)]
        public ImageView TimerImage { get; private set; }

        [Bind(Resource.Id.switchView_tv_time)]
        public TextView TimerText { get; private set; }

        public SwitchView(Context context) : base(context)
        {
            this.Initialize(context);
        }

        public SwitchView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.Initialize(context);
        }

        public SwitchView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            this.Initialize(context);
        }

        private void Initialize(Context context)
        {
            Inflate(context, Resource.Layout.switch_view, this);
            this._context = context;
            Utils.InitializeBindings(this);

            this.Container.Click += (sender, e) =>
            {
                // A visible off label means the switch is currently off, so the tap turns it on;
                // the delegate receives the new state after the view is redrawn.
                if (this.OffButton.Visibility == ViewStates.Visible)
                {
                    this.Select(true);
                    this.parentDelegate?.SwitchClicked(this, true);
                }
                else
                {
                    this.Select(false);
                    this.parentDelegate?.SwitchClicked(this, false);
                }
            };

            this.TimerImage.Visibility = ViewStates.Gone;
            this.TimerText.Visibility = ViewStates.Gone;

            ScreenSizingConfig config = ScreenHelper.PopulateScreenSizingConfig(context);
            this.TimerText.SetTextSize(ComplexUnitType.Dip, config.Body);
        }

        public void SetParams(ThemeHelper ThemeHelper)
        {
            this.ThemeHelper = ThemeHelper;
            OnButton.SetTextColor(new Color(this.ThemeHelper.GetThemeColor()));
            OffButton.SetBackgroundResource(this.ThemeHelper.GetGreyBackgroundSamllRadiusDesign());
        }

        /// <summary>
        /// With reselect false only the look changes and _on keeps its value, so the display can
        /// differ from the stored state.
        /// </summary>
        public void Select(bool on, bool reselect = true)
        {
            if (reselect)
            {
                this._on = on;
            }
            if (on)
            {
                Container.SetBackgroundResource(this.ThemeHelper.GetSmallRadiusThemeBackground());
                OffButton.Visibility = ViewStates.Gone;
                OnButton.Visibility = ViewStates.Visible;
                this.TimerImage.SetImageResource(Resource.Drawable.ic_lightbulb);
                this.TimerImage.SetColorFilter(new Color(this.ThemeHelper.GetThemeColor()));
                this.TimerText.SetTextColor(new Color(this.ThemeHelper.GetThemeColor()));
                // Re-shows the last timer value so its text is worked out again for the on state;
                // the off branch keeps the timer text and only greys it.
                this.ShowTime(this.time);
            }
            else
            {
                Container.SetBackgroundResource(Resource.Drawable.grey_background_samll_radius_design);
                OffButton.Visibility = ViewStates.Visible;
                OnButton.Visibility = ViewStates.Gone;
                this.TimerImage.SetImageResource(Resource.Drawable.ic_lightbulb_off);
                this.TimerImage.SetColorFilter(null);
                this.TimerText.SetTextColor(new Color(ContextCompat.GetColor(this._context, Resource.Color.secondaryTextColor)));
            }
        }

        /// <summary>
        /// A value of -1 means no timer. The value is kept even after HideTime hides the views, so
        /// a later Select(true) shows it again.
        /// </summary>
        private double time = -1;
        public void ShowTime(double time)
        {
            this.time = time;
            if (time >= 0)
            {
                this.TimerImage.Visibility = ViewStates.Visible;
                this.TimerText.Visibility = ViewStates.Visible;
                // Values over 60 are shown in whole minutes, with one minute taken off while on.
                // Example: 200 gives 3.33, shown as 3min when off and 2min when on; 45 gives 45s,
                // and exactly 60 gives 60s.
                if (time > 60)
                {
                    double min = time / 60;
                    if (this._on)
                    {
                        min--;
                    }
                    this.TimerText.Text = min.ToString("0") + "min";
                }
                else
                {
                    this.TimerText.Text = time.ToString("0") + "s";
                }
            }
            else
            {
                this.TimerImage.Visibility = ViewStates.Gone;
                this.TimerText.Visibility = ViewStates.Gone;
            }
        }

        public void HideTime()
        {
            this.TimerImage.Visibility = ViewStates.Gone;
            this.TimerText.Visibility = ViewStates.Gone;
        }
    }
}
