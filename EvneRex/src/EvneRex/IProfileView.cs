/*
 * Single parameterless callback that implementing views must supply.
 */
namespace EvneRex
{
    public interface IProfileView
    {
        void OnChangePasswordClicked();

    }
}
