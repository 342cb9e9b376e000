// Stand-in for Android.Content (Mono.Android): Context and ContextWrapper, Intent, shared
// preferences (kept in a file under HostEnvironment.DataDirectory), dialogs' interfaces and
// broadcast receivers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string AudioService = "audio", PowerService = "power", NotificationService = "notification",
            VibratorService = "vibrator", WindowService = "window", InputMethodService = "input_method",
            WifiService = "wifi", ConnectivityService = "connectivity", LayoutInflaterService = "layout_inflater",
            ClipboardService = "clipboard", AlarmService = "alarm", KeyguardService = "keyguard";

        public virtual Resources Resources => Resources.Instance;
        /// <summary>
        /// Null here, unlike Android, which gives the context's theme.
        /// </summary>
        public virtual Resources.Theme Theme => null;
        /// <summary>
        /// A fixed name in this stub, whatever package the app declares.
        /// </summary>
        public virtual string PackageName => "evnerex.app";
        public virtual PackageManager PackageManager { get; } = new PackageManager();
        public virtual Context ApplicationContext => Android.App.Application.Context ?? this;
        public virtual ContentResolver ContentResolver { get; } = new ContentResolver();
        public virtual AssetManager Assets { get; } = new AssetManager();
        public virtual Java.IO.File FilesDir => new Java.IO.File(HostEnvironment.DataDirectory);
        public virtual Java.IO.File CacheDir => new Java.IO.File(Directory.CreateDirectory(Path.Combine(HostEnvironment.DataDirectory, "cache")).FullName);
        public virtual Java.IO.File GetExternalFilesDir(string type)
            => new Java.IO.File(Directory.CreateDirectory(Path.Combine(HostEnvironment.DataDirectory, "external", type ?? "")).FullName);

        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params object[] formatArgs) => Resources.GetString(resId, formatArgs);

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Open(name);

        public virtual Java.Lang.Object GetSystemService(string name) => SystemServices.Get(name, this);

        public virtual void StartActivity(Intent intent) => HostEnvironment.StartFromIntent(intent, null, -1);
        public virtual void StartActivity(Type type) => StartActivity(new Intent(this, type));
        /// <summary>
        /// Starts nothing and gives null, unlike Android, which starts the service and returns its
        /// component name.
        /// </summary>
        public virtual ComponentName StartService(Intent intent) => null;
        public virtual bool StopService(Intent intent) => false;
        /// <summary>
        /// Broadcasts are dropped and registered receivers never get any here, unlike Android,
        /// which delivers them.
        /// </summary>
        public virtual void SendBroadcast(Intent intent) { }
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => null;
        public virtual void UnregisterReceiver(BroadcastReceiver receiver) { }
        /// <summary>
        /// Every permission counts as granted here, unlike Android, which checks what the app was
        /// given.
        /// </summary>
        public virtual Android.Content.PM.Permission CheckSelfPermission(string permission) => Android.Content.PM.Permission.Granted;
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper() { }
        public ContextWrapper(Context context) { BaseContext = context; }
        /// <summary>
        /// Calls are not passed on to BaseContext here, unlike Android's ContextWrapper, which
        /// delegates to it.
        /// </summary>
        public Context BaseContext { get; private set; }
    }

    [Flags]
    public enum FileCreationMode { Private = 0, WorldReadable = 1, WorldWriteable = 2, Append = 32768, MultiProcess = 4 }

    public class ComponentName : Java.Lang.Object
    {
        /// <summary>
        /// The package is dropped and only the class name is kept, unlike Android, where
        /// ComponentName also holds the package.
        /// </summary>
        public ComponentName(Context context, Type type) { ClassName = type.FullName; }
        public ComponentName(string package, string className) { ClassName = className; }
        public string ClassName { get; }
    }

    public class ContentResolver : Java.Lang.Object
    {
        /// <summary>
        /// The URI's path is opened as a local file, unlike Android, which resolves content URIs
        /// through their provider.
        /// </summary>
        public Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(uri.Path);
        public Stream OpenOutputStream(Android.Net.Uri uri) => File.Create(uri.Path);
    }

    [Flags]
    public enum ActivityFlags
    {
        NoHistory = 0x40000000, NewTask = 0x10000000, ClearTop = 0x4000000, SingleTop = 0x20000000,
        ClearTask = 0x8000, ReorderToFront = 0x20000, NoAnimation = 0x10000, ExcludeFromRecents = 0x800000,
        GrantReadUriPermission = 1, BroughtToFront = 0x400000,
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN", ActionView = "android.intent.action.VIEW",
            ActionSend = "android.intent.action.SEND", ActionGetContent = "android.intent.action.GET_CONTENT",
            ActionMyPackageReplaced = "android.intent.action.MY_PACKAGE_REPLACED", ActionDial = "android.intent.action.DIAL",
            ActionBootCompleted = "android.intent.action.BOOT_COMPLETED", ActionSendto = "android.intent.action.SENDTO",
            CategoryHome = "android.intent.category.HOME", CategoryDefault = "android.intent.category.DEFAULT",
            CategoryLauncher = "android.intent.category.LAUNCHER", CategoryOpenable = "android.intent.category.OPENABLE",
            ExtraEmail = "android.intent.extra.EMAIL", ExtraSubject = "android.intent.extra.SUBJECT",
            ExtraText = "android.intent.extra.TEXT", ExtraStream = "android.intent.extra.STREAM";

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context context, Type type) { ComponentType = type; }
        /// <summary>
        /// Type and Categories are not copied here, unlike Android's copy constructor, which copies
        /// them.
        /// </summary>
        public Intent(Intent other) { Action = other.Action; Data = other.Data; Flags = other.Flags; ComponentType = other.ComponentType; Extras = new Bundle(other.Extras); }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }
        public ActivityFlags Flags { get; set; }
        public Type ComponentType { get; private set; }
        public Bundle Extras { get; private set; } = new Bundle();
        public List<string> Categories { get; } = new List<string>();
        internal void SetComponentType(Type type) => ComponentType = type;

        public Intent SetClass(Context context, Type type) { ComponentType = type; return this; }
        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri uri) { Data = uri; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetDataAndType(Android.Net.Uri uri, string type) { Data = uri; Type = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent AddCategory(string category) { Categories.Add(category); return this; }
        /// <summary>
        /// The package is ignored here, unlike Android, which limits the intent to that package.
        /// </summary>
        public Intent SetPackage(string package) => this;

        public Intent PutExtra(string name, string value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, bool value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, int value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, long value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, double value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, Bundle value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, IParcelable value) { Extras.Put(name, value); return this; }
        public Intent PutExtras(Bundle extras) { Extras.PutAll(extras); return this; }
        public Intent PutExtras(Intent src) { Extras.PutAll(src.Extras); return this; }

        public bool HasExtra(string name) => Extras.ContainsKey(name);
        public string GetStringExtra(string name) => Extras.GetString(name);
        public string[] GetStringArrayExtra(string name) => Extras.Get(name) as string[];
        public bool GetBooleanExtra(string name, bool defaultValue) => Extras.GetBoolean(name, defaultValue);
        public int GetIntExtra(string name, int defaultValue) => Extras.GetInt(name, defaultValue);
        public long GetLongExtra(string name, long defaultValue) => Extras.GetLong(name, defaultValue);
        public double GetDoubleExtra(string name, double defaultValue) => Extras.Get(name) is double d ? d : defaultValue;
        public Bundle GetBundleExtra(string name) => Extras.GetBundle(name);
        public Java.Lang.Object GetParcelableExtra(string name) => Extras.Get(name) as Java.Lang.Object;
        public void RemoveExtra(string name) => Extras.Remove(name);

        /// <summary>
        /// Gives the target itself instead of a chooser intent wrapping it, as Android does.
        /// </summary>
        public static Intent CreateChooser(Intent target, string title) => target;
    }

    public enum QuerySortDirection { Ascending = 0, Descending = 1 }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public class IntentFilter : Java.Lang.Object
    {
        public IntentFilter() { }
        public IntentFilter(string action) { AddAction(action); }
        public List<string> Actions { get; } = new List<string>();
        public void AddAction(string action) => Actions.Add(action);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public interface IDialogInterface : Android.Runtime.IJavaObject
    {
        void Cancel();
        void Dismiss();
    }

    public interface IDialogInterfaceOnClickListener : Android.Runtime.IJavaObject
    {
        void OnClick(IDialogInterface dialog, int which);
    }

    public interface IDialogInterfaceOnDismissListener : Android.Runtime.IJavaObject
    {
        void OnDismiss(IDialogInterface dialog);
    }

    public interface IDialogInterfaceOnCancelListener : Android.Runtime.IJavaObject
    {
        void OnCancel(IDialogInterface dialog);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }

    public interface ISharedPreferences : Android.Runtime.IJavaObject
    {
        bool Contains(string key);
        bool GetBoolean(string key, bool defValue);
        float GetFloat(string key, float defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        string GetString(string key, string defValue);
        ICollection<string> GetStringSet(string key, ICollection<string> defValues);
        IDictionary<string, object> All { get; }
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor : Android.Runtime.IJavaObject
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values);
        ISharedPreferencesEditor Remove(string key);
        ISharedPreferencesEditor Clear();
        bool Commit();
        void Apply();
    }

    // One preferences file per name, kept as XML under DataDirectory/shared_prefs.
    sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> _open = new Dictionary<string, SharedPreferences>();
        readonly string _path;
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public static SharedPreferences Open(string name)
        {
            var path = Path.Combine(HostEnvironment.DataDirectory, "shared_prefs", name + ".xml");
            lock (_open)
            {
                if (!_open.TryGetValue(path, out var prefs))
                    _open[path] = prefs = new SharedPreferences(path);
                return prefs;
            }
        }

        SharedPreferences(string path)
        {
            _path = path;
            if (!File.Exists(path)) return;
            foreach (var e in XDocument.Load(path).Root.Elements())
            {
                var key = (string)e.Attribute("name");
                var v = (string)e.Attribute("value");
                _values[key] = e.Name.LocalName switch
                {
                    "boolean" => bool.Parse(v),
                    "int" => int.Parse(v),
                    "long" => long.Parse(v),
                    "float" => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture),
                    "set" => e.Elements().Select(x => x.Value).ToList(),
                    _ => (object)e.Value,
                };
            }
        }

        void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            var root = new XElement("map");
            foreach (var kv in _values)
            {
                var name = new XAttribute("name", kv.Key);
                root.Add(kv.Value switch
                {
                    bool b => new XElement("boolean", name, new XAttribute("value", b ? "true" : "false")),
                    int i => new XElement("int", name, new XAttribute("value", i)),
                    long l => new XElement("long", name, new XAttribute("value", l)),
                    float f => new XElement("float", name, new XAttribute("value", f.ToString(System.Globalization.CultureInfo.InvariantCulture))),
                    ICollection<string> set => new XElement("set", name, set.Select(s => new XElement("string", s))),
                    _ => new XElement("string", name, kv.Value?.ToString()),
                });
            }
            new XDocument(root).Save(_path);
        }

        T Get<T>(string key, T defValue) { lock (_values) return _values.TryGetValue(key, out var v) && v is T t ? t : defValue; }
        public bool Contains(string key) { lock (_values) return _values.ContainsKey(key); }
        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
        public float GetFloat(string key, float defValue) => Get(key, defValue);
        public int GetInt(string key, int defValue) => Get(key, defValue);
        public long GetLong(string key, long defValue) => Get(key, defValue);
        public string GetString(string key, string defValue) => Get(key, defValue);
        public ICollection<string> GetStringSet(string key, ICollection<string> defValues) => Get(key, defValues)?.ToList(); // a copy of its own, as the Java set marshalled over
        public IDictionary<string, object> All { get { lock (_values) return new Dictionary<string, object>(_values); } }
        public ISharedPreferencesEditor Edit() => new Editor(this);

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences _prefs;
            readonly List<Action<Dictionary<string, object>>> _changes = new List<Action<Dictionary<string, object>>>();
            public Editor(SharedPreferences prefs) { _prefs = prefs; }
            ISharedPreferencesEditor Put(string key, object value) { _changes.Add(d => { if (value == null) d.Remove(key); else d[key] = value; }); return this; }
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
            public ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values) => Put(key, values?.ToList());
            public ISharedPreferencesEditor Remove(string key) => Put(key, null);
            /// <summary>
            /// Changes run in call order here, so a Clear after a Put also removes that value,
            /// unlike Android, which does the clear first whatever the order.
            /// </summary>
            public ISharedPreferencesEditor Clear() { _changes.Add(d => d.Clear()); return this; }
            /// <summary>
            /// Always true here, and a failed write throws, unlike Android, which returns false.
            /// </summary>
            public bool Commit()
            {
                lock (_prefs._values)
                {
                    foreach (var c in _changes) c(_prefs._values);
                    _changes.Clear();
                    _prefs.Save();
                }
                return true;
            }
            /// <summary>
            /// Writes the file at once, as Commit does, unlike Android, which writes to disk in the
            /// background.
            /// </summary>
            public void Apply() => Commit();
        }
    }
}

namespace Java.IO
{
    // Stand-in for Java.IO.File: a path.
    public class File : Java.Lang.Object
    {
        public File(string path) { AbsolutePath = path; }
        public File(File parent, string name) { AbsolutePath = System.IO.Path.Combine(parent.AbsolutePath, name); }
        public string AbsolutePath { get; }
        public string Path => AbsolutePath;
        public string Name => System.IO.Path.GetFileName(AbsolutePath);
        public bool Exists() => System.IO.File.Exists(AbsolutePath) || System.IO.Directory.Exists(AbsolutePath);
        /// <summary>
        /// Always true here, unlike Java, which gives false when the folder already exists.
        /// </summary>
        public bool Mkdirs() { System.IO.Directory.CreateDirectory(AbsolutePath); return true; }
        /// <summary>
        /// Always true and never removes a folder here, unlike Java, which deletes empty folders
        /// and returns false when nothing was deleted.
        /// </summary>
        public bool Delete() { if (System.IO.File.Exists(AbsolutePath)) System.IO.File.Delete(AbsolutePath); return true; }
        public override string ToString() => AbsolutePath;
    }
}
