/*
 * Draws a themed button with an optional title and an image loaded by Glide, and renders its own
 * pressed and selected states. SetParams stores the ThemeHelper, fills the title and image, then
 * applies the resting look through Unselect. The Container's touch handler shows the pressed look
 * on Down and Move, and on Up restores the resting look and raises this view's click. _selected
 * and _darkTheme, set by SetParams and Unselect, decide which resting look
 * ChangeToDefaultBackground draws.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using Bumptech.Glide.Request;
using Bumptech.Glide;
using Android.Graphics.Drawables.Shapes;
using System;

namespace EvneRex.Views
{
    [Register("com.veltelio.HorizontalButtonView")]
    public class HorizontalButtonView : RelativeLayout
    {
        [Bind(Resource.Id.buttonTitle)]
        public TextView ButtonTitle { get; private set; }
        [Bind(Resource.Id.buttonImage)]
        public ImageView ButtonImage { get; private set; }
        [Bind(Resource.Id.buttonContainer)]
        public View Container { get; private set; }
        [Bind(Resource.Id.container)]
        public View parentContainer { get; private set; }

        private Context _context;
        /// <summary>
        /// While false, state changes recolor the title as well as the image.
        /// </summary>
        private bool _whiteTheme = false;
        private bool _darkTheme = false;
        /// <summary>
        /// Padding in pixels, applied on all four sides when there is no title.
        /// </summary>
        private int imagePadding = 15;
        private bool _selected = false;
        private ThemeHelper ThemeHelper;

        public HorizontalButtonView(Context context) : base(context)
        {
            Initialize(context);
        }
        public HorizontalButtonView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }
        public HorizontalButtonView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            Inflate(context, Resource.Layout.horizontal_button_view, this);
            _context = context;
            Utils.InitializeBindings(this);

            Container.Touch += OnTouch;

            var screenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(context);
            ButtonTitle.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
        }

        public void SetParams(string title, ThemeHelper ThemeHelper, int? imageResource = null, bool darkTheme = false, bool selected = false)
        {
            this.ThemeHelper = ThemeHelper;

            if (title == null)
            {
                ButtonTitle.Visibility = ViewStates.Gone;

                // There is no title so we need to increase the button image.
                ButtonImage.SetPadding(imagePadding, imagePadding, imagePadding, imagePadding);
            }
            else
            {
                ButtonTitle.Text = title;
                ButtonTitle.SetTextColor(new Color(ThemeHelper.GetTextColor()));
            }

            _darkTheme = darkTheme;

            // The image is hidden unless a resource id is given, so a call without one hides any
            // image shown before.
            ButtonImage.Visibility = ViewStates.Gone;
            if (imageResource != null)
            {
                ButtonImage.Visibility = ViewStates.Visible;

                // Glide loads the drawable resource id into ButtonImage with no transition
                // animation.
                var requestOptions = RequestOptions.NoAnimation();
                Glide.With(_context)
                     .Load((Java.Lang.Object)imageResource.Value)
                     .Apply(requestOptions)
                     .Into(ButtonImage);

                ButtonImage.SetColorFilter(new Color(ThemeHelper.GetThemeColor()));
            }

            // Unselect applies the resting colors and background, so the final image tint comes
            // from ChangeToDefaultBackground rather than the theme tint set just above.
            Unselect(selected);

            RequestLayout();
        }

        public void SetHeatingType()
        {
            SetWhiteTheme();
        }

        public void SetWhiteTheme()
        {

        }

        /// <summary>
        /// Records the selection and redraws the resting state; a bare call deselects because of
        /// the false default.
        /// </summary>
        public void Unselect(bool selected = false)
        {
            _selected = selected;
            ChangeToDefaultBackground();
        }

        void OnTouch(object sender, TouchEventArgs e)
        {
            // A disabled button ignores touches, so it shows no pressed look and raises no click.
            if (!Enabled)
            {
                return;
            }

            switch (e.Event.Action)
            {
                // Down and Move both show the pressed look: small-radius theme background,
                // selected filter color on the image and title, and the parent's selected
                // drawable.
                case MotionEventActions.Down:
                case MotionEventActions.Move:
                    Container.SetBackgroundResource(ThemeHelper.GetSmallRadiusThemeBackground());

                    if (!_whiteTheme)
                    {
                        ButtonTitle.SetTextColor(new Color(ThemeHelper.GetSelectedImageFilterColor()));
                    }
                    ButtonImage.SetColorFilter(new Color(ThemeHelper.GetSelectedImageFilterColor()));
                    parentContainer.Background = ThemeHelper.GetVerticalButtonParentDrawable(true);
                    break;
                case MotionEventActions.Up:
                    ChangeToDefaultBackground();
                    // CallOnClick raises this view's own click listener, after the resting look is
                    // back.
                    CallOnClick();
                    break;

                // Other actions, such as a cancel, restore the resting look without a click.
                default:
                    ChangeToDefaultBackground();
                    break;
            }
        }

        /// <summary>
        /// Applies the unselected look first, then overrides background and colors when _selected;
        /// the parent background always follows _selected.
        /// </summary>
        void ChangeToDefaultBackground()
        {
            Container.SetBackgroundResource(ThemeHelper.GetVerticalButtonDrawable(_darkTheme, false));

            if (!_whiteTheme)
            {
                ButtonTitle.SetTextColor(new Color(ThemeHelper.GetTextColor()));
            }
            ButtonImage.SetColorFilter(new Color(ThemeHelper.GetTextColor()));

            if (_selected)
            {
                if (!_whiteTheme)
                {
                    ButtonTitle.SetTextColor(new Color(ThemeHelper.GetSelectedImageFilterColor()));
                }
                Container.SetBackgroundResource(ThemeHelper.GetSmallRadiusThemeBackground());
                ButtonImage.SetColorFilter(new Color(ThemeHelper.GetSelectedImageFilterColor()));
            }

            parentContainer.Background = ThemeHelper.GetVerticalButtonParentDrawable(_selected);
        }
    }
}
