/*
 * A titled card header with two trailing text views: an info view and a settings view, which can
 * also serve as a tap target. Every constructor inflates the same layout and sizes the text from
 * the shared screen sizing config. SetParams colours the texts from the theme. SetSettings and
 * RemoveSettings show or hide the settings view and attach or detach the single click handler the
 * card keeps.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace EvneRex
{
    [Register("com.veltelio.CardView")]
    public class CardView : RelativeLayout
    {
        [Bind(Resource.Id.card_title)]
        public TextView CardTitle { get; private set; }

        [Bind(Resource.Id.card_settings)]
        public TextView CardSettings { get; private set; }

        [Bind(Resource.Id.card_info)]
        public TextView CardInfo { get; private set; }

        public CardView(Context context) : base(context)
        {
            Initialize(context);
        }

        public CardView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public CardView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            View.Inflate(context, Resource.Layout.card_view, this);
            Utils.InitializeBindings(this);

            var screenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(context);
            CardTitle.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Title);
            // With the config's Title of 20 sp, the info and settings views come out at 24 sp.
            CardInfo.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Title * 1.2f);
            CardSettings.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Title * 1.2f);
        }

        public void SetParams(string title, ThemeHelper ThemeHelper, int? imageResurces = null)
        {
            Color color = new (ThemeHelper.GetTextColor());
            CardTitle.Text = title;
            CardTitle.SetTextColor(color);

            // The title uses the text colour, and both trailing views use the theme colour.
            Color iconColor = new (ThemeHelper.GetThemeColor());
            CardInfo.SetTextColor(iconColor);
            CardSettings.SetTextColor(iconColor);
        }

        public void SetDetailsIcon(string iconCode)
        {
            // The settings view shows the given string as its text.
            CardSettings.Text = iconCode;
        }

        /// <summary>
        /// Holds the handler last passed to SetSettings, so that it can be detached by the next
        /// SetSettings or by RemoveSettings.
        /// </summary>
        private EventHandler onClick;

        public void SetSettings(EventHandler onClick)
        {
            CardSettings.Visibility = ViewStates.Visible;
            // Only the latest handler is stored, so the earlier handler is detached before the new
            // one is attached.
            CardSettings.Click -= this.onClick;
            CardSettings.Click += onClick;
            this.onClick = onClick;
        }

        public void RemoveSettings()
        {
            CardSettings.Visibility = ViewStates.Gone;
            // The stored handler stays in the field after it is detached here.
            CardSettings.Click -= onClick;
        }
    }
}
