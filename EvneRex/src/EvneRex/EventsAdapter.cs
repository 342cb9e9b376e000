/*
 * Binds event records to list rows and turns each timestamp into a short label. Today's events
 * show the time alone. Yesterday's events show the yesterday label and then the time, and other
 * days show a weekday label and then the time. Widget rows show only the day label. The theme
 * colours, tablet flag and sizing config are read once in the constructor and reused for every
 * row, so a theme change needs a new adapter. OnCreateViewHolder picks one of two row layouts and
 * sets text sizes. OnBindViewHolder fills the texts, the time label, an icon chosen from words in
 * the subject, and the colours.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Newtonsoft.Json;

namespace EvneRex
{
    public class EventsAdapter : RecyclerView.Adapter
    {
        private Context _context;
        private List<Veltelio.Event> _events;

        private bool _isWidget;
        private bool _isTablet;

        /// <summary>
        /// The events list is stored by reference, and ItemCount reads its Count directly.
        /// </summary>
        public EventsAdapter(Context context, bool isWidget, ThemeHelper ThemeHelper, List<Veltelio.Event> events)
        {
            _isWidget = isWidget;
            _context = context;
            _events = events;
            _isTablet = ScreenHelper.IsTablet;

            textColor = new(ThemeHelper.GetTextColor());
            themeColor = new(ThemeHelper.GetThemeColor());

            screenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(context);
        }

        /// <summary>
        /// Replaces the list and redraws every row, with no per-item change notices.
        /// </summary>
        public void SetEvents(List<Veltelio.Event> events)
        {
            _events = events;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Does the same as SetEvents: replaces the list and redraws every row.
        /// </summary>
        public void OnReceivedEvent(List<Veltelio.Event> events)
        {
            _events = events;
            NotifyDataSetChanged();
        }

        public override int ItemCount => _events.Count;

        private ScreenSizingConfig screenSizingConfig;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var current = _events[position];
            var title = current.Subject;

            var ViewHolder = holder as EventHolder;
            ViewHolder.Title.Text = title;
            ViewHolder.Description.Text = current.Text;

            // A space keeps the day label and the time on one line on tablets and phones. A
            // newline puts the time on a second line elsewhere.
            string separator = _isTablet || screenSizingConfig.IsAndroidPhone ? " " : "\n";

            // The short time follows the current culture, and dots become colons, so "21.05" is
            // shown as "21:05".
            string time = current.Timestamp.ToShortTimeString().Replace('.', ':');
            string prefix = "";

            // Events dated today get no prefix and show the time only.
            if (current.Timestamp.Date != DateTime.Today)
            {
                // Only dates are compared, so any hour of the previous day counts as yesterday.
                if (current.Timestamp.Date == DateTime.Today.AddDays(-1))
                {
                    var yesterday = _context.GetString(Resource.String.yesterday);

                    if (!_isWidget)
                    {
                        prefix = yesterday + separator;

                        // On non-tablets, a 7-character time such as "9:05 PM" is padded with
                        // trailing spaces to 9 characters.
                        if (time.Length == 7 && !_isTablet)
                            time = time.PadRight(9);
                    }
                    else
                    {
                        // Widget rows show only the day label, and the time is cleared.
                        prefix = yesterday;
                        time = "";
                    }
                }
                else
                {
                    // The weekday label is used for any date other than today or yesterday,
                    // whether earlier or later.
                    var dayOfWeek = current.Timestamp.DayOfWeek switch
                    {
                        DayOfWeek.Monday => _context.GetString(Resource.String.dayLabelMonday),
                        DayOfWeek.Tuesday => _context.GetString(Resource.String.dayLabelTuesday),
                        DayOfWeek.Wednesday => _context.GetString(Resource.String.dayLabelWednesday),
                        DayOfWeek.Thursday => _context.GetString(Resource.String.dayLabelThursday),
                        DayOfWeek.Friday => _context.GetString(Resource.String.dayLabelFriday),
                        DayOfWeek.Saturday => _context.GetString(Resource.String.dayLabelSaturday),
                        DayOfWeek.Sunday => _context.GetString(Resource.String.dayLabelSunday),
                        _ => _context.GetString(Resource.String.dayLabelMonday)
                    };

                    if (!_isWidget)
                    {
                        prefix = dayOfWeek + separator;

                        if (time.Length == 7 && !_isTablet)
                            time = time.PadRight(9);
                    }
                    else
                    {
                        prefix = dayOfWeek;
                        time = "";
                    }
                }
            }

            ViewHolder.Time.Text = prefix + time;

            // The first match in this order sets the icon. Matching ignores case under the current
            // culture, and a subject with no match gets the bell icon.
            if (title.IndexOf("VANDRING", StringComparison.CurrentCultureIgnoreCase) != -1)
            {
                ViewHolder.Image.SetImageResource(Resource.Drawable.iconWater);
            }
            else if (title.IndexOf("SENG", StringComparison.CurrentCultureIgnoreCase) != -1)
            {
                ViewHolder.Image.SetImageResource(Resource.Drawable.iconBed);
            }
            else if (title.IndexOf("KOMFYR", StringComparison.CurrentCultureIgnoreCase) != -1)
            {
                ViewHolder.Image.SetImageResource(Resource.Drawable.iconOven);
            }
            else
            {
                ViewHolder.Image.SetImageResource(Resource.Drawable.iconBell);
            }

            //color
            ViewHolder.Title.SetTextColor(textColor);
            // Colours are set on every bind, because holders are reused across rows.
            ViewHolder.Description.SetTextColor(textColor);
            ViewHolder.Time.SetTextColor(textColor);

            ViewHolder.Image.SetColorFilter(themeColor);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // && binds tighter than ||, so the phone flag alone selects events_cell, even for a
            // widget. Otherwise events_cell is used only for non-widget tablets.
            var layoutId = !_isWidget && _isTablet || screenSizingConfig.IsAndroidPhone
                ? Resource.Layout.events_cell
                : Resource.Layout.event_cell;

            EventHolder view = new(LayoutInflater.From(_context).Inflate(layoutId, parent, attachToRoot: false));
            // Titles are a fixed 15 sp on phones and use the config's Body size elsewhere.
            view.Title.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.IsAndroidPhone ? 15 : screenSizingConfig.Body);
            view.Time.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
            view.Description.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Footnote);

            return view;
        }

        private Color textColor;
        private Color themeColor;

        /// <summary>
        /// Looks up the four child views once per row view, so binding does not search the view
        /// tree again.
        /// </summary>
        class EventHolder : RecyclerView.ViewHolder
        {
            public ImageView Image { get; private set; }
            public TextView Title { get; private set; }
            public TextView Time { get; private set; }
            public TextView Description { get; private set; }

            public EventHolder(View view) : base(view)
            {
                Image = view.FindViewById<ImageView>(Resource.Id.image);
                Title = view.FindViewById<TextView>(Resource.Id.title);
                Time = view.FindViewById<TextView>(Resource.Id.time);
                Description = view.FindViewById<TextView>(Resource.Id.description);
            }
        }
    }
}
