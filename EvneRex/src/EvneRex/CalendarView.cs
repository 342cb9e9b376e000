/*
 * Shows a GoogleTimer's calendar slots in a tile, as horizontally paged groups with a dots
 * indicator that follows the visible page. Each constructor inflates the layout and wires
 * scrolling. SetParams must then be called to apply theme colours and subscribe to the timer's
 * Update event. Each update filters the slots on the calling thread and posts SetSlots to the UI
 * thread, where the pages, adapter, empty text and dots are rebuilt. OnDestroyView detaches the
 * update handler added in SetParams.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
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
    public class CalendarView : RelativeLayout, ViewTreeObserver.IOnScrollChangedListener, IDestroyable
    {
        [Bind(Resource.Id.tile_calendar)]
        public CardView Card { get; private set; }
        [Bind(Resource.Id.calendars_list)]
        public RecyclerView CalendarsList { get; private set; }
        [Bind(Resource.Id.empty_state_text)]
        public TextView EmptyStateText { get; private set; }
        [Bind(Resource.Id.dots)]
        public DotsView DotsLayout { get; private set; }
        private ThemeHelper ThemeHelper;
        private GoogleTimer _googleTimer;
        private Activity _context;
        /// <summary>
        /// Filtered slots from the most recent update; empty until the first one arrives.
        /// </summary>
        private List<GoogleTimerSlot> _calendars = new List<GoogleTimerSlot>();
        private DotsOuterAdapter<GoogleTimerSlot> _calendarsAdapter;
        private LinearLayoutManager _linearManager;
        /// <summary>
        /// Passed with the slots to DotsViewHelper.ConvertToGroups, and used as the threshold above
        /// which the card shows its settings action.
        /// </summary>
        private int _calendarCount;
        /// <summary>
        /// Page index last sent to the dots view; reset to 0 whenever SetSlots rebuilds the pages.
        /// </summary>
        private int lastVisibleItem;

        public ICalendarView parentDelegate;

        internal static float ItemHeight = 47f;

        public CalendarView(Context context) : base(context)
        {
            Initialize(context);
        }

        public CalendarView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public CalendarView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            // The layout must be inflated before InitializeBindings so the bound view ids can be
            // resolved inside it.
            Inflate(context, Resource.Layout.tile_calendar, this);
            Utils.InitializeBindings(this);
            _context = context as Activity;
            _linearManager = new LinearLayoutManagerWithSmoothScroller(context, LinearLayoutManager.Horizontal, false);
            CalendarsList.SetLayoutManager(_linearManager);
            // Snapping makes each fling settle on a single item, which the visible-position check
            // in OnScrollChanged relies on.
            new PagerSnapHelper().AttachToRecyclerView(CalendarsList);
            // View.ScrollChange exists only from API 23 (M), so older devices use this class's
            // global scroll listener instead.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                CalendarsList.ScrollChange += OnScrolled;
            }
            else
            {
                CalendarsList.ViewTreeObserver.AddOnScrollChangedListener(this);
            }
            var sizingConfig = ScreenHelper.PopulateScreenSizingConfig(context);
            EmptyStateText.SetTextSize(ComplexUnitType.Sp, sizingConfig.Body);
        }

        public void SetParams(ThemeHelper ThemeHelper, GoogleTimer googleTimer, MultiplexingControllerClient client, int calendarCount)
        {
            this.ThemeHelper = ThemeHelper;
            _googleTimer = googleTimer;
            _calendarCount = calendarCount;
            Card.SetParams(_context.GetString(Resource.String.Calendar), ThemeHelper, Resource.Drawable.ic_calendar_today_black_24dp);
            this.SetBackgroundColor(new Color(ThemeHelper.GetTileBackgroundColor()));
            var textColor = new Color(ThemeHelper.GetTextColor());
            EmptyStateText.SetTextColor(textColor);
            // Without a timer, theming still applies but nothing subscribes, so the list is never
            // filled.
            if (_googleTimer == null) return;
            _googleTimer.Update += OnUpdate;
            // Registration is not awaited, so SetParams returns before the subscription finishes;
            // a null client skips it.
            client?.RegisterAndSubscribeToObjectAsync(_googleTimer, false).ConfigureAwait(false);
        }

        public void OnScrollChanged()
        {
            var firstView = _linearManager.FindFirstCompletelyVisibleItemPosition();
            var lastView = _linearManager.FindLastCompletelyVisibleItemPosition();
            // The dots move only when a single item is fully visible and differs from the page
            // already selected, so repeated callbacks on the same page do nothing.
            if (firstView == lastView && lastVisibleItem != firstView)
            {
                lastVisibleItem = firstView;
                DotsLayout.Select(lastVisibleItem);
            }
        }

        public void OnScrolled(object sender, View.ScrollChangeEventArgs e)
        {
            OnScrollChanged();
        }

        private void OnSettingsClicked(object sender, EventArgs e)
        {
            parentDelegate?.OnCalendarExpandClick(_googleTimer);
        }

        private void SetSlots()
        {
            // For example, with _calendarCount 3, five slots show the settings action and three
            // slots remove it.
            if (_calendars.Count > _calendarCount)
            {
                Card.SetSettings(OnSettingsClicked);
            }
            else
            {
                Card.RemoveSettings();
            }
            if (_calendars.Any() == false)
            {
                EmptyStateText.Visibility = ViewStates.Visible;
            }
            else
            {
                EmptyStateText.Visibility = ViewStates.Gone;
            }
            CalendarsList.SetAdapter(_calendarsAdapter);
            // The slots are grouped by DotsViewHelper.ConvertToGroups, and the number of groups
            // sets the number of dots.
            var values = DotsViewHelper.ConvertToGroups(_calendarCount, _calendars).ToList();
            _calendarsAdapter = new DotsOuterAdapter<GoogleTimerSlot>(_context, ThemeHelper, values);
            CalendarsList.SetAdapter(_calendarsAdapter);
            lastVisibleItem = 0;
            DotsLayout.SetParams(values.Count, lastVisibleItem, ThemeHelper);
        }

        public void OnUpdate(object sender, UpdateEventArgs e)
        {
            _googleTimer = sender as GoogleTimer;
            // Drops null slots and those whose Description is exactly a quoted dash or a pair of
            // quotes.
            _calendars = _googleTimer.Slots.Where(arg => arg != null && arg?.Description != "\"-\"" && arg?.Description != "\"\"").ToList();
            // Only the filtering runs on the calling thread; adapter and visibility changes are
            // posted to the activity's UI thread.
            _context.RunOnUiThread(() => SetSlots());
        }

        public void OnDestroyView()
        {
            // The timer is null when SetParams received none, and in that case there is nothing to
            // detach.
            if (_googleTimer != null)
            {
                _googleTimer.Update -= OnUpdate;
            }
        }
    }
}
