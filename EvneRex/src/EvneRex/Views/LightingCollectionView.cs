/*
 * Shows a room's lights as horizontally paged groups in a RecyclerView, with a card header and a
 * dots indicator for the current page. SetParams groups the lights with DotsViewHelper and hands
 * the groups to a DotsOuterAdapter. Light i is refreshed as adapter item i / count, so each page
 * holds count lights. It also sizes the list and subscribes to every switch and dimmer, so their
 * updates redraw the page holding them. The adapter reports slider drags through
 * StartTrackingTouch and StopTrackingTouch, and dimmer refreshes are held back while that light is
 * being dragged. Scroll callbacks move the dot selection once a single page is fully in view.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Android.App;
using Activity = Android.App.Activity;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Veltelio;
using EvneRex;
using EvneRex.Interfaces;
using static Android.Views.View;

namespace EvneRex.Views
{
    public class LightingCollectionView : RelativeLayout, ILightsModalAdapter, ViewTreeObserver.IOnScrollChangedListener, IDestroyable
    {
        /// <summary>
        /// This is the height in dp of one light row. It is used to give every page the same fixed
        /// height when there is more than one page.
        /// </summary>
        internal static float ItemHeight = 65;

        Activity _context;
        DotsOuterAdapter<ControllerObject> _lightsAdapter;
        LinearLayoutManager _layoutManager;
        RoomLightModus _roomLightModus;
        Zone _zone;
        /// <summary>
        /// This is the number of lights per page. It is the divisor that turns a light's index into
        /// its page.
        /// </summary>
        int lightsCount;
        /// <summary>
        /// This is the page the dots currently mark. It is reset to 0 on each SetParams.
        /// </summary>
        int lastVisibleItem;
        /// <summary>
        /// There is one entry per light, in _allLights order. An entry is false while that light's
        /// slider is being dragged.
        /// </summary>
        List<bool> _lightTouchAllowance = new List<bool>();
        List<ControllerObject> _allLights = new List<ControllerObject>();

        internal ILightingView ParentDelegate;

        [Bind(Resource.Id.ListsContainer)]
        public LinearLayout ListsContainer { get; private set; }

        [Bind(Resource.Id.Card)]
        public CardView Card { get; private set; }

        [Bind(Resource.Id.LightsList)]
        public RecyclerView LightsList { get; private set; }

        [Bind(Resource.Id.HueScenesList)]
        public RecyclerView HueScenesList { get; private set; }

        [Bind(Resource.Id.DotsLayout)]
        public DotsView DotsLayout { get; private set; }

        public LightingCollectionView(Context context) : base(context)
        {
            Initialize(context);
        }

        public LightingCollectionView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public LightingCollectionView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        void Initialize(Context context)
        {
            Inflate(context, Resource.Layout.LightingCollectionView, this);

            Utils.InitializeBindings(this);

            _context = context as Activity;

            Clickable = true;

            // A horizontal layout manager combined with the PagerSnapHelper below makes the list
            // settle on one page at a time.
            _layoutManager = new LinearLayoutManagerWithSmoothScroller(context, LinearLayoutManager.Horizontal, false);
            LightsList.SetLayoutManager(_layoutManager);
            // Without an item animator, NotifyItemChanged redraws a page in place instead of
            // playing a change animation.
            LightsList.SetItemAnimator(null);

            new PagerSnapHelper().AttachToRecyclerView(LightsList);

            // The ScrollChange event relies on the View scroll-change listener added in API 23
            // (M). Older versions are notified through the ViewTreeObserver and this class's
            // OnScrollChanged.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                LightsList.ScrollChange += OnScrolled;
            }
            else
            {
                LightsList.ViewTreeObserver.AddOnScrollChangedListener(this);
            }

            HueScenesList.Visibility = ViewStates.Gone;
        }        

        public void SetParams(List<ControllerObject> lights, RoomLightModus roomLightModus, MultiplexingControllerClientManager client, ThemeHelper ThemeHelper, int count, Zone zone)
        {
            _roomLightModus = roomLightModus;
            _zone = zone;

            SetBackgroundColor(new Color(ThemeHelper.GetTileBackgroundColor()));

            lightsCount = count;
            _allLights = lights;

            // The expand action is offered only when the lights do not fit on one page. For
            // example, 6 lights with count 4 show it.
            if (_allLights.Count > count)
            {
                Card.SetSettings(OnExpandClick);
            }
            else
            {
                Card.RemoveSettings();
            }

            Card.SetParams(_context.GetString(Resource.String.lights), ThemeHelper, Resource.Drawable.Light_White);

            var groups = DotsViewHelper.ConvertToGroups(count, _allLights).ToList();

            _lightsAdapter = new DotsOuterAdapter<ControllerObject>(_context, ThemeHelper, groups);
            _lightsAdapter.SetLightModalAdapterAdditionalParams((int)roomLightModus.ImmediateStatusValue - 1, this);
            LightsList.SetAdapter(_lightsAdapter);

            var pagesCount = groups.Count;

            SetListsContainerMargin(pagesCount);

            lastVisibleItem = 0;
            DotsLayout.SetParams(pagesCount, lastVisibleItem, ThemeHelper);

            // With several pages the height is fixed at count rows, for example 4 × 65 dp = 260
            // dp, so a shorter last page keeps the same height. A single page wraps its content.
            if (pagesCount > 1)
            {
                LightsList.LayoutParameters.Height = count * (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, ItemHeight, Resources.DisplayMetrics);
                LightsList.RequestLayout();
            }
            else
            {
                LightsList.LayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;
                LightsList.RequestLayout();
            }

            // Every light gets an allowance entry so indices match _allLights. Only switches and
            // dimmers get the initial refresh, the Update subscription and the client
            // registration.
            foreach (var obj in _allLights)
            {
                _lightTouchAllowance.Add(true);

                if (obj is OnOffSwitch || obj is Dimmer)
                {
                    OnUpdateControllerObjects(obj, new UpdateEventArgs());
                    obj.Update += OnUpdateControllerObjects;

                    client?.RegisterAndSubscribeToObjectAsync(obj, false).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// The dots change only when the first and last completely visible items are the same page,
        /// meaning the list has settled on it, and that page differs from the one already marked.
        /// </summary>
        public void OnScrollChanged()
        {
            var firstVisibleItem = _layoutManager.FindFirstCompletelyVisibleItemPosition();
            var lastVisibleItem = _layoutManager.FindLastCompletelyVisibleItemPosition();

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
            // The expand request passes the full light list, not just the visible page.
            ParentDelegate?.OnLightsExpandClick(_allLights, _roomLightModus, null, (Java.Lang.Boolean)true);
        }

        /// <summary>
        /// This removes the Update handler from every light and lets the adapter clean up. It
        /// should be called before the view is discarded so the lights stop calling back into it.
        /// </summary>
        public void OnDestroyView()
        {
            foreach(var obj in _allLights)
            {
                obj.Update -= OnUpdateControllerObjects;
            }

            _lightsAdapter?.OnDestroyView();
        }

        void OnUpdateControllerObjects(object sender, UpdateEventArgs e)
        {
            if (sender is Dimmer dimmer)
            {
                // An index of -1 (not in the list) skips the touch check and falls through to
                // NotifyItemChanged(0) after integer division.
                var index = _allLights.FindIndex(obj => obj == dimmer);

                if (index >= 0 && _lightTouchAllowance.Count > index && !_lightTouchAllowance[index])
                {
                    return;
                }

                _context.RunOnUiThread(() =>
                {
                    // The light's index is turned into its page. For example, with lightsCount 4,
                    // index 5 refreshes adapter item 1.
                    _lightsAdapter.NotifyItemChanged(index / lightsCount);
                });
                
            }
            else if (sender is OnOffSwitch lightSwitch)
            {
                // Switches are refreshed without the touch check, since only dimmers are held back
                // during a drag.
                var index = _allLights.FindIndex(obj => obj == lightSwitch);

                _context.RunOnUiThread(() => 
                {
                    _lightsAdapter.NotifyItemChanged(index / lightsCount);
                });
            }
        }

        /// <summary>
        /// The light must be in _allLights; otherwise FindIndex returns -1 and the indexer throws.
        /// </summary>
        public void StartTrackingTouch(ControllerObject light)
        {
            var index = _allLights.FindIndex(obj => obj == light);
            _lightTouchAllowance[index] = false;
        }

        public void StopTrackingTouch(ControllerObject light)
        {
            var index = _allLights.FindIndex(obj => obj == light);
            _lightTouchAllowance[index] = true;
        }

        void SetListsContainerMargin(int pagesCount)
        {
            // The margin is 20 dp when there is more than one page and 0 for a single page,
            // converted to pixels for the current display.
            var bottomMarginDp = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, pagesCount > 1 ? 20 : 0, base.Context.Resources.DisplayMetrics);
            var layoutParams = (RelativeLayout.LayoutParams)ListsContainer.LayoutParameters;
            layoutParams.BottomMargin = bottomMarginDp;
            ListsContainer.LayoutParameters = layoutParams;
        }
    }
}
