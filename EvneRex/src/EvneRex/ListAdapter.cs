/*
 * Binds ListItem rows into a RecyclerView and turns taps on each row's container into selection
 * changes and item events. Selection lives on each item's IsSelected flag and is shown by
 * switching the container background between two colors. Every handler finds its row through the
 * position that OnBindViewHolder stores in the container's Tag, so moves swap those tags to keep
 * them aligned. In single-select mode the tracked last selected position and container are used to
 * clear the previous selection.
 */
using System;
using System.Linq;

using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AColor = Android.Graphics.Color;
using AndroidX.RecyclerView.Widget;

namespace EvneRex
{
    public class ListAdapter : BaseListAdapter<ListItem>, View.IOnTouchListener
    {
        /// <summary>
        /// Layout inflated for every row; it must contain a title view, since Title is used without
        /// a null check.
        /// </summary>
        private int _layoutResourceId = 0;

        /// <summary>
        /// Indexes of selected items in list order, or null when Items is null; for four items with
        /// 0 and 2 selected it returns [0, 2].
        /// </summary>
        public int[] SelectedItemPositions
        {
            get
            {
                int[] result = null;
                if (Items != null)
                {
                    result = Items.Select((value, index) => new { value, index }).Where(x => x.value.IsSelected).Select(x => x.index).ToArray();
                }

                return result;
            }
        }

        public AColor SelectedItemBackgroundColor { get; set; }

        public bool EnableMultipleSelect { get; set; }

        public event EventHandler<ListItemMovedEventArgs> ItemMoved;
        public event EventHandler<ListItemEventArgs> ItemRemoved;

        public event EventHandler<ListItemEventArgs> ItemClick;
        public event EventHandler<ListItemEventArgs> ItemLongClick;

        /// <summary>
        /// Both colors start as the theme's secondary modal background, so selected rows look the
        /// same until a caller sets SelectedItemBackgroundColor.
        /// </summary>
        public ListAdapter(Context context, ThemeHelper theme, int layoutResourceId) : base(context, theme)
        {
            _layoutResourceId = layoutResourceId;
            AColor color = new AColor((int)Theme.ModalBackgroundSecondaryColor);
            ItemBackgroundColor = color;
            SelectedItemBackgroundColor = color;
        }

        /// <summary>
        /// Position and Item are filled only when position is below Items.Count.
        /// </summary>
        ListItemEventArgs CreateListItemEventArgs(int position)
        {
            ListItemEventArgs args = new ListItemEventArgs();
            if (position < Items.Count)
            {
                args.Position = position;
                args.Item = Items[position];
            }

            return args;
        }

        void OnItemHolderContainerClick(object sender, EventArgs e)
        {
            View container = (View)sender;
            int position = (int)container.Tag;
            ListItem item = Items[position];
            item.IsSelected = !item.IsSelected;
            container.SetBackgroundColor(item.IsSelected ? SelectedItemBackgroundColor : ItemBackgroundColor);

            if (item.IsSelected)
            {
                // Single-select: the previously tracked item is unflagged and its container
                // repainted, unless that container is the one just tapped.
                if (!EnableMultipleSelect)
                {
                    if (LastSelectedItemPosition > -1 && LastSelectedItemPosition < Items.Count)
                    {
                        Items[LastSelectedItemPosition].IsSelected = false;
                    }

                    if (LastSelectedItemHolderContainer != container)
                    {
                        LastSelectedItemHolderContainer?.SetBackgroundColor(ItemBackgroundColor);
                    }
                }
                LastSelectedItemPosition = position;
                LastSelectedItemHolderContainer = container;
            }
            else
            {
                // In multi-select, deselecting a row other than the last selected one keeps the
                // tracked last selection.
                if (!EnableMultipleSelect || position == LastSelectedItemPosition)
                {
                    ResetLastSelectedItem();
                }
            }

            ItemClick?.Invoke(sender, CreateListItemEventArgs(position));
        }

        protected override void InvokeItemMoved(BaseListItemMovedEventArgs<ListItem> e)
        {
            // FindViewHolderForAdapterPosition yields null for rows not currently laid out; then
            // the tags stay as they are until those rows are bound again.
            ListItemHolder from = List.FindViewHolderForAdapterPosition(e.FromPosition) as ListItemHolder;
            ListItemHolder to = List.FindViewHolderForAdapterPosition(e.ToPosition) as ListItemHolder;
            if (from != null && to != null)
            {
                Java.Lang.Object tag = from.Container.Tag;
                from.Container.Tag = to.Container.Tag;
                to.Container.Tag = tag;
            }

            ItemMoved?.Invoke(this, new ListItemMovedEventArgs()
            {
                FromItem = e.FromItem,
                FromPosition = e.FromPosition,
                ToItem = e.ToItem,
                ToPosition = e.ToPosition,
            });
        }

        protected override void InvokeItemRemoved(BaseListItemEventArgs<ListItem> e)
        {
            ItemRemoved?.Invoke(this, new ListItemEventArgs() { Item = e.Item, Position = e.Position });
        }

        /// <summary>
        /// Tag is rewritten on every bind because recycled holders move between positions; in
        /// single-select the tracked selection is rebuilt from the item flags.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ListItemHolder itemHolder = holder as ListItemHolder;

            ListItem item = Items[position];

            itemHolder.Container.Tag = position;
            itemHolder.Container.SetBackgroundColor(item.IsSelected ? SelectedItemBackgroundColor : ItemBackgroundColor);
            if (!EnableMultipleSelect && item.IsSelected)
            {
                LastSelectedItemPosition = position;
                LastSelectedItemHolderContainer = itemHolder.Container;
            }

            itemHolder.Title.Text = item.Title;
            if (itemHolder.Subtitle != null)
            {
                itemHolder.Subtitle.Text = item.Subtitle;
            }
            if (itemHolder.Arrow != null)
            {
                itemHolder.Arrow.Visibility = item.IsArrowVisible ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View view = LayoutInflater.From(Context).Inflate(_layoutResourceId, parent, false);
            ListItemHolder itemHolder = new ListItemHolder(view);
            // Handlers are attached once per holder, not per bind, which is why they read the
            // position from Tag.
            itemHolder.Container.Click += OnItemHolderContainerClick;
            itemHolder.Container.SetOnTouchListener(this);

            ScreenSizingConfig sizing = ScreenHelper.PopulateScreenSizingConfig(Context);
            itemHolder.Subtitle?.SetTextSize(Android.Util.ComplexUnitType.Sp, (float)sizing.Footnote);

            itemHolder.Title.SetTextColor(Theme.TextColor);
            itemHolder.Arrow?.SetColorFilter(Theme.TextColor);
            itemHolder.Subtitle?.SetTextColor(Theme.FootnoteColor);

            return itemHolder;
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            // Releasing a pressed view more than 500 ms after touch-down counts as a long click,
            // e.g. down at 1000 ms and up at 1600 ms; returning true consumes the Up event so the
            // view's own click handling skips it, while false lets normal touch handling run.
            if (v.Pressed && e.Action == MotionEventActions.Up && e.EventTime - e.DownTime > 500)
            {
                int position = (int)v.Tag;
                ItemLongClick?.Invoke(v, CreateListItemEventArgs(position));
                return true;
            }
            return false;
        }
    }
}
