/*
 * Builds a remote-control panel for an Apple TV device from an inflated layout, with power, menu,
 * play/pause, volume, four arrow buttons and an OK button. Every constructor runs the same setup:
 * it inflates the layout, binds the views and attaches one click handler per button. SetParams
 * must follow. It stores the device, styles every control from the theme, subscribes the device
 * through the client and sizes the round buttons. Each click then sends one asynchronous command
 * to the stored device, and clicks made before SetParams send nothing.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Veltelio;

namespace EvneRex.Views
{
    public class AppleTvView : RelativeLayout
    {
        /// <summary>
        /// Context given at construction; SetParams uses it for the card title and for the cell
        /// sizing that decides the button size.
        /// </summary>
        private Context _context;
        /// <summary>
        /// Target of every button command; it stays null until SetParams, and each handler checks
        /// it with a null-conditional call.
        /// </summary>
        private AppleTV appleTv;

        [Bind(Resource.Id.cont)]
        public CardView Card { get; private set; }
        [Bind(Resource.Id.arrows_cont)]
        public View ArrowsContainer { get; private set; }
        [Bind(Resource.Id.arrows_parent_cont)]
        public View ArrowsParentContainer { get; private set; }
        [Bind(Resource.Id.view_tablet_tv_on)]
        public TextView TvOnText { get; private set; }
        [Bind(Resource.Id.view_tablet_tv_off)]
        public TextView TvOffText { get; private set; }
        [Bind(Resource.Id.view_tablet_tv_menu)]
        public TextView TvMenuText { get; private set; }
        [Bind(Resource.Id.view_tablet_tv_ok)]
        public TextView OkText { get; private set; }
        [Bind(Resource.Id.view_tablet_tv_pause_play)]
        public ImageView PlayPauseIcon { get; private set; }
        [Bind(Resource.Id.view_tablet_tv_increase_sound)]
        public ImageView IncreaseSoundIcon { get; private set; }
        [Bind(Resource.Id.view_tablet_tv_decrease_sound)]
        public ImageView DecreaseSoundIcon { get; private set; }
        [Bind(Resource.Id.view_tablet_tv_up)]
        public ImageView UpIcon { get; private set; }
        [Bind(Resource.Id.view_tablet_tv_down)]
        public ImageView DownIcon { get; private set; }
        [Bind(Resource.Id.view_tablet_tv_left)]
        public ImageView LeftIcon { get; private set; }
        [Bind(Resource.Id.view_tablet_tv_right)]
        public ImageView RightIcon { get; private set; }
        [Bind(Resource.Id.view_inner_circle)]
        public View OuterCircle { get; private set; }

        public AppleTvView(Context context) : base(context)
        {
            Initialize(context);
        }
        public AppleTvView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }
        public AppleTvView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }
        /// <summary>
        /// All three constructors call this, so a view created in code or from XML gets the same
        /// inflation, bindings and handlers.
        /// </summary>
        private void Initialize(Context context)
        {
            // Inflation comes first so that the children named by the Bind resource ids exist in
            // this view when the bindings are resolved and the handlers below are attached.
            Inflate(context, Resource.Layout.view_tablet_tv, this);

            _context = context;
            Utils.InitializeBindings(this);
            TvOnText.Click += TvOnText_Click;
            TvOffText.Click += TvOffText_Click;
            TvMenuText.Click += TvMenuText_Click;
            PlayPauseIcon.Click += TvPausePlay_Click;
            IncreaseSoundIcon.Click += IncreaseSound_Click;
            DecreaseSoundIcon.Click += DecreaseSoundText_Click;

            UpIcon.Click += UpText_Click;
            DownIcon.Click += DownText_Click;
            LeftIcon.Click += LeftText_Click;
            RightIcon.Click += RightText_Click;
            OkText.Click += OkText_Click;
            
            // Post delays this until after a layout pass, when Height holds a measured value.
            // Copying that height into the width makes the arrows area square; for example, a
            // measured height of 300 px gives a 300 × 300 area.
            Post(() => {
                ArrowsParentContainer.LayoutParameters.Width = ArrowsParentContainer.Height;
                ArrowsParentContainer.RequestLayout();
            });

            // The OK label's text size comes from the screen-size config in sp units, so it also
            // follows the user's font scale.
            ScreenSizingConfig configs = ScreenHelper.PopulateScreenSizingConfig(context);
            OkText.SetTextSize(Android.Util.ComplexUnitType.Sp, (float)configs.SubTitle);
        }

        /// <summary>
        /// Can be called again after construction; each call restyles the controls, replaces the
        /// stored device and subscribes it once more.
        /// </summary>
        public void SetParams(MultiplexingControllerClientManager client, ThemeHelper ThemeHelper, AppleTV appleTv)
        {
            this.appleTv = appleTv;

            Card.SetParams(_context.GetString(Resource.String.common_control_apple_tv), ThemeHelper, Resource.Drawable.tv_remote_icon);

            SetBackgroundColor(new Color(ThemeHelper.GetTileBackgroundColor()));

            var blackBackground = new Color(ThemeHelper.GetTextColor());

            // The round buttons and the arrows pad share the plain circle drawable built with
            // false; only the OK button below gets the variant built with true.
            TvOnText.Background = ThemeHelper.GetAppleTVCircleDrawable(false);
            TvOffText.Background = ThemeHelper.GetAppleTVCircleDrawable(false);
            TvMenuText.Background = ThemeHelper.GetAppleTVCircleDrawable(false);
            PlayPauseIcon.Background = ThemeHelper.GetAppleTVCircleDrawable(false);
            ArrowsContainer.Background = ThemeHelper.GetAppleTVCircleDrawable(false);
            // Converts 8 dp to pixels for the current screen density, e.g. 16 px at density 2.0;
            // the int cast drops any fraction.
            var outerStrokeWidth = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 8, Resources.DisplayMetrics);
            // The outer ring has a transparent fill and a stroke of that width in the tile
            // background color.
            OuterCircle.Background = ThemeHelper.CreateOvalShape((int)Color.Transparent, ThemeHelper.GetTileBackgroundColor(), outerStrokeWidth);

            // The theme text color is applied to the OK label, which sits on the only circle drawn
            // with the highlighted variant.
            OkText.SetTextColor(blackBackground);
            OkText.Background = ThemeHelper.GetAppleTVCircleDrawable(true);

            PlayPauseIcon.SetColorFilter(Color.White);
            IncreaseSoundIcon.SetColorFilter(Color.White);
            DecreaseSoundIcon.SetColorFilter(Color.White);
            // Volume up gets its top corners rounded and volume down its bottom corners; the four
            // arrows below keep square corners.
            IncreaseSoundIcon.Background = ThemeHelper.GetAppleTVSquareDrawable(RoundCornerType.Top, true);
            DecreaseSoundIcon.Background = ThemeHelper.GetAppleTVSquareDrawable(RoundCornerType.Bottom, true);

            UpIcon.Background = ThemeHelper.GetAppleTVSquareDrawable(RoundCornerType.None, false);
            UpIcon.SetColorFilter(Color.White);
            DownIcon.Background = ThemeHelper.GetAppleTVSquareDrawable(RoundCornerType.None, false);
            DownIcon.SetColorFilter(Color.White);
            LeftIcon.Background = ThemeHelper.GetAppleTVSquareDrawable(RoundCornerType.None, false);
            LeftIcon.SetColorFilter(Color.White);
            RightIcon.Background = ThemeHelper.GetAppleTVSquareDrawable(RoundCornerType.None, false);
            RightIcon.SetColorFilter(Color.White);

            // Registers and subscribes the device only when a client is given; the returned task
            // is not awaited, so styling and sizing continue at once.
            client?.RegisterAndSubscribeToObjectAsync(appleTv);

            // One side length from the current cell config is used as both width and height for
            // the four round buttons, and RequestLayout on each makes the new size take effect.
            int size = ScreenHelper.GetNamedButtonSize(ScreenHelper.PopulateCellConfig(_context as Activity), _context);

            TvOnText.LayoutParameters.Width = size;
            TvOnText.LayoutParameters.Height = size;
            TvOnText.RequestLayout();

            TvOffText.LayoutParameters.Width = size;
            TvOffText.LayoutParameters.Height = size;
            TvOffText.RequestLayout();

            TvMenuText.LayoutParameters.Width = size;
            TvMenuText.LayoutParameters.Height = size;
            TvMenuText.RequestLayout();

            PlayPauseIcon.LayoutParameters.Width = size;
            PlayPauseIcon.LayoutParameters.Height = size;
            PlayPauseIcon.RequestLayout();
        }

        /// <summary>
        /// Each handler sends one command without awaiting it, so the UI thread is not held; the
        /// null-conditional call drops the click when no device has been set.
        /// </summary>
        private void TvOnText_Click(object sender, EventArgs e)
        {
            appleTv?.AppleTVStartAsync();
        }

        private void TvOffText_Click(object sender, EventArgs e)
        {
            appleTv?.AppleTVStopAsync();
        }

        private void TvMenuText_Click(object sender, EventArgs e)
        {
            appleTv?.AppleTVMenuAsync();
        }

        private void TvPausePlay_Click(object sender, EventArgs e)
        {
            appleTv?.AppleTVPlayAsync();
        }

        private void IncreaseSound_Click(object sender, EventArgs e)
        {
            appleTv?.TVVolIncAsync();
        }

        private void DecreaseSoundText_Click(object sender, EventArgs e)
        {
            appleTv?.TVVolDecAsync();
        }

        private void UpText_Click(object sender, EventArgs e)
        {
            appleTv?.AppleTVMenuUpAsync();
        }

        private void DownText_Click(object sender, EventArgs e)
        {
            appleTv?.AppleTVMenuDownAsync();
        }

        private void LeftText_Click(object sender, EventArgs e)
        {
            appleTv?.AppleTVMenuLeftAsync();
        }

        private void RightText_Click(object sender, EventArgs e)
        {
            appleTv?.AppleTVMenuRightAsync();
        }

        private void OkText_Click(object sender, EventArgs e)
        {
            appleTv?.AppleTVMenuOKAsync();
        }
    }
}
