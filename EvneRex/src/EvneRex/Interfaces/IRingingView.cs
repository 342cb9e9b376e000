/*
 * Two parameterless callbacks, one for answering and one for rejecting.
 */
namespace EvneRex.Interfaces
{
    public interface IRingingView
    {
        void OnAnswerClick();

        void OnRejectClick();
    }
}
