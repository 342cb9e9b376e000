/*
 * Generic RecyclerView adapter base that holds a list of items, the index of one selected item and
 * the RecyclerView it is attached to, while subclasses supply the row views. Replacing or
 * refreshing the items clears the selection and redraws every row. The drag and swipe handlers
 * edit the list in place, keep the selected index on the same item, notify the RecyclerView and
 * then raise ItemMoved or ItemRemoved with the affected items and positions.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace EvneRex
{
    public abstract class BaseListAdapter<T> : RecyclerView.Adapter, IItemTouchHelperAdapter
    {
        #region Properties

        protected View LastSelectedItemHolderContainer { get; set; }
        /// <summary>
        /// Null while the adapter is detached, and also when the row at the selected position has
        /// no bound holder, for example because it is scrolled off screen.
        /// </summary>
        protected RecyclerView.ViewHolder LastSelectedItemHolder
        {
            get
            {
                return List?.FindViewHolderForAdapterPosition(LastSelectedItemPosition);
            }
        }

        protected RecyclerView List { get; private set; }

        public override int ItemCount
        {
            get
            {
                // A null list counts as empty, so the RecyclerView shows no rows before
                // UpdateItems(List) is first called.
                return Items != null ? Items.Count : 0;
            }
        }

        public List<T> Items { get; private set; }

        public int LastSelectedItemPosition { get; protected set; }

        /// <summary>
        /// Yields default(T) when nothing is selected (-1) or when the stored index no longer fits
        /// the list.
        /// </summary>
        public T LastSelectedItem
        {
            get
            {
                if (LastSelectedItemPosition > -1 && LastSelectedItemPosition < ItemCount)
                {
                    return Items[LastSelectedItemPosition];
                }

                return default(T);
            }
        }

        public Context Context { get; private set; }

        public ThemeHelper Theme { get; private set; }

        public Color ItemBackgroundColor { get; set; }

        #endregion

        #region Events

        public event EventHandler<BaseListItemMovedEventArgs<T>> ItemMoved;

        public event EventHandler<BaseListItemEventArgs<T>> ItemRemoved;

        #endregion

        public BaseListAdapter(Context context, ThemeHelper theme)
        {
            Context = context;

            Theme = theme;

            // -1 means no selection; the range checks in the adapters treat a negative position as
            // nothing selected.
            LastSelectedItemPosition = -1;
        }

        protected void ResetLastSelectedItem()
        {
            LastSelectedItemPosition = -1;
            LastSelectedItemHolderContainer = null;
        }

        protected virtual void InvokeItemMoved(BaseListItemMovedEventArgs<T> e)
        {
            ItemMoved?.Invoke(this, e);
        }

        protected virtual void InvokeItemRemoved(BaseListItemEventArgs<T> e)
        {
            ItemRemoved?.Invoke(this, e);
        }

        #region Overrides

        public override void OnAttachedToRecyclerView(RecyclerView recyclerView)
        {
            // Kept so LastSelectedItemHolder can look up bound holders; cleared on detach so a
            // detached adapter finds none.
            List = recyclerView;
            base.OnAttachedToRecyclerView(recyclerView);
        }

        public override void OnDetachedFromRecyclerView(RecyclerView recyclerView)
        {
            base.OnDetachedFromRecyclerView(recyclerView);
            List = null;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Clears the selection before redrawing because old positions may no longer refer to the
        /// same items.
        /// </summary>
        public void UpdateItems()
        {
            ResetLastSelectedItem();

            NotifyDataSetChanged();
        }

        public void UpdateItems(List<T> items)
        {
            Items = items;

            UpdateItems();
        }

        #endregion

        #region Drag and Drop and Swipe to Delete

        public void OnItemMoved(int fromPosition, int toPosition)
        {
            // If either position is out of range, nothing is changed, notified or raised.
            if (fromPosition > -1 && fromPosition < ItemCount && toPosition > -1 && toPosition < ItemCount)
            {
                var toItem = Items[toPosition];
                var fromItem = Items[fromPosition];

                // The two entries are swapped, not shifted: moving 1 to 2 in [A, B, C] gives [A,
                // C, B], and the event reports FromItem B and ToItem C.
                Items[toPosition] = fromItem;
                Items[fromPosition] = toItem;

                NotifyItemMoved(fromPosition, toPosition);

                InvokeItemMoved(new BaseListItemMovedEventArgs<T>
                {
                    FromItem = fromItem,
                    FromPosition = fromPosition,

                    ToItem = toItem,
                    ToPosition = toPosition
                });
            }
        }

        public void OnItemRemoved(int position)
        {
            if (position > -1 && position < ItemCount)
            {
                var item = Items[position];

                Items.Remove(item);

                // Keeps the selection on the same item: with item 3 selected, removing item 1
                // moves the selection to 2, removing item 3 clears it, and removing item 4 changes
                // nothing.
                if (position == LastSelectedItemPosition)
                {
                    ResetLastSelectedItem();
                }
                else if (position < LastSelectedItemPosition)
                {
                    LastSelectedItemPosition--;
                }

                // Redraws all rows rather than one, since every later position shifts down by one.
                NotifyDataSetChanged();

                InvokeItemRemoved(new BaseListItemEventArgs<T>
                {
                    Item = item,
                    Position = position
                });
            }
        }

        #endregion
    }
}
