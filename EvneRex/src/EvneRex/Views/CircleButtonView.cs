/*
 * Draws a round icon button whose ring and icon colors come from a theme, and can switch it into a
 * fixed colored bubble that ignores touches. SetParams must run before NonTouchableBubbleMode,
 * which reads the theme helper that SetParams stores. In the normal mode a touch handler gives
 * pressed feedback: it tints the icon white on press and restores the theme tint on release or
 * cancel. The button also carries a details string and a size that callers set from outside.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Android.Views;
using AndroidX.Core.Content;
using Bumptech.Glide;
using Java.Lang;

namespace EvneRex.Views
{
    [Register("com.veltelio.CircleButtonView")]
    public class CircleButtonView : RelativeLayout
    {
        [Bind(Resource.Id.circleImage)]
        public ImageView Image { get; private set; }

        [Bind(Resource.Id.cont)]
        public View Container { get; private set; }
        internal string GroupId { get; set; }
        internal NonTouchableCircleButtonTypes Type { get; set; }

        private ThemeHelper ThemeHelper;
        /// <summary>
        /// Chooses the icon tint: the text color when true, the theme color otherwise. The same
        /// rule is applied again when a touch ends.
        /// </summary>
        private bool darkMode;
        private Context _context;

        private string _details;
        internal float lastXPosition;

        public CircleButtonView(Context context) : base(context)
        {
            Initialize(context);
        }

        public CircleButtonView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public CircleButtonView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            Inflate(context, Resource.Layout.circle_button, this);

            Utils.InitializeBindings(this);
            _context = context;
        }

        public void SetParams(ThemeHelper ThemeHelper, int iconResource, bool darkMode = false)
        {
            this.darkMode = darkMode;
            this.ThemeHelper = ThemeHelper;
            Container.Background = ThemeHelper.GetCircleImageBackground(ThemeHelper.GetThemeColor(),
                ThemeHelper.GetTileBackgroundColor(), (darkMode ? ThemeHelper.GetTextColor() : ThemeHelper.GetThemeColor()));

            // The icon is loaded and tinted only when the hosting activity is not finishing or
            // destroyed; the background above is set in either case.
            bool valid = true;
            if (Utils.IsFinishingOrDestroyed(_context as Activity))
            {
                valid = false;
            }

            if (valid)
            {
                Glide.With(_context).Load(iconResource).Into(Image);
                if (darkMode)
                {
                    Image.SetColorFilter(new Color(ThemeHelper.GetTextColor()));
                }
                else
                {
                    Image.SetColorFilter(new Color(ThemeHelper.GetThemeColor()));
                }
            }

            // Removing the handler before adding it keeps a single touch handler when SetParams is
            // called more than once.
            Container.Touch -= OnTouch;
            Container.Touch += OnTouch;
        }

        /// <summary>
        /// Turns the button into a display-only bubble. The touch handler is removed, the icon
        /// turns white, and the background becomes a solid oval in the color for the given type. A
        /// type outside the six named colors gets the modal-background circle with a text-colored
        /// icon instead. It relies on the ThemeHelper stored by SetParams.
        /// </summary>
        public void NonTouchableBubbleMode(NonTouchableCircleButtonTypes type, string details = null)
        {
            _details = details;
            Container.Touch -= OnTouch;
            Type = type;
            Image.SetColorFilter(Color.White);
            if (type == NonTouchableCircleButtonTypes.Orange)
            {
                Container.Background = ThemeHelper.CreateOvalShape(ContextCompat.GetColor(_context, Resource.Color.orange));
            }
            else if (type == NonTouchableCircleButtonTypes.Green)
            {
                Container.Background = ThemeHelper.CreateOvalShape(ContextCompat.GetColor(_context, Resource.Color.green));
            }
            else if (type == NonTouchableCircleButtonTypes.Purple)
            {
                Container.Background = ThemeHelper.CreateOvalShape(ContextCompat.GetColor(_context, Resource.Color.purple));
            }
            else if (type == NonTouchableCircleButtonTypes.Blue)
            {
                Container.Background = ThemeHelper.CreateOvalShape(ContextCompat.GetColor(_context, Resource.Color.blue));
            }
            else if (type == NonTouchableCircleButtonTypes.Red)
            {
                Container.Background = ThemeHelper.CreateOvalShape(ContextCompat.GetColor(_context, Resource.Color.red));
            }
            else if (type == NonTouchableCircleButtonTypes.Grey)
            {
                Container.Background = ThemeHelper.CreateOvalShape(ContextCompat.GetColor(_context, Resource.Color.darkestGrey));
            }
            else
            {
                Container.Background = ThemeHelper.GetCircleImageBackground(ThemeHelper.GetModalBackgroundColor(),
                    ThemeHelper.GetModalBackgroundColor(), ThemeHelper.GetTextColor());
                Image.SetColorFilter(new Color(ThemeHelper.GetTextColor()));
            }
        }

        private void OnTouch(object sender, TouchEventArgs e)
        {
            // Passes the event to this layout's own touch handling first, then updates the pressed
            // state and tint; Move and other actions leave the look unchanged.
            OnTouchEvent(e.Event);
            switch (e.Event.Action)
            {
                // Down shows the pressed state with a white icon; Up and Cancel clear it and
                // restore the tint chosen by darkMode.
                case MotionEventActions.Down:
                    Container.Pressed = true;
                    Image.SetColorFilter(Color.White);
                    break;
                case MotionEventActions.Cancel:
                    Container.Pressed = false;
                    if (darkMode)
                    {
                        Image.SetColorFilter(new Color(ThemeHelper.GetTextColor()));
                    }
                    else
                    {
                        Image.SetColorFilter(new Color(ThemeHelper.GetThemeColor()));
                    }
                    break;
                case MotionEventActions.Up:
                    Container.Pressed = false;
                    if (darkMode)
                    {
                        Image.SetColorFilter(new Color(ThemeHelper.GetTextColor()));
                    }
                    else
                    {
                        Image.SetColorFilter(new Color(ThemeHelper.GetThemeColor()));
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns the details last stored by NonTouchableBubbleMode or SetDetails; it is null
        /// until one of them runs with a value.
        /// </summary>
        public string getDetails()
        {
            return _details;
        }

        public void SetDetails(string details)
        {
            _details = details;
        }

        /// <summary>
        /// Sets the container to a square of size by size pixels and requests layout so the new
        /// size takes effect.
        /// </summary>
        public void ChangeSize(int size)
        {
            Container.LayoutParameters.Height = size;
            Container.LayoutParameters.Width = size;
            Container.RequestLayout();
        }
    }
}
