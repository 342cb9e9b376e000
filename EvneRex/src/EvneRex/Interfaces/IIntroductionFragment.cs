/*
 * One callback that reports the integer position of the fragment being shown.
 */
using Android.Views;

namespace EvneRex.Interfaces
{
    public interface IIntroductionFragment
    {
        void ShowingFragmentPosition(int position);
    }
}
