// Stand-in for AndroidX.Core, AndroidX.AppCompat, AndroidX.Preference, AndroidX.CardView,
// AndroidX.SwipeRefreshLayout, AndroidX.DrawerLayout (AndroidX): the compat helpers read the app's
// resources; the widgets keep what is set on them and raise their events when the host performs them.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id);
        public static ColorStateList GetColorStateList(Context context, int id) => context.Resources.GetColorStateList(id);
        public static Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id);
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
        /// <summary>
        /// This always calls StartService, while the AndroidX helper calls startForegroundService
        /// on platforms that require it.
        /// </summary>
        public static void StartForegroundService(Context context, Intent intent) => context.StartService(intent);
    }
}

namespace AndroidX.Core.Content.Resources
{
    public static class ResourcesCompat
    {
        /// <summary>
        /// The font is made by passing the resource entry name to Typeface.Create, not by loading
        /// the font resource as AndroidX does.
        /// </summary>
        public static Typeface GetFont(Context context, int id) => Typeface.Create(context.Resources.GetResourceEntryName(id), TypefaceStyle.Normal);
        /// <summary>
        /// The theme argument is ignored in both overloads here.
        /// </summary>
        public static Drawable GetDrawable(Android.Content.Res.Resources res, int id, Android.Content.Res.Resources.Theme theme) => res.GetDrawable(id);
        public static int GetColor(Android.Content.Res.Resources res, int id, Android.Content.Res.Resources.Theme theme) => res.GetColor(id);
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);
        /// <summary>
        /// This always gives false, while AndroidX answers from the platform's record of earlier
        /// denials.
        /// </summary>
        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) => false;
    }

    public static class NotificationCompat
    {
        public const int PriorityHigh = 1, PriorityDefault = 0, PriorityMax = 2;

        public class Builder : Java.Lang.Object
        {
            readonly Notification _n = new Notification();
            public Builder(Context context, string channelId) { _n.ChannelId = channelId; }
            public Builder SetContentTitle(string title) { _n.Title = title; return this; }
            public Builder SetContentText(string text) { _n.Text = text; return this; }
            public Builder SetAutoCancel(bool autoCancel) { _n.AutoCancel = autoCancel; return this; }
            public Builder SetContentIntent(PendingIntent intent) { _n.ContentIntent = intent; return this; }
            /// <summary>
            /// Priority, sound, vibration pattern and small icon are dropped here, and the built
            /// Notification does not keep them.
            /// </summary>
            public Builder SetPriority(int priority) => this;
            public Builder SetSound(Android.Net.Uri sound) => this;
            public Builder SetVibrate(long[] pattern) => this;
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetCategory(string category) { _n.Category = category; return this; }
            public Builder SetOngoing(bool ongoing) { _n.Ongoing = ongoing; return this; }
            public Builder SetFullScreenIntent(PendingIntent intent, bool highPriority) { _n.FullScreenIntent = intent; return this; }
            public Builder AddAction(int icon, string title, PendingIntent intent) { _n.Actions.Add((title, intent)); return this; }
            public Notification Build() => _n;
        }
    }
}

namespace AndroidX.Core.Text
{
    public static class HtmlCompat
    {
        public const int FromHtmlModeLegacy = 0, FromHtmlModeCompact = 63;

