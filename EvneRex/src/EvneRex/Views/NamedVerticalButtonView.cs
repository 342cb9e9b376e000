/*
 * Wraps a VerticalButtonView together with a text label and keeps the label's color in step with
 * the button's selection state. Both SetParams overloads hand the image, as a resource id or as
 * bytes, to the inner button and set the label text here. Unselect forwards to the button and
 * recolors the label.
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
using EvneRex.Interfaces;

namespace EvneRex.Views
{
    [Register("com.veltelio.NamedVerticalButtonView")]
    public class NamedVerticalButtonView : LinearLayout, IVerticalButtonView
    {
        private ThemeHelper ThemeHelper;
        private Context _context;

        [Bind(Resource.Id.button)]
        public VerticalButtonView Button { get; private set; }
        [Bind(Resource.Id.text)]
        public TextView Text { get; private set; }

        public NamedVerticalButtonView(Context context) : base(context)
        {
            Initialize(context);
        }
        public NamedVerticalButtonView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }
        public NamedVerticalButtonView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        void Initialize(Context context)
        {
            Inflate(context, Resource.Layout.named_vertical_button_view, this);
            _context = context;

            Utils.InitializeBindings(this);

            // The inner button reports back to this view through IVerticalButtonView.
            Button.parentDelegate = this;

            var screenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(context);
            Text.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
        }

        public void SetParams(string title, ThemeHelper ThemeHelper, int? imageResource, bool darkTheme = false, bool selected = false)
        {
            this.ThemeHelper = ThemeHelper;

            // The inner button gets a null title; the title is shown by this view's label instead.
            Button.SetParams((string)null, ThemeHelper, imageResource, darkTheme, selected);
            SetGeneralParams(title, ThemeHelper, selected);
        }

        public void SetParams(string title, byte[] imageBytes, ThemeHelper ThemeHelper, bool darkTheme = false, bool selected = false)
        {
            this.ThemeHelper = ThemeHelper;

            Button.SetParams(imageBytes, ThemeHelper, darkTheme, selected);
            SetGeneralParams(title, ThemeHelper, selected);
        }

        /// <summary>
        /// A null title keeps the label's current text; the color is set either way.
        /// </summary>
        private void SetGeneralParams(string title, ThemeHelper themeHelper, bool selected = false)
        {
            if (title != null)
            {
                Text.Text = title;
            }

            SelectedFeedback(selected);
        }

        /// <summary>
        /// Keeps the button and the label in the same selection state.
        /// </summary>
        public void Unselect(bool selected = false)
        {
            Button.Unselect(selected);
            SelectedFeedback(selected);
        }

        /// <summary>
        /// Sizes the inner button as a square of buttonSize pixels.
        /// </summary>
        public void SetSize(int buttonSize)
        {
            Button.LayoutParameters.Width = buttonSize;
            Button.LayoutParameters.Height = buttonSize;
            Button.RequestLayout();
        }

        /// <summary>
        /// Selected labels take the theme color and all others the text color, using the
        /// ThemeHelper stored by SetParams.
        /// </summary>
        public void SelectedFeedback(bool selected)
        {
            if (selected)
            {
                Text.SetTextColor(new Color(ThemeHelper.GetThemeColor()));
            }
            else
            {
                Text.SetTextColor(new Color(ThemeHelper.GetTextColor()));
            }
        }
    }
}
