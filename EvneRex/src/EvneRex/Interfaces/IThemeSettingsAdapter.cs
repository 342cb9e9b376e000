/*
 * One callback that reports the selected theme's integer position.
 */
using Android.Runtime;

namespace EvneRex.Interfaces
{
    public interface IThemeSettingsAdapter
    {
        void OnThemeSelected(int position);
    }
}
