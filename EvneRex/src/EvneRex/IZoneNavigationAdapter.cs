/*
 * A zone-selection callback whose closeModals flag defaults to true, plus a query asking whether a
 * modal view is open.
 */
using Android.Runtime;

namespace EvneRex
{
    public interface IZoneNavigationAdapter
    {
        void OnZoneSelected(Veltelio.Zone zone, int depth, bool closeModals = true);

        bool IsModalViewOpened();
    }
}