        // Keeps the text of the HTML: line breaks for <br> and paragraphs, tags dropped, entities decoded.
        public static Java.Lang.ICharSequence FromHtml(string source, int flags)
        {
            // Flags are ignored, and the result is plain text with no styling spans, unlike
            // AndroidX, which returns styled spanned text.
            var text = System.Text.RegularExpressions.Regex.Replace(source ?? "", @"<br\s*/?>|</p>", "\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            text = System.Text.RegularExpressions.Regex.Replace(text, "<[^>]+>", "");
            return new Android.Text.SpannableString(System.Net.WebUtility.HtmlDecode(text));
        }
    }
}

namespace AndroidX.Core.Graphics.Drawable
{
    public static class DrawableCompat
    {
        public static Android.Graphics.Drawables.Drawable Wrap(Android.Graphics.Drawables.Drawable drawable) => drawable;
        public static void SetTint(Android.Graphics.Drawables.Drawable drawable, int tint) => drawable.SetTint(tint);
        public static void SetTintMode(Android.Graphics.Drawables.Drawable drawable, PorterDuff.Mode mode) => drawable.SetTintMode(mode);
        public static void SetTintList(Android.Graphics.Drawables.Drawable drawable, ColorStateList tint) => drawable.SetTintList(tint);
    }
}

namespace AndroidX.Core.Widget
{
    public class NestedScrollView : FrameLayout
    {
        public NestedScrollView(Context context) : base(context) { }
        public NestedScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public bool FillViewport { get; set; }
        public bool NestedScrollingEnabled { get; set; } = true;
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
        /// <summary>
        /// Returns true without moving the scroll position, unlike AndroidX, which scrolls to the
        /// top or bottom and reports whether it moved.
        /// </summary>
        public bool FullScroll(FocusSearchDirection direction) => true;
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        public virtual void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar) => SupportActionBar = toolbar == null ? null : new ActionBar();
        public ActionBar SupportActionBar { get; private set; }
        public AppCompatDelegate Delegate { get; } = new AppCompatDelegate();
    }

    public class ActionBar : Java.Lang.Object
    {
        public string Title { get; set; }
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
        public void SetDisplayShowTitleEnabled(bool showTitle) { }
        public void Hide() { }
        public void Show() { }
    }

    public class AppCompatDelegate : Java.Lang.Object
    {
        public const int ModeNightNo = 1, ModeNightYes = 2, ModeNightFollowSystem = -1;
        public static bool CompatVectorFromResourcesEnabled { get; set; }
        public static int DefaultNightMode { get; set; } = ModeNightFollowSystem;
    }

    public class AppCompatDialog : Android.App.Dialog
    {
        public AppCompatDialog(Context context) : base(context) { }
        public AppCompatDialog(Context context, int theme) : base(context) { }
    }

    public class AlertDialog : Android.App.AlertDialog
    {
        protected AlertDialog(Context context) : base(context) { }

