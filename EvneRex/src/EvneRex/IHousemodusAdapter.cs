/*
 * One callback that passes a string title to the implementer.
 */
namespace EvneRex
{
    public interface IHousemodusAdapter
    {
        void OnHousemodusClick(string title);
    }
}
