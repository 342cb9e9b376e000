/*
 * Shows incoming events as horizontally paged groups, with a dots indicator following the page
 * that is fully on screen. SetParams must run first, because it stores the theme helper and the
 * per-page count that SetEvents and OnReceivedEvent read. SetEvents rebuilds the groups, adapter
 * and dots from a full list. OnReceivedEvent prepends one event on the UI thread and refreshes the
 * groups in the existing adapter. Scroll callbacks from both sources end in OnScrollChanged, and a
 * tap on the card's settings view is forwarded to ParentDelegate.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using static Veltelio.Event;
using Android.Widget;
using static EvneRex.ThemeHelper;
using Android.App;
using Android.Graphics;
using System.Linq;
using AndroidX.RecyclerView.Widget;
using Veltelio;

namespace EvneRex
{
    public class EventView : RelativeLayout, ViewTreeObserver.IOnScrollChangedListener
    {
        private ThemeHelper ThemeHelper;
        
        [Bind(Resource.Id.card)]
        public CardView Card { get; private set; }

        private Activity _context;

        /// <summary>
        /// Number of events per group, passed to ConvertToGroups. It also sets the cap that
        /// OnReceivedEvent applies.
        /// </summary>
        private int eventCount;

        [Bind(Resource.Id.eventsList)]
        public AndroidX.RecyclerView.Widget.RecyclerView EventsList { get; private set; }

        [Bind(Resource.Id.emptyStateText)]
        public TextView EmptyStateText { get; private set; }

        [Bind(Resource.Id.dotsLayout)]
        public DotsView DotsLayout { get; private set; }

        private DotsOuterAdapter<Veltelio.Event> _eventsAdapter;

        /// <summary>
        /// Starts as an empty list, so an event received before SetEvents goes through the
        /// SetEvents path.
        /// </summary>
        private List<Veltelio.Event> _events = new();

        internal static float ItemHeight = 47f;

        private LinearLayoutManager _linearManager;
        
        public EventView(Context context) : base(context)
        {
            Initialize(context);
        }

        public EventView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public EventView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            Inflate(context, Resource.Layout.event_view, this);
            Utils.InitializeBindings(this);

            _linearManager = new LinearLayoutManagerWithSmoothScroller(context, LinearLayoutManager.Horizontal, false);
            EventsList.SetLayoutManager(_linearManager);

            // The snap helper settles the list on one item at a time, so each group behaves as a
            // page.
            var snapHelper = new PagerSnapHelper();
            snapHelper.AttachToRecyclerView(EventsList);

            // The view ScrollChange event exists from API 23. Older versions register this object
            // with the view-tree observer, which calls OnScrollChanged directly.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                EventsList.ScrollChange += OnScrolled;
            }
            else
            {
                EventsList.ViewTreeObserver.AddOnScrollChangedListener(this);
            }

            // The context must be an Activity. Otherwise the field is null, and the GetString and
            // RunOnUiThread calls on it would throw.
            _context = context as Activity;

            var screenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(context);
            EmptyStateText.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
        }

        public void SetParams(ThemeHelper ThemeHelper, int eventCount)
        {
            this.ThemeHelper = ThemeHelper;
            this.eventCount = eventCount;
            
            Card.SetParams(_context.GetString(Resource.String.EventsTitle), ThemeHelper, Resource.Drawable.iconBell);
            SetBackgroundColor(new(ThemeHelper.GetTileBackgroundColor()));

            Color emptyStateColor = new (ThemeHelper.GetTextColor());
            EmptyStateText.SetTextColor(emptyStateColor);
        }

        /// <summary>
        /// Index of the page the dots currently mark. It is reset to 0 whenever a new adapter is
        /// set.
        /// </summary>
        private int lastVisibleItem = 0;

        public void OnScrollChanged()
        {
            var firstVisibleItem = _linearManager.FindFirstCompletelyVisibleItemPosition();
            var lastVisibleItem = _linearManager.FindLastCompletelyVisibleItemPosition();

            // A position is taken as current only when the first and last completely visible
            // positions match. The dots change only when that position differs from the stored
            // one, so repeated scroll callbacks on the same page do nothing.
            if (firstVisibleItem == lastVisibleItem && this.lastVisibleItem != firstVisibleItem)
            {
                this.lastVisibleItem = firstVisibleItem;
                DotsLayout.Select(this.lastVisibleItem);
            }
        }

        public void OnScrolled(object sender, ScrollChangeEventArgs e)
        {
            OnScrollChanged();
        }

        public void ShowEmptyState()
        {
            EmptyStateText.Visibility = ViewStates.Visible;
        }

        public void SetEvents(List<Veltelio.Event> events)
        {
            // The settings control appears only for a non-empty list. A null list removes it and
            // returns, leaving the previous events, adapter and dots in place.
            if (events != null && events.Any())
                Card.SetSettings(OnExpandClick);
            else
                Card.RemoveSettings();

            if (events == null)
                return;

            // The list is kept by reference, so later inserts in OnReceivedEvent also change the
            // caller's list.
            _events = events;

            if (!events.Any())
                EmptyStateText.Visibility = ViewStates.Visible;
            else
                EmptyStateText.Visibility = ViewStates.Gone;

            var groups = DotsViewHelper.ConvertToGroups(eventCount, events).ToList();

            // A new adapter is made on each call, so the pager and dots start again at the first
            // page.
            _eventsAdapter = new(_context, ThemeHelper, groups);
            EventsList.SetAdapter(_eventsAdapter);
            lastVisibleItem = 0;
            DotsLayout.SetParams(groups.Count, lastVisibleItem, ThemeHelper);
        }

        public void OnReceivedEvent(Veltelio.Event _event)
        {
            // The list is checked and changed on the UI thread, in the order the events came.
            _context.RunOnUiThread(() =>
            {
                // A missing or empty list goes through SetEvents, which hides the empty text and
                // shows the settings control for the single event.
                if (_events is null || _events.Count() == 0)
                {
                    SetEvents(new List<Veltelio.Event> { _event });
                }
                else
                {
                    _events.Insert(0, _event);

                    // Only the newest eventCount × 4 events are grouped. For example, with
                    // eventCount 3 only the first 12 are paged, while _events itself keeps every
                    // event.
                    var groups = DotsViewHelper.ConvertToGroups(eventCount, _events.Take(eventCount * 4).ToList()).ToList();
                    // The current page index is kept here rather than reset, and the existing
                    // adapter is reused.
                    DotsLayout.SetParams(groups.Count, lastVisibleItem, ThemeHelper);

                    _eventsAdapter?.SetGroups(groups);
                }
            });
        }

        public void OnExpandClick(object sender, EventArgs e)
        {
            // Does nothing when no delegate has been set.
            ParentDelegate?.OnEventExpandClick();
        }

        internal IEventView ParentDelegate;
    }
}
