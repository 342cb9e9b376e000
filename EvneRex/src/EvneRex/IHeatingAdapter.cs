/*
 * One callback that passes the implementer a string title.
 */
namespace EvneRex
{
    public interface IHeatingAdapter
    {
        void OnHeatingClick(string title);
    }
}
