/*
 * Single parameterless void method, OnDestroyView, that implementing types must provide.
 */
namespace EvneRex
{
    public interface IDestroyable
    {
        void OnDestroyView();
    }
}
