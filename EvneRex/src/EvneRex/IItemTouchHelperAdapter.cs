/*
 * Two list callbacks: a move reports source and target positions, and a removal reports a single
 * position.
 */
namespace EvneRex
{
    public interface IItemTouchHelperAdapter
    {
        void OnItemMoved(int fromPosition, int toPosition);

        void OnItemRemoved(int position);
    }
}
