/*
 * A tappable tile with an optional title over an image. The image is loaded with Glide from a
 * drawable id or from raw bytes, and the colours and backgrounds come from a ThemeHelper and a
 * selected flag. One of the SetParams overloads must run before touch handling or Unselect,
 * because both read ThemeHelper. Touch down or move paints the pressed look, and lifting the
 * finger restores the stored look and raises a click. Every repaint tells the optional
 * parentDelegate whether the tile appears selected.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Util;
using AndroidX.Core.Content;
using Bumptech.Glide;
using Bumptech.Glide.Request;

using Veltelio;
using EvneRex.Interfaces;
using static Veltelio.HeatingPump;

namespace EvneRex
{
    [Register("com.veltelio.VerticalButtonView")]
    public class VerticalButtonView : RelativeLayout
    {
        Context _context;
        bool _whiteTheme;
        bool _modalTheme;
        bool _darkTheme;
        bool _selected;
        ThemeHelper ThemeHelper;

        [Bind(Resource.Id.vertical_button_title)]
        public TextView ButtonTitle { get; private set; }
        [Bind(Resource.Id.vertical_button_image)]
        public ImageView ButtonImage { get; private set; }
        [Bind(Resource.Id.vertical_button_container)]
        public View Container { get; private set; }

        /// <summary>
        /// Optional listener; when it is null, the feedback calls are skipped.
        /// </summary>
        internal IVerticalButtonView parentDelegate;

        public VerticalButtonView(Context context) : base(context)
        {
            Initialize(context);
        }

        public VerticalButtonView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public VerticalButtonView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        /// <summary>
        /// Touch is handled on the inner Container, not on this view, so click listeners on this
        /// view are reached through CallOnClick in OnTouch.
        /// </summary>
        void Initialize(Context context)
        {
            Inflate(context, Resource.Layout.vertical_button, this);
            _context = context;
            Utils.InitializeBindings(this);
            Container.Touch += OnTouch;

            var screenSizing = ScreenHelper.PopulateScreenSizingConfig(context);
            this.ButtonTitle.SetTextSize(ComplexUnitType.Dip, screenSizing.Body);
        }

        /// <summary>
        /// A null title hides the text and keeps the image size from the layout. Any other title is
        /// shown in the theme text colour, and the image is set to 55 dp square with 10 px bottom
        /// padding, for example 110 px on a density-2 screen.
        /// </summary>
        public void SetParams(string title, ThemeHelper ThemeHelper, int? imageResource, bool darkTheme = false, bool selected = false)
        {
            if (title == null)
            {
                ButtonTitle.Visibility = ViewStates.Gone;
            }
            else
            {
                ButtonTitle.Text = title;
                ButtonTitle.SetTextColor(new Color(ThemeHelper.GetTextColor()));

                ButtonImage.SetPadding(0, 0, 0, 10);
                int pixels = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 55, base.Resources.DisplayMetrics);
                ButtonImage.LayoutParameters.Width = pixels;
                ButtonImage.LayoutParameters.Height = pixels;
                ButtonImage.RequestLayout();
            }

            SetGeneralParams(imageResource, ThemeHelper, darkTheme, selected, false);
        }

        /// <summary>
        /// Images given as bytes never show a title.
        /// </summary>
        public void SetParams(byte[] imageBytes, ThemeHelper ThemeHelper, bool darkTheme = false, bool selected = false)
        {
            ButtonTitle.Visibility = ViewStates.Gone;
            SetGeneralParams(imageBytes, ThemeHelper, darkTheme, selected, true);
        }

        /// <summary>
        /// image is either a boxed int? resource id or a byte array, and imageAsBytes tells which.
        /// With a null image, the image view keeps its current visibility and content. Either way,
        /// the final Unselect applies the selected state and the colours.
        /// </summary>
        private void SetGeneralParams(object image, ThemeHelper themeHelper, bool darkTheme, bool selected, bool imageAsBytes)
        {
            this.ThemeHelper = themeHelper;
            _darkTheme = darkTheme;
            if (image != null)
            {
                ButtonImage.Visibility = ViewStates.Visible;

                var isValid = true;
                // Glide refuses to start a load for a destroyed Activity, so no load is made once
                // the hosting Activity is finishing or destroyed.
                if (Utils.IsFinishingOrDestroyed(_context as Activity))
                    isValid = false;

                if (isValid)
                {
                    var requestOptions = RequestOptions.NoAnimation();
                    // Images load without a fade-in and are not written to Glide's disk cache.
                    requestOptions = requestOptions.SetDiskCacheStrategy(Bumptech.Glide.Load.Engine.DiskCacheStrategy.None);
                    if (imageAsBytes)
                    {
                        Glide.With(_context).Load((byte[])image).Apply(requestOptions).Into(ButtonImage);
                    }
                    else
                    {
                        var imageResource = (int?)image;
                        Glide.With(_context).Load(imageResource.HasValue ? (Java.Lang.Object)imageResource.Value : null).Apply(requestOptions).Into(ButtonImage);
                    }
                }
            }

            Unselect(selected);
        }

        /// <summary>
        /// Shrinks the image to 40 dp square, replacing the 55 dp size that SetParams sets when a
        /// title is given.
        /// </summary>
        public void SetHeatingType()
        {
            int pixels = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 40, base.Resources.DisplayMetrics);
            ButtonImage.LayoutParameters.Width = pixels;
            ButtonImage.LayoutParameters.Height = pixels;
            ButtonImage.RequestLayout();

            SetWhiteTheme();
        }

        public void SetWhiteTheme()
        {
        }

        /// <summary>
        /// Takes effect on the next repaint, such as a touch or an Unselect call, since this method
        /// does not redraw by itself.
        /// </summary>
        public void SetModalTheme()
        {
            _modalTheme = true;
        }

        /// <summary>
        /// The argument becomes the new selected flag, so Unselect(true) marks the button selected
        /// and Unselect() clears it; either call repaints.
        /// </summary>
        public void Unselect(bool selected = false)
        {
            _selected = selected;
            ChangeToDefaultBackground();
        }

        void OnTouch(object sender, View.TouchEventArgs e)
        {
            switch (e.Event.Action)
            {
                case MotionEventActions.Down:
                case MotionEventActions.Move:
                    Container.SetBackgroundResource(ThemeHelper.GetSmallRadiusThemeBackground());
                    if (!_whiteTheme)
                    {
                        ButtonTitle.SetTextColor(new Color(ThemeHelper.GetSelectedImageFilterColor()));
                    }
                    ButtonImage.SetColorFilter(new Color(ThemeHelper.GetSelectedImageFilterColor()));
                    this.Background = ThemeHelper.GetVerticalButtonParentDrawable(true);
                    parentDelegate?.SelectedFeedback(true);
                    // A selected tile already wears the pressed colours, so dimming it to 80% is
                    // its visible press cue; ChangeToDefaultBackground restores full opacity.
                    if (_selected)
                    {
                        this.Alpha = .8f;
                    }
                    break;
                case MotionEventActions.Up:
                    ChangeToDefaultBackground();
                    // The click is raised only on Up; Cancel and other actions restore the look
                    // without clicking.
                    this.CallOnClick();
                    break;
                default:
                    ChangeToDefaultBackground();
                    break;
            }
        }

        /// <summary>
        /// Paints the unselected look first and then overlays the selected colours when _selected
        /// is set, so both states share one base. Alpha returns to 1, and the parent background
        /// follows the flag.
        /// </summary>
        void ChangeToDefaultBackground()
        {
            Container.SetBackgroundResource(ThemeHelper.GetVerticalButtonDrawable(_darkTheme, _modalTheme));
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

            this.Alpha = 1f; 
            parentDelegate?.SelectedFeedback(_selected);
            this.Background = ThemeHelper.GetVerticalButtonParentDrawable(_selected);
        }
    }
}
