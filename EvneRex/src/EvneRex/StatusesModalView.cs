/*
 * Shows a list of binary inputs in a modal, using one column for most input types and two columns
 * for controls. Initialize inflates a wide or narrow layout and requires the context to be an
 * Activity. SetParams builds a new grid manager and StatusesAdapter, configures the modal header
 * and passes the list to the adapter on the UI thread. OnDestroyView forwards to the adapter so
 * its update subscriptions are removed.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace EvneRex
{
    [Register("com.veltelio.StatusesModalView")]
    public class StatusesModalView : RelativeLayout
    {
        Activity _context;
        List<Veltelio.BinaryInput> _statuses = new List<Veltelio.BinaryInput>();
        StatusesAdapter _statusesAdapter;
        GridLayoutManager _gridManager;

        [Bind(Resource.Id.modal)]
        public ModalView Modal { get; private set; }

        [Bind(Resource.Id.eventsList)]
        public RecyclerView StatusesList { get; private set; }

        [Bind(Resource.Id.container)]
        public View Container { get; private set; }

        public StatusesModalView(Context context) : base(context)
        {
            Initialize(context);
        }

        public StatusesModalView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public StatusesModalView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        void Initialize(Context context)
        {
            int layoutId = ScreenHelper.IsTablet ? Resource.Layout.statuses_modal_view_wide : Resource.Layout.statuses_modal_view;
            Inflate(context, layoutId, this);
            // The cast gives null for a context that is not an Activity, and SetParams then fails
            // when it calls RunOnUiThread.
            _context = context as Activity;
            Utils.InitializeBindings(this);
        }

        /// <summary>
        /// Each call creates a new layout manager and adapter, so the view can be reconfigured for
        /// a different input type.
        /// </summary>
        public void SetParams(List<Veltelio.BinaryInput> statuses, EventHandler onExitClick, MultiplexingControllerClientManager client, string title, BinaryType inputType, ThemeHelper ThemeHelper)
        {
            int numberOfColumns = 1;
            int drawableId = Resource.Drawable.dots;

            // Controls get two columns and a power icon. Every other type keeps one column and the
            // dots drawable.
            if (inputType == BinaryType.Control)
            {
                numberOfColumns = 2;
                drawableId = Resource.Drawable.ic_power;
            }

            _gridManager = new Helpers.GridLayoutManagerWithSmoothScroller(this._context, numberOfColumns, GridLayoutManager.Vertical, false);
            StatusesList.SetLayoutManager(_gridManager);

            Modal.SetParams(ThemeHelper, title, drawableId, onExitClick, null);
            Container.SetBackgroundColor(new Color(ThemeHelper.GetModalBackgroundColor()));
            // Passing false for isWidget makes the adapter use the wide row layout without fixed
            // row heights.
            _statusesAdapter = new StatusesAdapter(_context, false, inputType, ThemeHelper);
            // The client is set before SetStatuses runs, so the adapter can register each item as
            // it subscribes.
            _statusesAdapter.client = client;
            StatusesList.SetAdapter(_statusesAdapter);
            _statuses = statuses;

            // SetStatuses ends with NotifyDataSetChanged, so it is posted to the UI thread.
            _context.RunOnUiThread(() =>
            {
                _statusesAdapter.SetStatuses(statuses);
            });
        }

        /// <summary>
        /// Null-safe. Before SetParams there is no adapter and nothing to detach.
        /// </summary>
        public void OnDestroyView()
        {
            _statusesAdapter?.OnDestroyView();
        }

    }
}
