/*
 * Drives a RecyclerView menu over a pre-flattened, depth-first list of zone entries, showing only
 * the branch around the selected entry and styling each row by its depth. A click reads the row
 * index from the container tag and moves the selection, or steps up to the parent when the
 * selected row is tapped again. SetSelectedValues then recomputes the cached parent, last-sibling
 * and last-child indices and rebinds every row. During binding, IsItCurrentBranchZone decides per
 * row whether it is laid out or collapsed, and the selected index is the shared state that every
 * visibility and colour decision reads.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content.Resources;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Load;
using Bumptech.Glide.Load.Engine;
using Bumptech.Glide.Request;
using Bumptech.Glide.Request.Target;
using Veltelio;
using System.Collections.Generic;
using System.Linq;
using static AndroidX.RecyclerView.Widget.RecyclerView;

namespace EvneRex
{
    public class ZoneNavigationAdapter: RecyclerView.Adapter
    {
        /// <summary>
        /// Optional; when set, it can block clicks while a modal is open and is told about each
        /// selection made by a click.
        /// </summary>
        public IZoneNavigationAdapter parentDelegate;

        private Context _context;
        private ZoneImageManager _zoneImageManager;
        private List<ZoneNavigation> _zones;

        private ThemeHelper themeHelper;
        private Android.Graphics.Color textColor;
        private Android.Graphics.Color defaultImageFilterColor;
        private Android.Graphics.Color backgroundColor;
        private Android.Graphics.Color themeColor;
        private Android.Graphics.Color selectedThemeColor;

        private ScreenSizingConfig screenSizingConfig;

        /// <summary>
        /// Index into _zones of the selected row; it starts at 0, so the first entry counts as
        /// selected until SetSelectedValues runs.
        /// </summary>
        private int _selectedPosition;
        /// <summary>
        /// Index of the selected zone's last child in _zones, or -1 when it has none or that child
        /// is not in the list (FindIndex returns -1).
        /// </summary>
        private int _selectedLastChildPosition;
        private int _selectedParentPosition;
        private int _selectedLastBrotherPosition;

        private class ZoneHolder : RecyclerView.ViewHolder
        {
            public ImageView ButtonImage { get; private set; }
            public TextView ButtonTitle { get; private set; }
            public View Container { get; private set; }
            public ImageView TriangleView { get; private set; }
            public View TopBorder { get; private set; }
            public View BottomBorder { get; private set; }
            public View LeftBorder { get; private set; }
            public View RightBorder { get; private set; }

            Context context;
            public ZoneHolder(View view, Context context) : base(view)
            {
                ButtonImage = view.FindViewById<ImageView>(Resource.Id.ImageView);
                ButtonTitle = view.FindViewById<TextView>(Resource.Id.TextView);
                Container = view.FindViewById(Resource.Id.Container);
                TriangleView = view.FindViewById<ImageView>(Resource.Id.TriangleView);
                TopBorder = view.FindViewById(Resource.Id.TopBorder);
                BottomBorder = view.FindViewById(Resource.Id.BottomBorder);
                LeftBorder = view.FindViewById(Resource.Id.LeftBorder);
                RightBorder = view.FindViewById(Resource.Id.RightBorder);
                this.context = context;
            }

            /// <summary>
            /// Collapses the row to zero size as well as Gone, so a hidden row takes no space
            /// between the visible ones.
            /// </summary>
            public void HideView()
            {
                Container.Visibility = Android.Views.ViewStates.Gone;
                Container.LayoutParameters = new LayoutParams(0, 0);
            }

            /// <summary>
            /// Restores the row with the fixed navigation size from the screen sizing config,
            /// undoing HideView on a recycled holder.
            /// </summary>
            public void ShowView(ScreenSizingConfig screenSizingConfig)
            {
                Container.Visibility = Android.Views.ViewStates.Visible;
                var height = screenSizingConfig.NavigationHeight;
                var width = screenSizingConfig.NavigationWidth;
                Container.LayoutParameters = new LayoutParams(width, height);
            }

            public bool IsVisible()
            {
                return Container.Visibility == Android.Views.ViewStates.Visible;
            }
        }

        public ZoneNavigationAdapter(Context context, List<ZoneNavigation> zones, ThemeHelper themeHelper)
        {
            this.themeHelper = themeHelper;

            _zones = zones;
            _context = context;
            _zoneImageManager = new ZoneImageManager();

            textColor = new Android.Graphics.Color(themeHelper.GetTextColor());
            defaultImageFilterColor = new Android.Graphics.Color(themeHelper.GetDefaultImageFilterColor());
            backgroundColor = new Android.Graphics.Color(themeHelper.GetZoneNavigationBackgroundColor());
            themeColor = new Android.Graphics.Color(themeHelper.GetThemeColor());
            this.selectedThemeColor = Android.Graphics.Color.White;

            screenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(context);
        }

        /// <summary>
        /// Moves the selection, refreshes the cached neighbour indices and rebinds the whole list,
        /// because any row's visibility can change with the selection. Position 0 is treated as the
        /// top of the tree: its parent index is 0 and its "brothers" are its own children. For any
        /// other position the zone's Parent must be non-null; if it is not in the list, the parent
        /// index becomes -1.
        /// </summary>
        public void SetSelectedValues(int position)
        {
            _selectedPosition = position;

            if (position == 0)
            {
                _selectedParentPosition = 0;

                var zone = _zones[_selectedPosition].zone;

                // Example: if the first entry's children sit at indices 1, 4 and 7, the
                // last-brother index becomes 7.
                if (zone.Children.Any())
                {
                    var lastBrotherZone = zone.Children.Last();
                    _selectedLastBrotherPosition = _zones.FindIndex(arg => (arg.zone.Id == lastBrotherZone.Id));
                }
            }
            else
            {
                var parentZone = _zones[_selectedPosition].zone.Parent;
                _selectedParentPosition = _zones.FindIndex(arg => arg.zone.Id == parentZone.Id);

                if (parentZone.Children.Any())
                {
                    var lastBrotherZone = parentZone.Children.Last();
                    _selectedLastBrotherPosition = _zones.FindIndex(arg => (arg.zone.Id == lastBrotherZone.Id));
                }
            }

            CalculateLastSelectedChild();
            NotifyDataSetChanged();
        }

        public void ResetLastSelectedChild()
        {
            _selectedLastChildPosition = -1;
        }

        /// <summary>
        /// Finds the last child of the selected zone by Id; with no children the index falls back
        /// to -1.
        /// </summary>
        public void CalculateLastSelectedChild()
        {
            var zone = _zones[_selectedPosition].zone;
            if (zone.Children.Any())
            {
                var lastChildZone = zone.Children.Last();
                _selectedLastChildPosition = _zones.FindIndex(arg => arg.zone.Id == lastChildZone.Id);
            }
            else
            {
                ResetLastSelectedChild();
            }
        }

        public Zone GetItemByPosition(int position)
        {
            return _zones[position].zone;
        }

        public int GetSelectedPosition => _selectedPosition;

        public int GetSelectedItemLastChildPosition => _selectedLastChildPosition;

        public int GetSelectedParentPosition => _selectedParentPosition;

        public int GetSelectedBrotherPosition => _selectedLastBrotherPosition;

        public override int ItemCount => _zones.Count;

        /// <summary>
        /// Binds one row from its flattened entry: visibility from the current branch, then the
        /// title and optional image, depth colours, borders for depth 2 and deeper, the expansion
        /// triangle, and finally the selected-row override. The override must come last so that it
        /// wins over the depth colours.
        /// </summary>
        public override void OnBindViewHolder(ViewHolder holder, int position)
        {
            int depth = _zones[position].depth;
            Zone zone = _zones[position].zone;

            var zoneHolder = (ZoneHolder)holder;

            if (IsItCurrentBranchZone(position))
            {
                zoneHolder.ShowView(screenSizingConfig);
            }
            else
            {
                zoneHolder.HideView();
            }

            zoneHolder.ButtonTitle.Text = zone.Name;
            // OnClick resolves the row from this tag. It is rewritten on every bind because
            // holders are recycled across positions.
            zoneHolder.Container.Tag = position;

            // Images load through Glide without disk caching or animation, and the listener sets
            // the title's line count once the load succeeds or fails. Without an image the view is
            // Invisible rather than Gone, so the row layout keeps its space.
            var zoneImage = _zoneImageManager.GetById(zone.Id.ToString());
            if (zoneImage != null)
            {
                zoneHolder.ButtonImage.Visibility = Android.Views.ViewStates.Visible;
                var options = RequestOptions.NoAnimation();
                options = options.SetDiskCacheStrategy(DiskCacheStrategy.None);
                var listener = new RequestListener(zoneHolder);
                Glide.With(_context).Load(zoneImage.Image).Apply(options).Listener(listener).Into(zoneHolder.ButtonImage);
            }
            else
            {
                zoneHolder.ButtonImage.Visibility = Android.Views.ViewStates.Invisible;
            }

            // Every decoration is reset first because a recycled holder may still show borders or
            // a triangle from a previous position.
            zoneHolder.TopBorder.Visibility = Android.Views.ViewStates.Gone;
            zoneHolder.BottomBorder.Visibility = Android.Views.ViewStates.Gone;
            zoneHolder.LeftBorder.Visibility = Android.Views.ViewStates.Gone;
            zoneHolder.RightBorder.Visibility = Android.Views.ViewStates.Gone;
            zoneHolder.TriangleView.Visibility = Android.Views.ViewStates.Gone;

            // Depth 0 uses the plain background. Depth 1 and deeper invert it, drawing the row in
            // the text colour with background-coloured text and icon.
            if (depth == 0)
            {
                zoneHolder.Container.SetBackgroundColor(backgroundColor);

                zoneHolder.ButtonTitle.SetTextColor(textColor);
                zoneHolder.ButtonImage.SetColorFilter(defaultImageFilterColor);
                zoneHolder.TriangleView.SetColorFilter(textColor);
            }
            else if (depth == 1)
            {
                zoneHolder.Container.SetBackgroundColor(textColor);

                zoneHolder.ButtonTitle.SetTextColor(backgroundColor);
                zoneHolder.ButtonImage.SetColorFilter(backgroundColor);
                zoneHolder.TriangleView.SetColorFilter(themeColor);
            }
            else
            {
                zoneHolder.Container.SetBackgroundColor(textColor);

                zoneHolder.ButtonTitle.SetTextColor(backgroundColor);
                zoneHolder.ButtonImage.SetColorFilter(backgroundColor);

                // Rows at depth 2 or more get theme-coloured top and bottom borders, and the first
                // and last siblings add left and right edges, so a run of siblings reads as one
                // outlined group. Zone.Parent must be non-null here.
                zoneHolder.TopBorder.Visibility = Android.Views.ViewStates.Visible;
                zoneHolder.BottomBorder.Visibility = Android.Views.ViewStates.Visible;

                if (IsFirstChild(zone))
                {
                    zoneHolder.LeftBorder.Visibility = Android.Views.ViewStates.Visible;
                }

                if (IsLastChild(zone))
                {
                    zoneHolder.RightBorder.Visibility = Android.Views.ViewStates.Visible;
                }
            }

            if (zoneHolder.IsVisible() && IsChildVisible(position))
            {
                zoneHolder.TriangleView.Visibility = Android.Views.ViewStates.Visible;
            }

            // Example: with _selectedPosition 3, only row 3 gets the theme background with a white
            // title and icon, replacing whatever its depth chose.
            if (_selectedPosition == position)
            {
                zoneHolder.ButtonImage.SetColorFilter(selectedThemeColor);
                zoneHolder.ButtonTitle.SetTextColor(selectedThemeColor);
                zoneHolder.Container.SetBackgroundColor(themeColor);
            }
        }

        /// <summary>
        /// Attached to every row container in OnCreateViewHolder. Clicks are ignored while the
        /// delegate reports an open modal.
        /// </summary>
        public void OnClick(object sender, System.EventArgs e)
        {
            if (parentDelegate != null && parentDelegate.IsModalViewOpened())
                return;

            int position = (int)((View)sender).Tag;
            ZoneNavigation element = _zones[position];
            Zone zone = element.zone;

            // Tapping the already selected row that has children steps back to its parent.
            // Example: selected row 3 whose parent sits at index 1 becomes row 1. Parents are
            // matched by reference, not by Id.
            if (position == _selectedPosition && zone.Children.Any())
            {
                //Its same and has children so they want to see the parent
                position = _zones.FindIndex(arg => arg.zone == element.parent);
                zone = element.parent;

                // The root entry has a null parent, so FindIndex finds nothing (-1) and the
                // selection falls back to index 0.
                if (position < 0)
                {
                    //Parent Zone is the root node
                    position = 0;
                }

                if (zone == null)
                {
                    zone = element.zone;
                }
            }

            SetSelectedValues(position);
            // The depth passed is the clicked entry's depth, even when the selection moved to its
            // parent.
            parentDelegate?.OnZoneSelected(zone, element.depth, true);
        }

        private bool IsFirstChild(Zone zone)
        {
            return zone.Parent.Children.Any() && zone.Parent.Children.First().Id == zone.Id;
        }

        private bool IsLastChild(Zone zone)
        {
            return zone.Parent.Children.Any() && zone.Parent.Children.Last().Id == zone.Id;
        }

        /// <summary>
        /// In depth-first order a row with children is directly followed by its first child, so
        /// checking position + 1 tells whether the children are currently shown.
        /// </summary>
        private bool IsChildVisible(int position)
        {
            return _zones[position].hasChildrens && IsItCurrentBranchZone(position + 1);
        }

        private bool IsItCurrentBranchZone(int position)
        {
            if (_selectedPosition == position || IsMyOrBrothersChild(position))
                return true;

            return false;
        }

        /// <summary>
        /// Depth-0 rows are always shown. For any other row, the row and its siblings (its parent's
        /// children) and all their descendants are searched; the row is shown when any of them is
        /// the selected zone or a direct child of it. Example: selecting a depth-1 zone A shows A's
        /// siblings (A is among them) and A's children (their Parent is A), while the children of
        /// A's siblings stay hidden.
        /// </summary>
        private bool IsMyOrBrothersChild(int position)
        {
            // Out-of-range indices, such as position + 1 past the last row, are never part of the
            // branch.
            if (position <= -1 || position >= _zones.Count)
                return false;

            ZoneNavigation selectedElement = _zones[_selectedPosition];

            Func<List<Zone>, bool> recursiveCombination = null;
            recursiveCombination = (zones) =>
            {
                bool brotherOrChild = false;
                foreach (var child in zones)
                {
                    if (child.Id == selectedElement.zone.Id || child.Parent.Id == selectedElement.zone.Id)
                        return true;

                    brotherOrChild = brotherOrChild || recursiveCombination(child.Children.ToList());

                    if (brotherOrChild)
                        break;
                }

                return brotherOrChild;
            };

            var element = _zones[position];

            if (element.depth == 0)
                return true;

            // An entry without a parent is shown only if the selected entry also has none.
            if (element.parent == null)
                return (selectedElement.parent == null);
            else
                return recursiveCombination(element.parent.Children.ToList());
        }

        public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(_context).Inflate(Resource.Layout.zone_navigation_item, parent, false);

            ZoneHolder holder = new ZoneHolder(itemView, _context);

            // Settings that do not depend on the position are applied once here; per-position
            // state comes from OnBindViewHolder.
            holder.Container.Click += OnClick;
            holder.TopBorder.SetBackgroundColor(themeColor);
            holder.BottomBorder.SetBackgroundColor(themeColor);
            holder.LeftBorder.SetBackgroundColor(themeColor);
            holder.RightBorder.SetBackgroundColor(themeColor);

            Typeface typeface = ResourcesCompat.GetFont(_context, Resource.Font.open_sans_regular);
            holder.ButtonTitle.SetTypeface(typeface, TypefaceStyle.Normal);
            holder.ButtonTitle.SetTextSize(Android.Util.ComplexUnitType.Sp, screenSizingConfig.MenuText);

            return holder;
        }

        /// <summary>
        /// Sets the title to two lines when the image fails and to one line when it loads.
        /// Returning false leaves Glide's normal handling of the target in place.
        /// </summary>
        private class RequestListener : Java.Lang.Object, IRequestListener
        {
            ZoneHolder holder;

            public RequestListener(ZoneHolder holder)
            {
                this.holder = holder;
            }

            public bool OnLoadFailed(GlideException p0, Java.Lang.Object p1, ITarget p2, bool p3)
            {
                holder.ButtonTitle.SetLines(2);
                return false;
            }

            public bool OnResourceReady(Java.Lang.Object p0, Java.Lang.Object p1, ITarget p2, DataSource p3, bool p4)
            {
                holder.ButtonTitle.SetLines(1);
                return false;
            }
        }
    }
}
