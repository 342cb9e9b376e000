/*
 * Two callbacks that each hand the implementer an integer list position.
 */
namespace EvneRex
{
    public interface IAccessUsersAdapter
    {
        void OnUserSelected(int position);

        void OnUserLongClick(int position);
    }
}
