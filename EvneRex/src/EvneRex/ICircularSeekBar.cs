/*
 * Two callbacks: one reports an integer progress value, the other signals the end with no
 * argument.
 */
namespace EvneRex
{
    public interface ICircularSeekBar
    {
        void OnProgressChanged(int progress);

        void OnProgressEnded();
    }
}
