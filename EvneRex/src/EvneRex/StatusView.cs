/*
 * Shows binary inputs of one type as horizontally paged groups with a dots indicator. SetParams
 * does all the setup. It picks the title and icon from the input type and treats controls as two
 * columns, so a page holds twice as many. It then builds the groups, a fresh adapter and the dots,
 * and shows the card's settings control only when there are more statuses than one page holds.
 * Scrolling updates the dots through OnScrollChanged, the settings tap hands the full list to
 * ParentDelegate, and OnDestroyView passes teardown on to the adapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Veltelio;
using static Veltelio.BinaryInput;
using static EvneRex.ThemeHelper;

namespace EvneRex
{
    public class StatusView : RelativeLayout, ViewTreeObserver.IOnScrollChangedListener, IDestroyable
    {
        private string _name;
        public BinaryType InputType { get; private set; }

        [Bind(Resource.Id.card)]
        public CardView Card { get; private set; }

        private Activity _context;

        [Bind(Resource.Id.statusList)]
        public AndroidX.RecyclerView.Widget.RecyclerView StatusList { get; private set; }

        [Bind(Resource.Id.container)]
        public RelativeLayout Container { get; private set; }

        [Bind(Resource.Id.dotsLayout)]
        public DotsView DotsLayout { get; private set; }

        private DotsOuterAdapter<Veltelio.BinaryInput> _statusesAdapter;

        private LinearLayoutManager _linearManager;

        /// <summary>
        /// The full list is kept for the settings handler, not only the paged groups.
        /// </summary>
        private List<Veltelio.BinaryInput> _allStatuses = new List<BinaryInput>();

        internal static float BinaryInputItemHeight = 47f;
        internal static float ControlsItemHeight = 60f;
        internal static float ConsumptionItemHeight = 47f;

        public StatusView(Context context) : base(context)
        {
            Initialize(context);
        }

        public StatusView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public StatusView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            Inflate(context, Resource.Layout.status_view, this);
            Utils.InitializeBindings(this);

            // The context must be an Activity, because SetParams calls GetString on this field.
            _context = context as Activity;

            _linearManager = new LinearLayoutManagerWithSmoothScroller(context, LinearLayoutManager.Horizontal, false);
            StatusList.SetLayoutManager(_linearManager);

            var snapHelper = new PagerSnapHelper();
            snapHelper.AttachToRecyclerView(StatusList);

            // API level 23 is the first level with the view ScrollChange event. Older versions use
            // the view-tree listener instead.
            if ((int)Build.VERSION.SdkInt >= 23)
            {
                StatusList.ScrollChange += OnScrolled;
            }
            else
            {
                StatusList.ViewTreeObserver.AddOnScrollChangedListener(this);
            }
        }

        public void SetParams(MultiplexingControllerClientManager client, BinaryType inputType, ThemeHelper ThemeHelper, List<BinaryInput> statuses, int count)
        {
            InputType = inputType;

            // One column unless the type is Control.
            var numberOfColumnsByInput = 1;

            // The consumption icon is used for every type except Control, including the plain
            // status case.
            var titleIconId = Resource.Drawable.iconConsumption;

            if (inputType == BinaryType.Control)
            {
                titleIconId = Resource.Drawable.iconControl;
                _name = _context.GetString(Resource.String.ControlsTitle);
                numberOfColumnsByInput = 2;
            }
            else if (inputType == BinaryType.Consumption)
            {
                _name = _context.GetString(Resource.String.consumptionPagerText);
            }
            else
            {
                _name = _context.GetString(Resource.String.statusView);
            }

            _allStatuses = statuses;
            Card.SetParams(_name, ThemeHelper, titleIconId);
            Container.SetBackgroundColor(new(ThemeHelper.GetTileBackgroundColor()));

            // There are more statuses than can fit in one view. 
            if (_allStatuses.Count > count * numberOfColumnsByInput)
                Card.SetSettings(OnExpandClick);
            else
                Card.RemoveSettings();

            // For example, count 4 with controls gives 8 statuses per group, so 9 statuses make
            // two groups and show the settings control.
            var groups = DotsViewHelper.ConvertToGroups(count * numberOfColumnsByInput, _allStatuses).ToList();
            _statusesAdapter = new(_context, ThemeHelper, groups);
            // The column count, input type and client go to the adapter after it is built and
            // before it is set on the list.
            _statusesAdapter.SetStatusModalAdapterAdditionalParams(numberOfColumnsByInput, inputType, client);

            StatusList.SetAdapter(_statusesAdapter);
            // The dots start at the first page, as the new adapter begins again.
            lastVisibleItem = 0;
            DotsLayout.SetParams(groups.Count, lastVisibleItem, ThemeHelper);
        }

        private int lastVisibleItem = 0;

        public void OnScrollChanged()
        {
            var firstVisibleItem = _linearManager.FindFirstCompletelyVisibleItemPosition();
            var lastVisibleItem = _linearManager.FindLastCompletelyVisibleItemPosition();

            // Both completely visible positions must match before one is taken as current. The
            // dots change only when it differs from the stored index.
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

        public void OnExpandClick(object sender, EventArgs e)
        {
            // Passes the full list with the name and type from the last SetParams. It does nothing
            // when no delegate is set.
            ParentDelegate?.OnStatusExpandClick(_allStatuses, _name, InputType);
        }

        internal IStatusView ParentDelegate;

        public void OnDestroyView()
        {
            // The adapter is null until SetParams has run, so this does nothing before that.
            _statusesAdapter?.OnDestroyView();
        }
    }
}
