/*
 * One callback carrying a camera, a double ratio, a playing flag and an integer top.
 */
using Java.Lang;

namespace EvneRex
{
    public interface ICameraView
    {
        void OnCameraExpandClick(Veltelio.Camera camera, double ratio, bool isPlaying, int top);
    }
}
