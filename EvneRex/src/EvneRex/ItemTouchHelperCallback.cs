/*
 * Connects a RecyclerView ItemTouchHelper to an adapter interface. The constructor flags decide
 * which gestures GetMovementFlags allows, and finished drags and swipes are passed to the adapter
 * by position.
 */
using AndroidX.RecyclerView.Widget;

namespace EvneRex
{
    public class ItemTouchHelperCallback : ItemTouchHelper.Callback
    {
        private IItemTouchHelperAdapter _adapter;
        private bool _isLongPressDragEnabled;
        private bool _isItemViewSwipeEnabled;

        public override bool IsItemViewSwipeEnabled => _isItemViewSwipeEnabled;
        public override bool IsLongPressDragEnabled => _isLongPressDragEnabled;

        public ItemTouchHelperCallback(IItemTouchHelperAdapter adapter, bool isLongPressDragEnabled, bool isItemViewSwipeEnabled)
        {
            _adapter = adapter;
            _isLongPressDragEnabled = isLongPressDragEnabled;
            _isItemViewSwipeEnabled = isItemViewSwipeEnabled;
        }

        public override int GetMovementFlags(RecyclerView p0, RecyclerView.ViewHolder p1)
        {
            // Dragging is limited to vertical moves, and swiping works only toward the start edge.
            // A disabled gesture gets the flag value 0.
            int dragFlags = _isLongPressDragEnabled ? 
                (ItemTouchHelper.Up | ItemTouchHelper.Down) : 0;

            int swipeFlags = _isItemViewSwipeEnabled ? 
                ItemTouchHelper.Start : 0;

            return ItemTouchHelper.Callback.MakeMovementFlags(dragFlags, swipeFlags);
        }

        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
        {
            var sourcePosition = viewHolder.AdapterPosition;
            var targetPosition = target.AdapterPosition;

            // Returning true reports every move as done, so OnItemMoved in the adapter must carry
            // out the reorder itself.
            _adapter.OnItemMoved(sourcePosition, targetPosition);

            return true;
        }

        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
        {
            var position = viewHolder.AdapterPosition;
            // The swipe direction is ignored because Start is the only swipe direction enabled.
            _adapter.OnItemRemoved(position);
        }
    }
}
