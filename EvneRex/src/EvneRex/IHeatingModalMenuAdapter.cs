/*
 * One callback that reports an integer position to the implementer.
 */
namespace EvneRex
{
    public interface IHeatingModalMenuAdapter
    {
        void OnMenuItemClicked(int position);
    }
}
