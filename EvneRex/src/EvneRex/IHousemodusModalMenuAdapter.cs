/*
 * One callback that reports an integer menu position to the implementer.
 */
namespace EvneRex
{
    public interface IHousemodusModalMenuAdapter
    {
        void OnMenuItemClicked(int position);
    }
}
