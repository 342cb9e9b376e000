using Android.Content;
using Android.Util;
using Android.Widget;

namespace EvneRex
{
    /// <summary>
    /// The heat pump's round temperature dial: progress runs from 0 to max, and a drag reports to
    /// parentDelegate while it moves (OnProgressChanged) and when it is let go (OnProgressEnded).
    /// Values set by code are not reported.
    /// </summary>
    public class CircularSeekBar : SeekBar
    {
        public ICircularSeekBar parentDelegate;

        public CircularSeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            ProgressChanged += (sender, e) =>
            {
                if (e.FromUser)
                    parentDelegate?.OnProgressChanged(e.Progress);
            };
            StopTrackingTouch += (sender, e) => parentDelegate?.OnProgressEnded();
        }

        public void setMax(int max) => Max = max;

        public void setProgress(int progress) => Progress = progress;

        public int getProgress() => Progress;
    }
}