        public new class Builder : Android.App.AlertDialog.Builder
        {
            public Builder(Context context) : base(context) { }
            public Builder(Context context, int themeResId) : base(context) { }
            public new Builder SetTitle(string title) { base.SetTitle(title); return this; }
            public new Builder SetTitle(int titleId) { base.SetTitle(titleId); return this; }
            public new Builder SetTitle(Java.Lang.ICharSequence title) { base.SetTitle(title); return this; }
            public new Builder SetMessage(string message) { base.SetMessage(message); return this; }
            public new Builder SetMessage(int messageId) { base.SetMessage(messageId); return this; }
            public new Builder SetMessage(Java.Lang.ICharSequence message) { base.SetMessage(message); return this; }
            public new Builder SetCancelable(bool cancelable) { base.SetCancelable(cancelable); return this; }
            public new Builder SetView(View view) { base.SetView(view); return this; }
            public new Builder SetView(int layoutResId) { base.SetView(layoutResId); return this; }
            public new Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { base.SetPositiveButton(text, handler); return this; }
            public new Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) { base.SetPositiveButton(textId, handler); return this; }
            public new Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) { base.SetPositiveButton(text, listener); return this; }
            public new Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { base.SetNegativeButton(text, handler); return this; }
            public new Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) { base.SetNegativeButton(textId, handler); return this; }
            public new Builder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener) { base.SetNegativeButton(text, listener); return this; }
            public new Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { base.SetNeutralButton(text, handler); return this; }
            public new Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) { base.SetNeutralButton(textId, handler); return this; }
            public new Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { base.SetItems(items, handler); return this; }
            public new Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler) { base.SetSingleChoiceItems(items, checkedItem, handler); return this; }
            public new AlertDialog Create() { var d = new AlertDialog(_context); Fill(d); return d; }
            public new AlertDialog Show() { var d = Create(); d.Show(); return d; }
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class SwitchCompat : CompoundButton
    {
        public SwitchCompat(Context context) : base(context) { }
        public SwitchCompat(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Drawable ThumbDrawable { get; set; }
        public Drawable TrackDrawable { get; set; }
        public ColorStateList ThumbTintList { get; set; }
        public ColorStateList TrackTintList { get; set; }
        public bool ShowText { get; set; }
        public string TextOn { get; set; }
        public string TextOff { get; set; }
    }

    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        /// <summary>
        /// The title color is ignored, and NavigationClick is never raised anywhere in this class.
        /// </summary>
        public void SetTitleTextColor(Color color) { }
        public Drawable NavigationIcon { get; set; }
        public event EventHandler<NavigationClickEventArgs> NavigationClick;
        public class NavigationClickEventArgs : EventArgs { }
    }

    public class AppCompatTextView : TextView
    {
        public AppCompatTextView(Context context) : base(context) { }
        public AppCompatTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AppCompatImageView : ImageView
    {
        public AppCompatImageView(Context context) : base(context) { }
        public AppCompatImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AppCompatButton : Button
    {
        public AppCompatButton(Context context) : base(context) { }
        public AppCompatButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AppCompatEditText : EditText
    {
        public AppCompatEditText(Context context) : base(context) { }
        public AppCompatEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace AndroidX.Preference
{
    public static class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context)
            => context.GetSharedPreferences(context.PackageName + "_preferences", FileCreationMode.Private);
    }
}

namespace AndroidX.CardView.Widget
{
    public class CardView : FrameLayout
    {
        public CardView(Context context) : base(context) { }
        public CardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CardView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public float Radius { get; set; }
        public float CardElevation { get; set; }
        public float MaxCardElevation { get; set; }
        public bool UseCompatPadding { get; set; }
        public bool PreventCornerOverlap { get; set; }
        public ColorStateList CardBackgroundColor { get; private set; }
        public void SetCardBackgroundColor(Color color) => CardBackgroundColor = ColorStateList.ValueOf(color);
        public void SetCardBackgroundColor(ColorStateList color) => CardBackgroundColor = color;
        public void SetContentPadding(int left, int top, int right, int bottom) => SetPadding(left, top, right, bottom);
    }
}

namespace AndroidX.SwipeRefreshLayout.Widget
{
    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context) : base(context) { }
        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public bool Refreshing { get; set; }
        public void SetColorSchemeColors(params int[] colors) { }
        public void SetColorSchemeResources(params int[] colorResIds) { }
        public void SetProgressBackgroundColorSchemeColor(int color) { }
        public event EventHandler Refresh;

        /// <summary>Host: a pull-down on the list (shows the spinner and raises Refresh).</summary>
        public void PerformRefresh()
        {
            if (!Enabled) return;
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace AndroidX.DrawerLayout.Widget
{
    // One drawer per layout here: opening by gravity or by view opens it.
    public class DrawerLayout : ViewGroup
    {
        bool _open;
        public DrawerLayout(Context context) : base(context) { }
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public const int LockModeUnlocked = 0, LockModeLockedClosed = 1, LockModeLockedOpen = 2;
        public void OpenDrawer(int gravity) { if (_open) return; _open = true; DrawerOpened?.Invoke(this, new DrawerOpenedEventArgs()); }
        public void OpenDrawer(GravityFlags gravity) => OpenDrawer((int)gravity);
        public void OpenDrawer(View drawerView) => OpenDrawer(0);
        public void CloseDrawer(int gravity) { if (!_open) return; _open = false; DrawerClosed?.Invoke(this, new DrawerClosedEventArgs()); }
        public void CloseDrawer(GravityFlags gravity) => CloseDrawer(0);
        public void CloseDrawer(View drawerView) => CloseDrawer(0);
        public void CloseDrawers() => CloseDrawer(0);
        public bool IsDrawerOpen(int gravity) => _open;
        public bool IsDrawerOpen(GravityFlags gravity) => _open;
        public bool IsDrawerOpen(View drawerView) => _open;
        /// <summary>
        /// The lock mode is ignored in this stub.
        /// </summary>
        public void SetDrawerLockMode(int lockMode) { }
        public event EventHandler<DrawerOpenedEventArgs> DrawerOpened;
        public event EventHandler<DrawerClosedEventArgs> DrawerClosed;
        public class DrawerOpenedEventArgs : EventArgs { }
        public class DrawerClosedEventArgs : EventArgs { }
    }
}
