/*
 * A round bubble view with a title and an optional details line, drawn over a coloured container
 * image. Construction inflates the layout and binds the child views. Callers then use SetParams or
 * SetType to fill the text and pick the container image by bubble type. The details string is also
 * stored apart from the displayed text, so SetDetails changes the stored value, read back through
 * getDetails, without touching what the details view shows.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace EvneRex
{
    [Register("com.veltelio.BubbleView")]
    public class BubbleView : RelativeLayout
    {
        Context _context;
        private string _details;
        internal string GroupId { get; set; }
        internal BubbleTypes Type { get; set; }

        [Bind(Resource.Id.title)]
        public TextView BubbleTitle { get; private set; }
        [Bind(Resource.Id.details)]
        public TextView BubbleDetails { get; private set; }
        [Bind(Resource.Id.container)]
        public ImageView Container { get; private set; }

        public BubbleView(Context context) : base(context)
        {
            Initialize(context);
        }

        public BubbleView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public BubbleView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            Inflate(context, Resource.Layout.CircleShape, this);
            _context = context;
            // Must run after Inflate, because the Bind-marked properties are filled from the
            // children it just added, and the text-size calls below already use them.
            Utils.InitializeBindings(this);
            var config = ScreenHelper.PopulateScreenSizingConfig(context);
            BubbleTitle.SetTextSize(ComplexUnitType.Sp, config.Body);
            BubbleDetails.SetTextSize(ComplexUnitType.Sp, config.Footnote);
        }

        public void SetParams(BubbleTypes type, ThemeHelper ThemeHelper, string title, string details = null)
        {
            BubbleTitle.Text = title;
            // A null details hides the details view rather than clearing it, and any earlier
            // stored details stay unchanged. An empty string is still shown as visible text.
            if (details != null)
            {
                _details = details;
                BubbleDetails.Text = details;
            }
            else 
            {
                BubbleDetails.Visibility = ViewStates.Gone;
            }
            SetType(type, ThemeHelper);
        }

        public void SetType(BubbleTypes type, ThemeHelper ThemeHelper)
        {
            Type = type;
            if (type == BubbleTypes.Orange)
			{
				Container.SetImageResource(Resource.Drawable.yellow_container);
			}
			else if (type == BubbleTypes.Green)
			{
				Container.SetImageResource(Resource.Drawable.green_container);
			}
            else if (type == BubbleTypes.Black)
            {
                // Black reuses the green image and tints it with a colour filter, choosing one of
                // two colours depending on whether the dark theme is active.
                Container.SetImageResource(Resource.Drawable.green_container);
                string darkThemeBlackContainer = !ThemeHelper.IsDarkTheme() ? "#1C1D1F": "#323335";
				Container.SetColorFilter(Color.ParseColor(darkThemeBlackContainer));
            }
			else 
            {
                Container.SetImageResource(Resource.Drawable.blue_container);
            }
            // Text is set to white for every bubble type, whichever branch above ran.
            BubbleDetails.SetTextColor(Color.White);
            BubbleTitle.SetTextColor(Color.White);
        }

        public void SetDetails(string details) 
        {
            _details = details;
        }

        public string getDetails()
        {
            return _details;
        }
    }
}
