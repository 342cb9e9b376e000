/*
 * Declares an interface with no members, so implementing it requires nothing.
 */
namespace EvneRex
{
    public interface IUpdatesAdapter
    {
    }
}
