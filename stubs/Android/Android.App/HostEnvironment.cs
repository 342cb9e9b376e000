// Stand-in for the Android host itself (the system that runs an app's process): the data and
// resource folders, the activity stack, the main-thread queue, shown dialogs and toasts, and the
// intents that another app would open (links). The host program (tests, examples) drives the app
// through this class.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android.Content;

namespace Android.App
{
    public static class HostEnvironment
    {
        static string _dataDirectory, _resourceDirectory;
        static Type _resourceClass;
        static readonly object _lock = new object();
        static readonly List<(long due, long seq, Action action)> _queue = new List<(long, long, Action)>();
        static long _seq, _now;
        internal static readonly List<Activity> Stack = new List<Activity>();

        /// <summary>The app's data folder (SharedPreferences, Realm file, app files).</summary>
        public static string DataDirectory
        {
            get
            {
                if (_dataDirectory == null)
                    _dataDirectory = Path.Combine(Path.GetTempPath(), "evnerex-data");
                Directory.CreateDirectory(_dataDirectory);
                return _dataDirectory;
            }
            set { _dataDirectory = value; }
        }

        /// <summary>The app's Resources folder (layout/, values/, ...).</summary>
        public static string ResourceDirectory
        {
            get => _resourceDirectory ??= Path.Combine(AppContext.BaseDirectory, "Resources");
            set { _resourceDirectory = value; Content.Res.Resources.Reset(); }
        }

        /// <summary>The app's generated Resource class (nested Id, Layout, String, ... classes).</summary>
        public static Type ResourceClass
        {
            get => _resourceClass ??= FindResourceClass();
            set { _resourceClass = value; Content.Res.Resources.Reset(); }
        }

        public static Application Application { get; private set; }

        public static Activity CurrentActivity
        {
            get { lock (_lock) return Stack.LastOrDefault(a => !a.IsFinishing) ?? Stack.LastOrDefault(); }
        }

        /// <summary>Dialogs shown so far; open ones have IsShowing set and can be answered.</summary>
        public static List<Dialog> Dialogs { get; } = new List<Dialog>();

        /// <summary>Texts of the toasts shown so far.</summary>
        public static List<string> Toasts { get; } = new List<string>();

        /// <summary>Intents started that name no activity of the app (links, the market), which another app opens.</summary>
        public static List<Intent> Opened { get; } = new List<Intent>();

        public static void StartApplication(Application app)
        {
            Application = app;
            Application.Context = app;
            OnMain(app.OnCreate);
        }

        public static Activity StartActivity(Type activityType, Intent intent = null)
        {
            var activity = (Activity)Activator.CreateInstance(activityType);
            intent ??= new Intent();
            intent.SetComponentType(activityType);
            Launch(activity, intent, null, -1);
            return activity;
        }

        // Starts the activity an intent names, as Context.StartActivity does: after the caller's
        // current step, through the main-thread queue.
        internal static void StartFromIntent(Intent intent, Activity caller, int requestCode)
        {
            if (intent.ComponentType == null) { lock (Opened) Opened.Add(intent); return; }
            var activity = (Activity)Activator.CreateInstance(intent.ComponentType);
            Post(() => Launch(activity, intent, caller, requestCode));
        }

        internal static void Launch(Activity activity, Intent intent, Activity caller, int requestCode)
        {
            OnMain(() =>
            {
                if (Application == null)
                    Application.Context ??= new Application();
                activity.Attach(intent, caller, requestCode);
                Activity below;
                lock (_lock)
                {
                    below = Stack.LastOrDefault(a => !a.IsFinishing);
                    if ((intent.Flags & (ActivityFlags.ClearTask | ActivityFlags.ClearTop)) != 0)
                        foreach (var a in Stack.ToList()) a.Finish();
                    Stack.Add(activity);
                }
                below?.RunPause();
                activity.RunCreate();
                if (!activity.IsFinishing)
                {
                    activity.RunStart();
                    activity.RunResume();
                }
                below?.RunStop();
            });
        }

