/*
 * Shows items in pages: each outer row holds one group and gives it its own inner RecyclerView.
 * The inner adapter is chosen by the exact runtime type of the group's first element: events,
 * calendar slots, dimmers or switches, or binary inputs. The two Set...AdditionalParams methods
 * must run before rows bind, because their values are copied into the inner adapters at bind time.
 * The lights and statuses adapters are tracked in lists, so ReleaseInnerAdapter can tear down the
 * one a recycled row replaces and OnDestroyView can tear down the rest.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Veltelio;
using Android.Content;
using EvneRex.Helpers;
using EvneRex.Managers;

namespace EvneRex
{
    public class DotsOuterAdapter<T> : RecyclerView.Adapter
    {
        Activity _context;
        /// <summary>
        /// One group per outer row. An empty group binds no inner adapter because FirstOrDefault
        /// yields null.
        /// </summary>
        List<List<T>> _groups;

        ThemeHelper ThemeHelper;
        private int roomLightModusStatusValue;
        ILightsModalAdapter lightAdapterDelegate;
        int columnCount;
        BinaryType _inputType;
        MultiplexingControllerClientManager client;
        /// <summary>
        /// These fields hold only the most recently created adapter of each kind. The lists below
        /// hold every adapter not yet torn down.
        /// </summary>
        private LightsModalAdapter _lightsAdapter;
        private StatusesAdapter _statusesAdapter;
        private readonly List<LightsModalAdapter> _lightsAdapters = new List<LightsModalAdapter>();
        private readonly List<StatusesAdapter> _statusesAdapters = new List<StatusesAdapter>();
        public DotsOuterAdapter(Activity context, ThemeHelper ThemeHelper, List<List<T>> groups)
        {
            this.ThemeHelper = ThemeHelper;
            _context = context;
            _groups = groups;
        }

        public void SetGroups(List<List<T>> groups)
        {
            _groups = groups;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// The values are read on each later bind of a lights group, so rows bound before this call
        /// keep the old values.
        /// </summary>
        public void SetLightModalAdapterAdditionalParams(int roomLightModusStatusValue, ILightsModalAdapter lightAdapterDelegate)
        {
            this.roomLightModusStatusValue = roomLightModusStatusValue;
            this.lightAdapterDelegate = lightAdapterDelegate;
        }

        /// <summary>
        /// columnCount is also read in OnCreateViewHolder, so it must be set before the first
        /// holder is created for a BinaryInput list.
        /// </summary>
        public void SetStatusModalAdapterAdditionalParams(int columnCount, BinaryType inputType, MultiplexingControllerClientManager client)
        {
            this.columnCount = columnCount;
            _inputType = inputType;
            this.client = client;
        }

        public override int ItemCount => _groups.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var items = _groups[position];
            var myHolder = holder as OuterDotsHolder;

            // Type checks use exact runtime types, so a subclass of Event matches no branch. Only
            // the lights and statuses branches release the row's previous inner adapter; event and
            // calendar adapters are not tracked.
            if (items.FirstOrDefault()?.GetType() == typeof(Event))
            {
                var eventAdapter = new EventsAdapter(_context, true, this.ThemeHelper, items.Cast<Event>().ToList());
                myHolder.OuterList.SetAdapter(eventAdapter);
            }
            else if (items.FirstOrDefault()?.GetType() == typeof(GoogleTimerSlot))
            {
                var calendarAdapter = new CalendarsAdapter(_context, this.ThemeHelper, false);
                calendarAdapter.setSlots(items.Cast<GoogleTimerSlot>().ToList());
                myHolder.OuterList.SetAdapter(calendarAdapter);
            }
            else if (items.FirstOrDefault()?.GetType() == typeof(Dimmer) || items.FirstOrDefault()?.GetType() == typeof(OnOffSwitch))
                {
                    // Every bound lights adapter is tracked so OnDestroyView reaches all of them.
                    ReleaseInnerAdapter(myHolder.OuterList);
                    // Dimmers and switches are passed on as ControllerObject, and Cast throws
                    // InvalidCastException if any element is not one.
                    _lightsAdapter = new LightsModalAdapter(_context, items.Cast<ControllerObject>().ToList(), false, true, this.ThemeHelper, roomLightModusStatusValue);
                    _lightsAdapters.Add(_lightsAdapter);
                    _lightsAdapter.parentDelegate = lightAdapterDelegate;
                    myHolder.OuterList.SetAdapter(_lightsAdapter);
                }
            else if (items.FirstOrDefault()?.GetType() == typeof(BinaryInput))
            {
                ReleaseInnerAdapter(myHolder.OuterList);
                _statusesAdapter = new StatusesAdapter(_context, true, _inputType, this.ThemeHelper);
                _statusesAdapters.Add(_statusesAdapter);
                _statusesAdapter.client = client;
                _statusesAdapter.SetStatuses(items.Cast<BinaryInput>().ToList());
                myHolder.OuterList.SetAdapter(_statusesAdapter);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var layout = Resource.Layout.lights_modal_list_outer_item;
            var holder = new OuterDotsHolder(LayoutInflater.From(_context).Inflate(layout, parent, false));

            // The layout manager is chosen from the first element of the first group and used for
            // every holder: a grid with columnCount spans for binary inputs, a linear list
            // otherwise.
            if (_groups.FirstOrDefault()?.FirstOrDefault()?.GetType() == typeof(BinaryInput))
            {
                var manager = new GridLayoutManagerWithSmoothScroller(_context, columnCount, GridLayoutManager.Vertical, false);
                holder.OuterList.SetLayoutManager(manager);
            }
            else
            {
                var horizontalLayoutManager = new LinearLayoutManagerWithSmoothScroller(_context);
                holder.OuterList.SetLayoutManager(horizontalLayoutManager);
            }

            // Turns off nested scrolling for the inner list; the property is only set on Lollipop
            // and later.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                holder.OuterList.NestedScrollingEnabled = false;

            return holder;
        }

		/// <summary>
		/// All statuses and lights adapters still held get released here.
		/// </summary>
		public void OnDestroyView()
		{
			foreach (var statuses in _statusesAdapters)
				statuses.OnDestroyView();
			// Clearing the lists after tearing down means a second call does nothing.
			_statusesAdapters.Clear();
            foreach (var lights in _lightsAdapters)
                lights.OnDestroy();
            _lightsAdapters.Clear();
        }

        /// <summary>
        /// Tears down the adapter a recycled row still holds, but only if this adapter tracks it. A
        /// false result from Remove skips the teardown, so the same inner adapter is not destroyed
        /// both here and in OnDestroyView.
        /// </summary>
        private void ReleaseInnerAdapter(RecyclerView list)
        {
            var old = list.GetAdapter();
            if (old is LightsModalAdapter lights && _lightsAdapters.Remove(lights))
                lights.OnDestroy();
            else if (old is StatusesAdapter statuses && _statusesAdapters.Remove(statuses))
                statuses.OnDestroyView();
        }

        class OuterDotsHolder : RecyclerView.ViewHolder
        {
            public RecyclerView OuterList { get; private set; }

            public OuterDotsHolder(View view) : base(view)
            {
                OuterList = view.FindViewById<RecyclerView>(Resource.Id.outerList);
            }
        }
    }
}
