/*
 * ListItem-typed form of the base item event arguments, adding no members.
 */
namespace EvneRex
{
    public class ListItemEventArgs : BaseListItemEventArgs<ListItem>
    {
    }
}
