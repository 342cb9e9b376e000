// Stand-in for Android.App (Mono.Android): Application, Activity and its lifecycle as the host
// (HostEnvironment) runs it, the manifest attributes, and Service.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    public class Application : ContextWrapper
    {
        public Application() { }
        public Application(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }
        public static Context Context { get; internal set; }
        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }
        public virtual void OnLowMemory() { }
    }

    public class Activity : ContextThemeWrapper
    {
        View _content;
        Window _window;
        internal Activity Caller { get; private set; }
        internal int RequestCode { get; private set; } = -1;
        internal Result ResultCode { get; private set; } = Result.Canceled;
        internal Intent ResultData { get; private set; }
        internal bool Resumed { get; private set; }
        internal bool Started { get; private set; }

        public Activity() { }

        public Intent Intent { get; set; }
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed { get; private set; }
        public virtual ScreenOrientation RequestedOrientation { get; set; }
        public string Title { get; set; }
        public virtual Window Window => _window ??= new Window(this);
        public virtual IWindowManager WindowManager => (IWindowManager)GetSystemService(WindowService);
        public virtual LayoutInflater LayoutInflater => LayoutInflater.From(this);
        /// <summary>
        /// Always null in this stub, while in Android it gives the view that currently has focus in
        /// the window.
        /// </summary>
        public virtual View CurrentFocus => null;
        public virtual Application Application => HostEnvironment.Application;

        internal void Attach(Intent intent, Activity caller, int requestCode)
        {
            Intent = intent;
            Caller = caller;
            RequestCode = requestCode;
        }

        /// <summary>
        /// OnCreate always receives a null Bundle here, so saved state is never handed back, unlike
        /// Android, which passes the saved Bundle when an activity is recreated.
        /// </summary>
        internal void RunCreate() => OnCreate(null);
        internal void RunStart() { Started = true; OnStart(); }
        internal void RunRestart() { if (!Started) { OnRestart(); RunStart(); } }
        internal void RunResume() { Resumed = true; OnResume(); }
        internal void RunPause() { if (!Resumed) return; Resumed = false; OnPause(); }
        internal void RunStop() { if (!Started) return; Started = false; OnStop(); }
        internal void RunDestroy() { IsDestroyed = true; OnDestroy(); }
        internal void RunActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnBackPressed() => Finish();
        public virtual void OnWindowFocusChanged(bool hasFocus) { }
        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
        public virtual void OnAttachedToWindow() { }
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) => false;
        public virtual bool DispatchTouchEvent(MotionEvent ev) => false;
        public virtual void OnUserInteraction() { }

        public virtual void SetContentView(int layoutResId)
            => SetContentView(LayoutInflater.Inflate(layoutResId, null));

        public virtual void SetContentView(View view)
        {
            _content = view;
            Window.DecorViewGroup.RemoveAllViews();
            Window.DecorViewGroup.AddView(view);
        }

        /// <summary>The activity's content view (the root of its view tree).</summary>
        public View ContentView => _content;

        public virtual View FindViewById(int id) => Window.DecorView.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        // Runs at once on the main thread; from other threads it is queued.
        public void RunOnUiThread(Action action) { if (HostEnvironment.IsMainThread) action(); else HostEnvironment.Post(action); }
        public void RunOnUiThread(Java.Lang.IRunnable action) => RunOnUiThread(action.Run);

        public override void StartActivity(Intent intent) => HostEnvironment.StartFromIntent(intent, this, -1);
        public virtual void StartActivityForResult(Intent intent, int requestCode) => HostEnvironment.StartFromIntent(intent, this, requestCode);
        public void SetResult(Result resultCode) { ResultCode = resultCode; }
        public void SetResult(Result resultCode, Intent data) { ResultCode = resultCode; ResultData = data; }

        public virtual void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            HostEnvironment.Close(this);
        }

        public virtual void FinishAffinity()
        {
            foreach (var a in HostEnvironment.Stack.ToArray()) a.Finish();
        }

        public void FinishAndRemoveTask() => Finish();
        /// <summary>
        /// Nothing is moved in this stub and true is always returned, while in Android the task
        /// goes to the back and true is returned only if that happened.
        /// </summary>
        public bool MoveTaskToBack(bool nonRoot) => true;
        public void OverridePendingTransition(int enterAnim, int exitAnim) { }
        public virtual void RequestPermissions(string[] permissions, int requestCode)
        {
            // Every requested permission is reported as Granted without asking, unlike Android,
            // where the user is prompted and may deny some, giving Denied entries.
            var granted = Array.ConvertAll(permissions, p => Permission.Granted);
            HostEnvironment.Post(() => OnRequestPermissionsResult(requestCode, permissions, granted));
        }
        /// <summary>
        /// Does nothing in this stub, while in Android the activity is destroyed and created again
        /// with its saved state.
        /// </summary>
        public virtual void Recreate() { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Theme { get; set; }
        public string Icon { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
        public bool NoHistory { get; set; }
        public bool Exported { get; set; }
        public bool ExcludeFromRecents { get; set; }
        public bool ShowWhenLocked { get; set; }
        public bool TurnScreenOn { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public bool LargeHeap { get; set; }
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool AllowBackup { get; set; }
        public bool UsesCleartextTraffic { get; set; }
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
        public string Name { get; set; }
        public bool Enabled { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public int Priority { get; set; }
        public string DataScheme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name) { Name = name; }
        public string Name { get; }
        public string Value { get; set; }
        public string Resource { get; set; }
    }

    public abstract class Service : ContextWrapper
    {
        public virtual void OnCreate() { }
        public virtual void OnDestroy() { }
        public abstract IBinder OnBind(Intent intent);
    }
}

namespace Android.Content
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Exported { get; set; }
        public bool Enabled { get; set; }
        public string Name { get; set; }
        public string Label { get; set; }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }
}
