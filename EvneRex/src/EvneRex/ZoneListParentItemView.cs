/*
 * Draws one zone row in a zone list: a title, an optional zone image loaded through Glide, and a
 * triangle indicator, coloured by nesting depth and selection. SetParams stores the theme colours,
 * SetZone binds a zone and paints the row, and SetSelection repaints it when the selected zone
 * changes. SetParams must come first, because before it the colour fields hold their default
 * values. A nested request listener sets the title to one line when an image loads and two lines
 * when it fails.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Content.Resources;
using Bumptech.Glide;
using Bumptech.Glide.Load.Engine;
using Bumptech.Glide.Request;
using Bumptech.Glide.Request.Target;
using Java.Interop;
using Veltelio;

namespace EvneRex
{
    [Register("com.veltelio.ZoneListParentItemView")]
    public class ZoneListParentItemView : RelativeLayout
    {
        ThemeHelper ThemeHelper;
        Color textColor;
        Color defaultImageFilterColor;
        Color backgroundColor;
        Color themeColor;
        Color selectedThemeColor;

        ZoneImageManager _zoneImageManager;
        Context _context;

        bool selected;

        Zone zone;
        int depth;

        [Bind(Resource.Id.ButtonTitle)]
        public TextView ButtonTitle { get; private set; }

        [Bind(Resource.Id.ButtonImage)]
        public ImageView ButtonImage { get; private set; }

        [Bind(Resource.Id.TriangleView)]
        public ImageView TriangleView { get; private set; }

        [Bind(Resource.Id.container)]
        public View Container { get; private set; }

        public ZoneListParentItemView(Context context) : base(context)
        {
            Initialize(context);
        }

        public ZoneListParentItemView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public ZoneListParentItemView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        void Initialize(Context context)
        {
            View.Inflate(context, Resource.Layout.ZoneMapParentItemLayout, this);
            _context = context;
            Utils.InitializeBindings(this);

            // The title size comes from the screen sizing config's MenuText value, applied in sp.
            ScreenSizingConfig config = ScreenHelper.PopulateScreenSizingConfig(context);

            Typeface typeMediumLight = ResourcesCompat.GetFont(_context, Resource.Font.Roboto_Medium);
            ButtonTitle.SetTypeface(typeMediumLight, TypefaceStyle.Normal);
            ButtonTitle.SetTextSize(ComplexUnitType.Sp, config.MenuText);

            this._zoneImageManager = new ZoneImageManager();
        }
    

        /// <summary>
        /// The theme colours are cached here so SetZone and SetSelection can paint without querying
        /// the theme again. Selected rows always use white for the title and image.
        /// </summary>
        public void SetParams(ThemeHelper themeHelper)
        {
            this.ThemeHelper = themeHelper;
            this.textColor = new Color(themeHelper.GetTextColor());
            this.defaultImageFilterColor = new Color(themeHelper.GetDefaultImageFilterColor());
            this.backgroundColor = new Color(themeHelper.GetZoneNavigationBackgroundColor());
            this.themeColor = new Color(themeHelper.GetThemeColor());
            this.selectedThemeColor = Color.White;
        }

        /// <summary>
        /// With no zone bound yet, the row is only flagged selected and nothing is painted. The
        /// next SetZone reads that flag and paints the row as selected.
        /// </summary>
        public void SetSelection(Guid selectedZoneId)
        {
            if (zone == null)
            {
                selected = true;
                return;
            }

            // The depth-based colours are applied first and then overridden when selected, so a
            // row that loses selection returns to its depth colours. Depth 1 swaps the depth 0
            // background and text colours. Any other depth skips this step and keeps whatever
            // colours were set earlier.
            selected = selectedZoneId == zone.Id;

            if (depth == 0)
            {
                Container.SetBackgroundColor(backgroundColor);

                ButtonTitle.SetTextColor(textColor);
                ButtonImage.SetColorFilter(defaultImageFilterColor);
                TriangleView.SetColorFilter(textColor);
            }
            else if (depth == 1)
            {
                Container.SetBackgroundColor(textColor);

                ButtonTitle.SetTextColor(backgroundColor);
                ButtonImage.SetColorFilter(backgroundColor);
                TriangleView.SetColorFilter(themeColor);
            }

            if (selected)
            {
                ButtonImage.SetColorFilter(selectedThemeColor);
                ButtonTitle.SetTextColor(selectedThemeColor);

                Container.SetBackgroundColor(themeColor);
            }
        }

        /// <summary>
        /// Leaves the selected flag untouched, so the row keeps the selection state from the last
        /// SetSelection call.
        /// </summary>
        public void SetZone(Zone zone, int depth)
        {
            this.depth = depth;
            var oldZone = this.zone;
            this.zone = zone;
            ButtonTitle.Text = zone.Name;

            // Images are looked up by the zone's Id converted to a string.
            ZoneImage image = _zoneImageManager.GetById(zone.Id.ToString());
            if (image != null)
            {
                ButtonImage.Visibility = ViewStates.Visible;
                // No animation is used, and the disk cache strategy is None, so Glide does not
                // store this image on disk.
                RequestOptions options = RequestOptions.NoAnimation();
                options = options.SetDiskCacheStrategy(DiskCacheStrategy.None);
                var listener = new RequestListener(ButtonTitle);
                               
                // Guid is not nullable, so oldZone?.Id is null only when there was no previous
                // zone. For example, the first SetZone loads the image, and binding the same zone
                // again skips the reload and keeps the current image.
                if (oldZone?.Id == null || oldZone.Id != zone.Id)
                {
                    Glide.With(_context)
                        .Load(image.Image)
                        .Apply(options)
                        .Listener(listener)
                        .Into(ButtonImage);
                }
            }
            else
            {
                // Invisible still reserves the image's space, unlike Gone. The title gets two
                // lines because no image will load.
                ButtonImage.Visibility = ViewStates.Invisible;
                ButtonTitle.SetLines(2);
            }

            if (depth == 0)
            {
                Container.SetBackgroundColor(backgroundColor);

                ButtonTitle.SetTextColor(textColor);
                ButtonImage.SetColorFilter(defaultImageFilterColor);
                TriangleView.SetColorFilter(textColor);
            }
            else if (depth == 1)
            {
                Container.SetBackgroundColor(textColor);

                ButtonTitle.SetTextColor(backgroundColor);
                ButtonImage.SetColorFilter(backgroundColor);
                TriangleView.SetColorFilter(themeColor);
            }

            if (selected)
            {
                ButtonImage.SetColorFilter(selectedThemeColor);
                ButtonTitle.SetTextColor(selectedThemeColor);

                Container.SetBackgroundColor(themeColor);
            }
        }

        public bool IsSelected()
        {
            return selected;
        }

        public Zone GetCurrentZone => zone;

        /// <summary>
        /// Both callbacks return false so Glide goes on with its normal handling of the target
        /// after the line count is adjusted.
        /// </summary>
        class RequestListener : Java.Lang.Object, IRequestListener
        {
            TextView textView;
            public RequestListener(TextView textView)
            {
                this.textView = textView;
            }

            /// <summary>
            /// A failed load leaves room for a two-line title, while a successful load limits the
            /// title to one line.
            /// </summary>
            public bool OnLoadFailed(GlideException p0, Java.Lang.Object p1, ITarget p2, bool p3)
            {
                textView.SetLines(2);
                return false;
            }

            public bool OnResourceReady(Java.Lang.Object p0, Java.Lang.Object p1, ITarget p2, Bumptech.Glide.Load.DataSource p3, bool p4)
            {
                textView.SetLines(1);
                return false;
            }
        }
    }
}
