// Stand-in for Android.Animation and Android.Views.Animations (Mono.Android): animations end at
// once (their end values are set and their end callbacks queued on the main thread); nothing moves.
using System;
using Android.App;
using Android.Runtime;
using Android.Views;

namespace Android.Animation
{
    public interface ITimeInterpolator : IJavaObject { float GetInterpolation(float input); }

    public abstract class Animator : Java.Lang.Object
    {
        /// <summary>
        /// The duration is ignored and not stored in this stub, while in Android it sets how long
        /// the animation runs.
        /// </summary>
        public virtual Animator SetDuration(long duration) => this;
        public virtual void Start() { }
        public virtual void Cancel() { }
        public interface IAnimatorListener : IJavaObject
        {
            void OnAnimationCancel(Animator animation);
            void OnAnimationEnd(Animator animation);
            void OnAnimationRepeat(Animator animation);
            void OnAnimationStart(Animator animation);
        }
    }

    /// <summary>
    /// ValueAnimator inherits the empty Start here, so AnimatedValue stays null and no update or
    /// end listener is ever called, unlike Android, where Start runs the animation and calls those
    /// listeners.
    /// </summary>
    public class ValueAnimator : Animator
    {
        public Java.Lang.Object AnimatedValue { get; protected set; }
        public interface IAnimatorUpdateListener : IJavaObject { void OnAnimationUpdate(ValueAnimator animation); }
    }

    public class LayoutTransition : Java.Lang.Object { }
}

namespace Android.Views.Animations
{
    public abstract class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }
        public bool FillAfter { get; set; }
        public int RepeatCount { get; set; }
        public RepeatMode RepeatMode { get; set; }
        public IInterpolator Interpolator { get; set; }
        public long StartOffset { get; set; }
        public event EventHandler<AnimationEndEventArgs> AnimationEnd;
        public event EventHandler<AnimationStartEventArgs> AnimationStart;
        public void SetAnimationListener(IAnimationListener listener) => _listener = listener;
        IAnimationListener _listener;
        /// <summary>
        /// Cancel does nothing in this stub, so an end already queued by RunOn still fires, while
        /// in Android it stops the running animation.
        /// </summary>
        public void Cancel() { }
        internal void RunOn(View view)
        {
            view.Animation = this;
            AnimationStart?.Invoke(this, new AnimationStartEventArgs(this));
            _listener?.OnAnimationStart(this);
            HostEnvironment.Post(() =>
            {
                AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
                _listener?.OnAnimationEnd(this);
            });
        }
        public interface IAnimationListener : IJavaObject
        {
            void OnAnimationEnd(Animation animation);
            void OnAnimationRepeat(Animation animation);
            void OnAnimationStart(Animation animation);
        }
        public class AnimationEndEventArgs : EventArgs { public AnimationEndEventArgs(Animation a) { Animation = a; } public Animation Animation { get; } }
        public class AnimationStartEventArgs : EventArgs { public AnimationStartEventArgs(Animation a) { Animation = a; } public Animation Animation { get; } }
    }

    public enum RepeatMode { Restart = 1, Reverse = 2 }
    public enum Dimension { Absolute = 0, RelativeToSelf = 1, RelativeToParent = 2 }

    public interface IInterpolator : Android.Animation.ITimeInterpolator { }

    public class LinearInterpolator : Java.Lang.Object, IInterpolator { public float GetInterpolation(float input) => input; }
    public class DecelerateInterpolator : Java.Lang.Object, IInterpolator { public float GetInterpolation(float input) => 1 - (1 - input) * (1 - input); }
    public class AccelerateInterpolator : Java.Lang.Object, IInterpolator { public float GetInterpolation(float input) => input * input; }

    /// <summary>
    /// These constructors ignore every argument in this stub; in Android they set the values the
    /// animation moves between.
    /// </summary>
    public class AlphaAnimation : Animation { public AlphaAnimation(float fromAlpha, float toAlpha) { } }
    public class TranslateAnimation : Animation
    {
        public TranslateAnimation(float fromX, float toX, float fromY, float toY) { }
        public TranslateAnimation(Dimension fromXType, float fromX, Dimension toXType, float toX, Dimension fromYType, float fromY, Dimension toYType, float toY) { }
    }
    public class ScaleAnimation : Animation
    {
        public ScaleAnimation(float fromX, float toX, float fromY, float toY) { }
        public ScaleAnimation(float fromX, float toX, float fromY, float toY, Dimension pivotXType, float pivotX, Dimension pivotYType, float pivotY) { }
    }
    public class RotateAnimation : Animation
    {
        public RotateAnimation(float fromDegrees, float toDegrees) { }
        public RotateAnimation(float fromDegrees, float toDegrees, Dimension pivotXType, float pivotX, Dimension pivotYType, float pivotY) { }
    }

    public sealed class LoadedAnimation : Animation { }

    public static class AnimationUtils
    {
        /// <summary>
        /// The id is ignored and an empty LoadedAnimation is always returned, unlike Android, which
        /// inflates the animation resource and throws when the id is not found.
        /// </summary>
        public static Animation LoadAnimation(Android.Content.Context context, int id) => new LoadedAnimation();
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction { ImeNull = 0, Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6, Previous = 7 }
    [Flags] public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }
    [Flags] public enum ShowFlags { Implicit = 1, Forced = 2 }
    [Flags] public enum ShowSoftInputFlags { None = 0, Implicit = 1, Forced = 2 }

    // The on-screen keyboard: only whether it is shown is kept.
    public class InputMethodManager : Java.Lang.Object
    {
        public bool IsActive => KeyboardShown;
        public static bool KeyboardShown { get; private set; }
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) { KeyboardShown = false; return true; }
        public bool ShowSoftInput(View view, ShowFlags flags) { KeyboardShown = true; return true; }
        public bool ShowSoftInput(View view, ShowSoftInputFlags flags) { KeyboardShown = true; return true; }
        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) => KeyboardShown = !KeyboardShown;
    }

}
