/*
 * Binds a list of zone warnings to RecyclerView rows, each with a message and a tinted icon. The
 * constructor captures the theme's text and main colours and the screen sizing once.
 * OnCreateViewHolder inflates zone_warning_item and applies the tablet layout and text size.
 * OnBindViewHolder then picks the message, icon and tint from each warning's Value and fills in
 * the zone name.
 */
namespace EvneRex
{
    using Android.Graphics;
    using Android.Views;
    using Android.Widget;

    using AndroidX.Core.Content;
    using AndroidX.RecyclerView.Widget;

    using Bumptech.Glide;

    using Google.Android.Material.FloatingActionButton;

    using Veltelio;

    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The warning list is kept by reference, so adding or removing entries changes ItemCount. Rows
    /// only refresh after a RecyclerView notify call.
    /// </summary>
    public class ZoneWarningsAdapter : RecyclerView.Adapter
    {
        /**
         * List of the warnings.
         */

        private Android.Content.Context _context;

        private List<ZoneWarning> _warnings;

        /**
         * Text color for the theme.
         */

        private Color textColor;

        /**
         * Theme color.
         */

        private Color themeColor;

        /**
         * Sizing configuration for the screen.
         */

        private ScreenSizingConfig screenSizingConfig;

        /**
         * Is the current device a tablet?
         */

        private bool _isTablet;

        public ZoneWarningsAdapter(Android.Content.Context context, List<ZoneWarning> warnings, ThemeHelper ThemeHelper)
        {
            _warnings = warnings;
            _context = context;
            _isTablet = ScreenHelper.IsTablet;
            // Colours are read from ThemeHelper once; a theme change needs a new adapter.
            textColor = new Color(ThemeHelper.GetTextColor());
            themeColor = new Color(ThemeHelper.GetThemeColor());
            screenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(context);
        }

        public override int ItemCount => _warnings.Count;

        /**
         * Inner class to hold the view.
         */

        private class ZoneWarningHolder : RecyclerView.ViewHolder
        {
            public LinearLayout Container { get; private set; }

            public TextView Title { get; private set; }

            public ImageView Image { get; private set; }

            public ZoneWarningHolder(View view) : base(view)
            {
                Container = view.FindViewById<LinearLayout>(Resource.Id.Container);
                Title = view.FindViewById<TextView>(Resource.Id.WarningTitle);
                Image = view.FindViewById<ImageView>(Resource.Id.WarningImage);
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var warning = _warnings[position];
            var warningHolder = holder as ZoneWarningHolder;

            var message = "";
            // Values 1 and 3 keep the orange tint and filled warning icon. Values 2 and 5 switch
            // to grey_warningCircle tinted with the theme colour, and any other value leaves the
            // message empty.
            var backgroundColor = new Color(ContextCompat.GetColor(_context, Resource.Color.warningOrange));
            int icon = Resource.Drawable.ic_warning_filled;

            switch (warning.Value)
            {
                case 1: message = _context.GetString(Resource.String.windowOpenTitle); break;
                case 2: { message = _context.GetString(Resource.String.heatingmodeNoOperationTitle); icon = Resource.Drawable.grey_warningCircle; backgroundColor = themeColor; break; }
                case 3: message = _context.GetString(Resource.String.defrosting); break;
                case 5: { message = _context.GetString(Resource.String.heatingLimitMessage); icon = Resource.Drawable.grey_warningCircle; backgroundColor = themeColor; break; }
            }

            // Each %zone% placeholder in the message is replaced with the warning's zone name.
            warningHolder.Title.Text = message.Replace("%zone%", warning.ZoneName);
            // The tint is set on every bind because recycled holders would otherwise keep the
            // previous row's filter.
            warningHolder.Image.SetColorFilter(backgroundColor);
            Glide.With(_context).Load(icon).Into(warningHolder.Image);
            warningHolder.Title.SetTextColor(textColor);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var holder = new ZoneWarningHolder(LayoutInflater.From(_context).Inflate(Resource.Layout.zone_warning_item, parent, false));
            // Initial orange filter; OnBindViewHolder sets the tint again for each row.
            holder.Image.SetColorFilter(new Color(ContextCompat.GetColor(_context, Resource.Color.warningOrange)));
            if (_isTablet)
            {
                HeatingmodusView.SetLayoutParametersForLandscape(_context,holder.Container,holder.Image);
            }

            // The body size is applied in sp, so it also scales with the user's font size setting.
            holder.Title.SetTextSize(Android.Util.ComplexUnitType.Sp, screenSizingConfig.Body);
            return holder;
        }
    }
}
