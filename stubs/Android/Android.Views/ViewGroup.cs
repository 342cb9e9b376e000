// Stand-in for Android.Views (Mono.Android): ViewGroup holds its children (so FindViewById searches
// the tree), layout parameters, the window and its decor view, and the input events the host makes.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public partial class ViewGroup : View, IViewParent
    {
        internal readonly List<View> Children = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { }
        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int ChildCount => Children.Count;
        public bool ClipChildren { get; set; }
        public bool ClipToPadding { get; set; }
        public DescendantFocusability DescendantFocusability { get; set; }
        public Android.Animation.LayoutTransition LayoutTransition { get; set; }
        public void SetClipChildren(bool clip) => ClipChildren = clip;
        public void SetClipToPadding(bool clip) => ClipToPadding = clip;
        public View GetChildAt(int index) => index >= 0 && index < Children.Count ? Children[index] : null;
        public int IndexOfChild(View child) => Children.IndexOf(child);

        public virtual void AddView(View child) => AddView(child, -1, child.LayoutParameters);
        public virtual void AddView(View child, int index) => AddView(child, index, child.LayoutParameters);
        public virtual void AddView(View child, LayoutParams lp) => AddView(child, -1, lp);
        public virtual void AddView(View child, int width, int height) => AddView(child, -1, new LayoutParams(width, height));
        public virtual void AddView(View child, int index, LayoutParams lp)
        {
            if (child.Parent != null) throw new Java.Lang.IllegalStateException("The specified child already has a parent.");
            lp ??= child.LayoutParameters;
            child.LayoutParameters = lp == null ? GenerateDefaultLayoutParams() : GenerateLayoutParams(lp);
            // An index above the child count is appended here, while Android throws
            // IndexOutOfBoundsException; only a negative index means append there.
            if (index < 0 || index > Children.Count) Children.Add(child); else Children.Insert(index, child);
            child.Parent = this;
            if (IsAttachedToWindow) child.Attached(true);
            OnViewAdded(child);
        }

        protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        // Parameters of another layout's kind become this layout's kind (size and margins kept).
        protected virtual LayoutParams GenerateLayoutParams(LayoutParams p) => p;
        public virtual void OnViewAdded(View child) { }
        public virtual void OnViewRemoved(View child) { }

        public virtual void RemoveView(View child)
        {
            if (!Children.Remove(child)) return;
            if (child.IsAttachedToWindowBefore(this)) child.Attached(false);
            child.Parent = null;
            OnViewRemoved(child);
        }

        public virtual void RemoveViewAt(int index) => RemoveView(Children[index]);
        public void RemoveViews(int start, int count) { foreach (var c in Children.Skip(start).Take(count).ToList()) RemoveView(c); }
        public virtual void RemoveAllViews() { foreach (var c in Children.ToList()) RemoveView(c); }
        public void RemoveAllViewsInLayout() => RemoveAllViews();

        internal override View FindInChildren(int id)
        {
            foreach (var c in Children)
            {
                var found = c.FindViewById(id);
                if (found != null) return found;
            }
            return null;
        }

        public virtual void RequestDisallowInterceptTouchEvent(bool disallowIntercept) => (Parent as IViewParent)?.RequestDisallowInterceptTouchEvent(disallowIntercept);
        IViewParent IViewParent.Parent => Parent;

        public new class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1, FillParent = -1, WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public LayoutParams(LayoutParams source) { Width = source.Width; Height = source.Height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                if (source is MarginLayoutParams m) SetMargins(m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin);
            }
            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
            /// <summary>
            /// Start and end margins are plain aliases of left and right in this stub, so they act
            /// as if the layout is always left-to-right, unlike Android, which stores start and end
            /// separately and resolves them by layout direction.
            /// </summary>
            public int MarginStart { get => LeftMargin; set => LeftMargin = value; }
            public int MarginEnd { get => RightMargin; set => RightMargin = value; }
            public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
        }
    }

    public partial class View
    {
        internal bool IsAttachedToWindowBefore(ViewGroup parent) => parent.IsAttachedToWindow;
    }

    public enum DescendantFocusability { BeforeDescendants = 131072, AfterDescendants = 262144, BlockDescendants = 393216 }

    // The root of a window's view tree; views under it count as attached.
    public sealed class DecorView : ViewGroup
    {
        public DecorView(Context context) : base(context) { }
    }

    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() { }
        public ContextThemeWrapper(Context context, int themeResId) : base(context) { }
        public virtual void SetTheme(int resId) { }
        public override Android.Content.Res.Resources.Theme Theme { get; } = new Android.Content.Res.Resources.Theme();
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 128, Fullscreen = 1024, ForceNotFullscreen = 2048, ShowWhenLocked = 524288,
        TurnScreenOn = 2097152, DismissKeyguard = 4194304, DrawsSystemBarBackgrounds = int.MinValue,
        TranslucentStatus = 67108864, TranslucentNavigation = 134217728, LayoutNoLimits = 512, NotTouchable = 16,
        NotFocusable = 8, Secure = 8192, AllowLockWhileScreenOn = 1, LayoutInScreen = 256,
    }

    [Flags]
    public enum SoftInput { StateUnspecified = 0, StateHidden = 2, StateAlwaysHidden = 3, StateVisible = 4, AdjustResize = 16, AdjustPan = 32, AdjustNothing = 48 }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
        public WindowManagerFlags Flags { get; set; }
        public float ScreenBrightness { get; set; } = -1;
        public SoftInput SoftInputMode { get; set; }
        public GravityFlags Gravity { get; set; }
        public float DimAmount { get; set; }
    }

    public class Window : Java.Lang.Object
    {
        internal Window(Context context) { Context = context; DecorView = new DecorView(context); }
        public Context Context { get; }
        public View DecorView { get; }
        internal DecorView DecorViewGroup => (DecorView)DecorView;
        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();
        public Android.Graphics.Color StatusBarColor { get; set; }
        public Android.Graphics.Color NavigationBarColor { get; set; }
        public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Attributes.Flags &= ~flags;
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask);
        public void SetSoftInputMode(SoftInput mode) => Attributes.SoftInputMode = mode;
        public void SetStatusBarColor(Android.Graphics.Color color) => StatusBarColor = color;
        public void SetNavigationBarColor(Android.Graphics.Color color) => NavigationBarColor = color;
        /// <summary>
        /// The window background is ignored here and in the resource overload, unlike Android,
        /// which sets it; RequestFeature below likewise does nothing.
        /// </summary>
        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable drawable) { }
        public void SetBackgroundDrawableResource(int resId) { }
        public void SetLayout(int width, int height) { Attributes.Width = width; Attributes.Height = height; }
        public void SetGravity(GravityFlags gravity) => Attributes.Gravity = gravity;
        public void SetDimAmount(float amount) => Attributes.DimAmount = amount;
        public void RequestFeature(WindowFeatures feature) { }
        public View FindViewById(int id) => DecorView.FindViewById(id);
    }

    public enum WindowFeatures { NoTitle = 1 }

    public interface IWindowManager : IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    public class Display : Java.Lang.Object
    {
        public void GetMetrics(DisplayMetrics outMetrics) => outMetrics.CopyFrom(Android.Content.Res.Resources.Instance.DisplayMetrics);
        /// <summary>
        /// Real metrics and size equal the plain ones in this stub, unlike Android, where the real
        /// values include the area of system decorations.
        /// </summary>
        public void GetRealMetrics(DisplayMetrics outMetrics) => GetMetrics(outMetrics);
        public void GetSize(Point outSize) { var m = Android.Content.Res.Resources.Instance.DisplayMetrics; outSize.X = m.WidthPixels; outSize.Y = m.HeightPixels; }
        public void GetRealSize(Point outSize) => GetSize(outSize);
        public int Width => Android.Content.Res.Resources.Instance.DisplayMetrics.WidthPixels;
        public int Height => Android.Content.Res.Resources.Instance.DisplayMetrics.HeightPixels;
        /// <summary>
        /// Rotation is fixed at zero in this stub, unlike Android, which reports the display's
        /// current rotation.
        /// </summary>
        public SurfaceOrientation Rotation => SurfaceOrientation.Rotation0;
    }

    public enum SurfaceOrientation { Rotation0 = 0, Rotation90 = 1, Rotation180 = 2, Rotation270 = 3 }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0, Left = 3, Right = 5, Top = 48, Bottom = 80, CenterHorizontal = 1, CenterVertical = 16,
        Center = 17, Start = 8388611, End = 8388613, FillHorizontal = 7, FillVertical = 112, Fill = 119,
    }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4, PointerDown = 5, PointerUp = 6, Mask = 255 }

    public class MotionEvent : Java.Lang.Object
    {
        public MotionEvent(MotionEventActions action, float x, float y) { Action = action; X = x; Y = y; }
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
            => new MotionEvent(action, x, y) { DownTime = downTime, EventTime = eventTime };
        public MotionEventActions Action { get; }
        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;
        public float X { get; }
        public float Y { get; }
        /// <summary>
        /// Raw coordinates equal the view-relative ones in this stub, unlike Android, where RawX
        /// and RawY are in screen coordinates.
        /// </summary>
        public float RawX => X;
        public float RawY => Y;
        public float GetX() => X;
        public float GetY() => Y;
        /// <summary>
        /// The pointer index is ignored and PointerCount is fixed at one, so multi-touch input
        /// cannot be represented; Recycle below does nothing.
        /// </summary>
        public float GetX(int pointerIndex) => X;
        public float GetY(int pointerIndex) => Y;
        public int PointerCount => 1;
        public long DownTime { get; private set; }
        public long EventTime { get; private set; }
        public void Recycle() { }
    }

    public enum KeyEventActions { Down = 0, Up = 1 }

    public enum Keycode { Unknown = 0, Back = 4, Enter = 66, Del = 67, Menu = 82, VolumeUp = 24, VolumeDown = 25, Home = 3 }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }

    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }
        bool IsChecked { get; }
        IMenuItem SetChecked(bool @checked);
        IMenuItem SetVisible(bool visible);
        IMenuItem SetTitle(string title);
        string TitleFormatted { get; }
    }

    public interface IMenu : IJavaObject
    {
        IMenuItem FindItem(int id);
        int Size();
        IMenuItem GetItem(int index);
    }

    public sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        public MenuItem(int id, string title) { ItemId = id; TitleFormatted = title; }
        public int ItemId { get; }
        public bool IsChecked { get; private set; }
        public bool IsVisible { get; private set; } = true;
        public string TitleFormatted { get; private set; }
        public IMenuItem SetChecked(bool @checked) { IsChecked = @checked; return this; }
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public IMenuItem SetTitle(string title) { TitleFormatted = title; return this; }
    }

    public sealed class Menu : Java.Lang.Object, IMenu
    {
        internal readonly List<MenuItem> Items = new List<MenuItem>();
        public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
        public int Size() => Items.Count;
        public IMenuItem GetItem(int index) => Items[index];
        public MenuItem Add(int id, string title) { var i = new MenuItem(id, title); Items.Add(i); return i; }
    }

    public interface ISurfaceHolder : IJavaObject
    {
        Surface Surface { get; }
        void AddCallback(ISurfaceHolderCallback callback);
        void RemoveCallback(ISurfaceHolderCallback callback);
        void SetFixedSize(int width, int height);
    }

    public interface ISurfaceHolderCallback : IJavaObject
    {
        void SurfaceChanged(ISurfaceHolder holder, Android.Graphics.Format format, int width, int height);
        void SurfaceCreated(ISurfaceHolder holder);
        void SurfaceDestroyed(ISurfaceHolder holder);
    }

    public class Surface : Java.Lang.Object
    {
        public Surface(SurfaceTexture texture) { }
        /// <summary>
        /// IsValid is always true and Release does nothing, and the constructor ignores its
        /// texture, unlike Android, where a released surface is no longer valid.
        /// </summary>
        public bool IsValid => true;
        public void Release() { }
    }

    public class SurfaceView : View
    {
        sealed class SurfaceHolder : Java.Lang.Object, ISurfaceHolder
        {
            public Surface Surface { get; } = new Surface(null);
            /// <summary>
            /// Callbacks are dropped, so SurfaceCreated, SurfaceChanged and SurfaceDestroyed are
            /// never raised, unlike Android, which calls them as the surface is made, resized and
            /// destroyed.
            /// </summary>
            public void AddCallback(ISurfaceHolderCallback callback) { }
            public void RemoveCallback(ISurfaceHolderCallback callback) { }
            public void SetFixedSize(int width, int height) { }
        }
        public SurfaceView(Context context) : base(context) { }
        public SurfaceView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ISurfaceHolder Holder { get; } = new SurfaceHolder();
        public void SetZOrderMediaOverlay(bool isMediaOverlay) { }
        public void SetZOrderOnTop(bool onTop) { }
    }

    public class TextureView : View
    {
        public TextureView(Context context) : base(context) { }
        public TextureView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public bool IsAvailable => SurfaceTexture != null;
        public SurfaceTexture SurfaceTexture { get; set; }
        public ISurfaceTextureListener SurfaceTextureListener { get; set; }
        /// <summary>
        /// The given matrix is returned unchanged and SetTransform ignores its argument, unlike
        /// Android, which copies the view's transform into the matrix.
        /// </summary>
        public Matrix GetTransform(Matrix transform) => transform ?? new Matrix();
        public void SetTransform(Matrix transform) { }
        /// <summary>
        /// Bitmap is always null, and the events and listener below are never raised by this stub,
        /// unlike Android, which returns the current content and signals texture changes.
        /// </summary>
        public Bitmap Bitmap => null;
        public Canvas LockCanvas() => IsAvailable ? new Canvas() : null;
        public void UnlockCanvasAndPost(Canvas canvas) { }
        public event EventHandler<SurfaceTextureAvailableEventArgs> SurfaceTextureAvailable;
        public event EventHandler<SurfaceTextureDestroyedEventArgs> SurfaceTextureDestroyed;
        public event EventHandler<SurfaceTextureSizeChangedEventArgs> SurfaceTextureSizeChanged;
        public event EventHandler<SurfaceTextureUpdatedEventArgs> SurfaceTextureUpdated;
        public interface ISurfaceTextureListener : IJavaObject
        {
            void OnSurfaceTextureAvailable(SurfaceTexture surface, int width, int height);
            bool OnSurfaceTextureDestroyed(SurfaceTexture surface);
            void OnSurfaceTextureSizeChanged(SurfaceTexture surface, int width, int height);
            void OnSurfaceTextureUpdated(SurfaceTexture surface);
        }
        public class SurfaceTextureAvailableEventArgs : EventArgs { public SurfaceTexture Surface { get; set; } public int Width { get; set; } public int Height { get; set; } }
        public class SurfaceTextureDestroyedEventArgs : EventArgs { public SurfaceTexture Surface { get; set; } public bool Handled { get; set; } }
        public class SurfaceTextureSizeChangedEventArgs : EventArgs { public SurfaceTexture Surface { get; set; } public int Width { get; set; } public int Height { get; set; } }
        public class SurfaceTextureUpdatedEventArgs : EventArgs { public SurfaceTexture Surface { get; set; } }
    }
}
