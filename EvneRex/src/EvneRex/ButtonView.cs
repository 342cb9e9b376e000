/*
 * A themed button built from an inflated layout. Touches on the inner container switch its look
 * between selected and plain, and lifting the finger raises the view's own click. SetParams stores
 * the theme helper and dark-theme flag that Select reads, so touches change nothing visible until
 * SetParams has run, though a lifted finger still raises the click.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;

namespace EvneRex
{
    /// <summary>
    /// The only constructor is the one that takes an attribute set, which is the one layout
    /// inflation calls.
    /// </summary>
    [Register("com.veltelio.ButtonView")]
    public class ButtonView : RelativeLayout
    {
        private ThemeHelper ThemeHelper;

        private Context _context;
        private bool _darkTheme;

        [Bind(Resource.Id.button_title)]
        public TextView ButtonTitle { get; private set; }

        [Bind(Resource.Id.container)]
        public View Container { get; private set; }

        public ButtonView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            View.Inflate(context, Resource.Layout.button_view, this);
            _context = context;

            // Bindings must be filled before the next lines use Container and ButtonTitle, which
            // are null until then.
            Utils.InitializeBindings(this);
            Container.Touch += OnTouch;

            var screenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(context);
            ButtonTitle.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.SubTitle);
        }

        public void SetParams(ThemeHelper ThemeHelper, string title = "", int padding = 0, bool darkTheme = false, bool selected = false)
        {
            this.ThemeHelper = ThemeHelper;
            _darkTheme = darkTheme;
            ButtonTitle.Text = title;
            ButtonTitle.SetPadding(padding, top: 0, right: padding, bottom: 0);
            ButtonTitle.Visibility = ViewStates.Visible;

            // The look is applied last, after the theme helper is stored, because Select returns
            // early without it.
            Select(selected);
        }

        public void SetFontSize(float size)
        {
            ButtonTitle.SetTextSize(ComplexUnitType.Sp, size);
        }

        public void Select(bool selected = false)
        {
            if (ThemeHelper == null)
                return;

            if (selected)
            {
                ButtonTitle.SetTextColor(new Color(ThemeHelper.GetSelectedImageFilterColor()));
                Container.SetBackgroundResource(ThemeHelper.GetLegacyButtonBackground());
            }
            else
            {
                ButtonTitle.SetTextColor(new Color(ThemeHelper.GetThemeColor()));
                Container.SetBackgroundResource(ThemeHelper.GetLegacyButtonDrawable(_darkTheme));
            }

            // The outer view gets the same background in both states; only the container's
            // background and the title colour depend on selection.
            SetBackgroundResource(ThemeHelper.GetLegacyButtonBackground());
        }

        private void OnTouch(object sender, TouchEventArgs e)
        {
            switch (e.Event.Action)
            {
                case MotionEventActions.Down:
                case MotionEventActions.Move:
                    Select(selected: true);
                    break;

                case MotionEventActions.Up:
                    Select(selected: false);
                    // CallOnClick fires the click listeners set on this ButtonView, not on the
                    // inner Container that received the touch.
                    CallOnClick();
                    break;

                // Cancel and every other action restore the plain look without raising a click.
                default:
                    Select(selected: false);
                    break;
            }
        }
    }
}
