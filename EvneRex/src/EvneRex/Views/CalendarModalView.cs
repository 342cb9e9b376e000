/*
 * Builds a modal list of calendar slots. Each constructor inflates a tablet or phone layout, binds
 * the child views and gives the list a vertical linear layout manager. SetParams must then be
 * called to theme the modal, filter the timer's slots and attach the adapter, and it relies on
 * Modal, CalendarList and Container already being bound by Initialize.
 */
namespace EvneRex.Views
{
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

    using Veltelio;
    using EvneRex;

    [Register("com.veltelio.CalendarModalView")]
    public class CalendarModalView : RelativeLayout
    {
        private Context _context;
        private CalendarsAdapter _calendarAdapter;
        private LinearLayoutManager _linearManager;

        private List<GoogleTimerSlot> _calendars = new List<GoogleTimerSlot>();
        private bool _isTablet;

        [Bind(Resource.Id.Modal)]
        public ModalView Modal { get; private set; }

        [Bind(Resource.Id.CalendarList)]
        public RecyclerView CalendarList { get; private set; }

        [Bind(Resource.Id.Container)]
        public View Container { get; private set; }

        public CalendarModalView(Context context) : base(context)
        {
            Initialize(context);
        }

        public CalendarModalView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public CalendarModalView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            // The tablet flag is read once here and drives both the layout chosen below and the
            // adapter created later in SetParams.
            _isTablet = ScreenHelper.IsTablet;

            var layoutId = _isTablet ? Resource.Layout.CalendarModalView : Resource.Layout.CalendarModalViewPhone;
            Inflate(context, layoutId, this);

            _context = context;

            // Runs after Inflate so that the views named in the Bind attributes are already
            // children of this layout.
            Utils.InitializeBindings(this);

            _linearManager = new LinearLayoutManager(_context);
            CalendarList.SetLayoutManager(_linearManager);
        }

        public void SetParams(GoogleTimer googleTimer, EventHandler onExitClick, ThemeHelper ThemeHelper)
        {
            Modal.SetParams(ThemeHelper, _context.GetString(Resource.String.calendar_selection_header_title), Resource.Drawable.icon_google_calendar, onExitClick);

            // Null slots are dropped, along with slots whose Description is exactly one of the two
            // quoted placeholders; for example, a Description made of the three characters quote,
            // dash, quote is left out.
            _calendars = googleTimer.Slots.Where(
                    arg => arg != null && arg.Description != "\"-\"" && arg?.Description != "\"\"").ToList();

            Container.SetBackgroundColor(new Color(ThemeHelper.GetModalBackgroundColor()));
            // A new adapter is built on each call, so calling SetParams again replaces the list
            // rather than appending to it.
            _calendarAdapter = new CalendarsAdapter(_context, ThemeHelper, _isTablet);
            _calendarAdapter.setSlots(_calendars);
            CalendarList.SetAdapter(_calendarAdapter);
        }
    }
}