        // Closes a finishing activity after its current step (Finish in OnCreate skips start and resume).
        internal static void Close(Activity activity)
        {
            Post(() =>
            {
                bool wasTop;
                lock (_lock)
                {
                    if (!Stack.Contains(activity)) return;
                    wasTop = Stack.LastOrDefault() == activity;
                    Stack.Remove(activity);
                }
                if (activity.Resumed) activity.RunPause();
                if (activity.Started) activity.RunStop();
                activity.RunDestroy();
                var top = CurrentActivity;
                if (activity.Caller != null && activity.RequestCode >= 0 && Stack.Contains(activity.Caller))
                    activity.Caller.RunActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
                if (wasTop && top != null && !top.Resumed)
                {
                    top.RunRestart();
                    top.RunResume();
                }
            });
        }

        /// <summary>Presses the back key on the top activity.</summary>
        public static void Back()
        {
            var dialog = Dialogs.LastOrDefault(d => d.IsShowing);
            if (dialog != null)
            {
                OnMain(() => { if (dialog.Cancelable) dialog.Cancel(); });
                RunPending();
                return;
            }
            var top = CurrentActivity;
            if (top != null) OnMain(top.OnBackPressed);
            RunPending();
        }

        /// <summary>Queues an action on the main thread.</summary>
        public static void Post(Action action, long delayMillis = 0)
        {
            lock (_lock) _queue.Add((_now + Math.Max(0, delayMillis), _seq++, action));
        }

        internal static void RemoveCallbacks(Action action)
        {
            lock (_lock) _queue.RemoveAll(i => i.action == action);
        }

        /// <summary>Bound, in milliseconds of delay, up to which RunPending runs PostDelayed items.</summary>
        public static long DelayBound { get; set; } = 2000;

        /// <summary>Runs the main-thread queue until it is idle. Delayed items run once their due time
        /// (on the queue's own clock, which moves on as they run) lies within DelayBound.</summary>
        public static void RunPending()
        {
            long limit;
            lock (_lock) limit = _now + DelayBound;
            while (true)
            {
                (long due, long seq, Action action) next;
                lock (_lock)
                {
                    if (_queue.Count == 0) return;
                    next = _queue.OrderBy(i => i.due).ThenBy(i => i.seq).First();
                    if (next.due > limit) return;
                    _queue.Remove(next);
                    if (next.due > _now) _now = next.due;
                }
                OnMain(next.action);
            }
        }

        /// <summary>Runs the queue until the condition holds or the timeout passes (for work that comes
        /// back from other threads). Returns the condition's last value.</summary>
        public static bool RunUntil(Func<bool> condition, int timeoutMillis = 5000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMillis);
            while (true)
            {
                RunPending();
                if (condition()) return true;
                if (DateTime.UtcNow > end) return false;
                Thread.Sleep(10);
            }
        }

        [ThreadStatic] static int _onMain;

        /// <summary>True while main-thread work runs (host calls, queue items, lifecycle).</summary>
        internal static bool IsMainThread => _onMain > 0;

        // Runs on the main thread now, with the main-thread SynchronizationContext, so that awaits in
        // app code come back through the queue.
        internal static T OnMain<T>(Func<T> func)
        {
            T result = default;
            OnMain(() => { result = func(); });
            return result;
        }

        internal static void OnMain(Action action)
        {
            if (IsMainThread && SynchronizationContext.Current == MainContext.Instance) { action(); return; }
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(MainContext.Instance);
            _onMain++;
            try { action(); }
            finally { _onMain--; SynchronizationContext.SetSynchronizationContext(previous); }
        }

        sealed class MainContext : SynchronizationContext
        {
            public static readonly MainContext Instance = new MainContext();
            public override void Post(SendOrPostCallback d, object state) => HostEnvironment.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;
        }

        /// <summary>Ends the task (its activities finish and are destroyed, so late work sees them gone),
        /// then clears the activity stack, queue, dialogs and toasts (between tests).</summary>
        public static void Reset()
        {
            foreach (var activity in Stack.ToArray()) OnMain(activity.Finish);
            try { RunPending(); } catch (Exception) { }
            lock (_lock) { Stack.Clear(); _queue.Clear(); }
            Dialogs.Clear();
            Toasts.Clear();
            Opened.Clear();
            Application = null;
            Application.Context = null;
        }

        static Type FindResourceClass()
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm == typeof(HostEnvironment).Assembly) continue;
                Type[] types;
                try { types = asm.GetTypes(); } catch { continue; }
                var t = types.FirstOrDefault(x => x.Name == "Resource" && x.GetNestedType("Id") != null);
                if (t != null) return t;
            }
            return null;
        }
    }
}
