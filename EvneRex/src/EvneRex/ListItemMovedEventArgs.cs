/*
 * ListItem-typed form of the base move event arguments, adding no members.
 */
namespace EvneRex
{
    public class ListItemMovedEventArgs : BaseListItemMovedEventArgs<ListItem>
    {
    }
}
