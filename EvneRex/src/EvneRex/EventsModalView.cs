/*
 * Shows a modal list of events, with an empty-state message when there are none. Initialize
 * chooses a wide or a narrow layout by device type and sets up a vertical list. SetParams fills in
 * the modal header and background and creates the adapter over the given list. OnReceivedEvent
 * adds a new event to that same list and hands it to the adapter, so SetParams must be called
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
/// <summary>
/// A Modal Window Displaying the Events list
/// </summary>
namespace EvneRex
{
    [Register("com.veltelio.EventsModalView")]
    public class EventsModalView : RelativeLayout
    {
        Context _context;
        List<Veltelio.Event> _events = new List<Veltelio.Event>();
        EventsAdapter _eventsAdapter;
        LinearLayoutManager _linearManager;

        [Bind(Resource.Id.modal)]
        public ModalView Modal { get; private set; }

        [Bind(Resource.Id.eventsList)]
        public RecyclerView EventsList { get; private set; }

        [Bind(Resource.Id.emptyStateText)]
        public TextView EmptyStateText { get; private set; }

        [Bind(Resource.Id.container)]
        public View Container { get; private set; }

        public EventsModalView(Context context) : base(context)
        {
            Initialize(context);
        }

        public EventsModalView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public EventsModalView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        void Initialize(Context context)
        {
            // Tablets get the wide variant of the modal layout. Both variants must contain the
            // bound ids.
            int layoutId = ScreenHelper.IsTablet ? Resource.Layout.events_modal_view_wide : Resource.Layout.events_modal_view;
            Inflate(context, layoutId, this);

            _context = context;
            Utils.InitializeBindings(this);
            _linearManager = new LinearLayoutManager(_context);
            EventsList.SetLayoutManager(_linearManager);

            ScreenSizingConfig screenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(context);
            EmptyStateText.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
        }

        public void SetParams(List<Veltelio.Event> events, EventHandler onExitClick, ThemeHelper ThemeHelper)
        {
            Modal.SetParams(ThemeHelper, _context.GetString(Resource.String.events), Resource.Drawable.ic_list, onExitClick);

            _events = events;
            Container.SetBackgroundColor(new Color(ThemeHelper.GetModalBackgroundColor()));
            // The adapter receives the same list instance that is kept in _events, so later
            // inserts are seen by both.
            _eventsAdapter = new EventsAdapter(this._context, false, ThemeHelper, events);

            EventsList.SetAdapter(_eventsAdapter);

            // Exactly one of the list and the empty-state text is visible. For example, an empty
            // list hides the RecyclerView and shows the message.
            if (events.Any() == false)
            {
                EventsList.Visibility = ViewStates.Gone;
                EmptyStateText.Visibility = ViewStates.Visible;
            }
            else
            {
                EventsList.Visibility = ViewStates.Visible;
                EmptyStateText.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Inserting at index 0 keeps the newest event first. This mutates the list the caller
        /// passed to SetParams, and it throws if SetParams has not created the adapter yet.
        /// </summary>
        public void OnReceivedEvent(Veltelio.Event _event)
        {
            _events.Insert(0, _event);
            _eventsAdapter.OnReceivedEvent(_events);
        }
    }
}
