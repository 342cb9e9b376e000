/*
 * Binds a list of calendar slots to expandable cards for a RecyclerView. setSlots drops null
 * slots, stores the list and notifies the view, and both ItemCount and binding read that stored
 * list. OnCreateViewHolder inflates the phone or tablet card and sets text sizes from the screen
 * sizing config. OnBindViewHolder fills in the unquoted title, a day label with the time range,
 * and the colors captured in the constructor.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Veltelio;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvneRex
{
    /// <summary>
    /// Shows calendar slots as cards with a localized day label and a time range.
    /// </summary>
    public class CalendarsAdapter : RecyclerView.Adapter
    {
        Context _context;
        List<GoogleTimerSlot> _events;
        Color textColor;
        Color themeColor;
        /// <summary>
        /// Chooses the tablet card layout in OnCreateViewHolder and stays fixed for the adapter's
        /// lifetime.
        /// </summary>
        bool _tabletExpansion;
        ScreenSizingConfig screenSizingConfig;

        public CalendarsAdapter(Context context, ThemeHelper ThemeHelper, bool tabletExpansion = false)
        {
            _context = context;
            _tabletExpansion = tabletExpansion;
            // Colors are read once here, so a later theme change shows only in a new adapter.
            textColor = new Color(ThemeHelper.GetTextColor());
            themeColor = new Color(ThemeHelper.GetThemeColor());
            screenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(context);
        }

        /// <summary>
        /// Null slots are dropped here, so binding can assume non-null items. Call this before the
        /// list is laid out, because ItemCount reads _events.
        /// </summary>
        public void setSlots(List<GoogleTimerSlot> events)
        {
            _events = events.Where(arg => arg != null).ToList();
            // Every row is redrawn, since no per-item changes are tracked.
            NotifyDataSetChanged();
        }

        public override int ItemCount => _events.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Positions index the null-filtered list from setSlots, not the list the caller passed
            // in.
            var t = _events[position];
            var evHolder = holder as EventHolder;

            var summary = t?.Description;
            // At most one quote is trimmed from each end, so a description stored as "Standup"
            // with surrounding quotes shows as Standup.
            if (summary.StartsWith("\"", StringComparison.Ordinal))
            {
                summary = summary.Substring(1);
            }
            if (summary.EndsWith("\"", StringComparison.Ordinal))
            {
                summary = summary.Remove(summary.Length - 1);
            }
            evHolder.Title.Text = summary;

            var dateDescription = "";
            // If parsing fails, the result is DateTime.MinValue, which matches neither today nor
            // tomorrow.
            DateTime.TryParse(t.LongStartDate, out var parsedDateTime);
            // Equality with DateTime.Today needs the parsed value to be exactly midnight, so a
            // start string that carries another time of day falls through to the weekday switch.
            if (parsedDateTime == DateTime.Today)
            {
                dateDescription = _context.GetString(Resource.String.Today);
            }
            else if (parsedDateTime == DateTime.Today.AddDays(1))
            {
                dateDescription = _context.GetString(Resource.String.Tomorrow);
            }
            else
            {
                // StartDayOfWeek must be an English day name. Any other value leaves the day label
                // empty.
                switch (t.StartDayOfWeek)
                {
                    case "Monday":
                        dateDescription = _context.GetString(Resource.String.monday);
                        break;
                    case "Tuesday":
                        dateDescription = _context.GetString(Resource.String.tuesday);
                        break;
                    case "Wednesday":
                        dateDescription = _context.GetString(Resource.String.wednesday);
                        break;
                    case "Thursday":
                        dateDescription = _context.GetString(Resource.String.thursday);
                        break;
                    case "Friday":
                        dateDescription = _context.GetString(Resource.String.friday);
                        break;
                    case "Saturday":
                        dateDescription = _context.GetString(Resource.String.saturday);
                        break;
                    case "Sunday":
                        dateDescription = _context.GetString(Resource.String.sunday);
                        break;
                }
            }

            // Dots in the times become colons, so "9.30" shows as "9:30".
            var sdesc = " " + t.ShortStartTime.Replace('.', ':') + " - " + t.ShortEndTime.Replace('.', ':');
            // Events seven or more days away show their date instead of a weekday, for example
            // "Mon 09:00 - 10:00" becomes "<date> 09:00 - 10:00".
            if (parsedDateTime >= DateTime.Today.AddDays(7))
            {
                dateDescription = t.ShortStartDate;
            }
            // The time part begins with a space, so the label "Today" gives "Today 9:30 - 10:00",
            // and an empty label leaves a leading space.
            evHolder.Description.Text = dateDescription + sdesc;

            evHolder.Image.SetImageResource(Resource.Drawable.ic_arrow_right);

            evHolder.Title.SetTextColor(textColor);
            evHolder.Description.SetTextColor(textColor);

            // Only the arrow icon takes the theme color, while both text views use the text color.
            evHolder.Image.SetColorFilter(themeColor);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            int resource = _tabletExpansion ? Resource.Layout.card_calendar_expand_tablet : Resource.Layout.card_calendar_expand;
            var evHolder = new EventHolder(LayoutInflater.From(_context).Inflate(resource, parent, false));
            // Sizes are set once when a holder is created, and recycled holders keep them, so
            // binding does not repeat this.
            evHolder.Title.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
            evHolder.Description.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Footnote);
            return evHolder;
        }

        /// <summary>
        /// Looks up the three child views once per inflated card, so each bind reuses them instead
        /// of searching the view tree.
        /// </summary>
        private class EventHolder : RecyclerView.ViewHolder
        {
            public ImageView Image { get; private set; }
            public TextView Title { get; private set; }
            public TextView Description { get; private set; }

            public EventHolder(View view) : base(view)
            {
                Image = view.FindViewById<ImageView>(Resource.Id.card_image);
                Title = view.FindViewById<TextView>(Resource.Id.card_title);
                Description = view.FindViewById<TextView>(Resource.Id.event_time);
            }
        }
    }
}
