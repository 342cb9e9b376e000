// Stand-in for Realm .NET (namespace Realms): the object database the app keeps its login, zone
// images, controller update rows and trial records in. The objects of a file live in memory, shared
// by every Realm open on it; each write transaction saves them all as JSON to the file, and the
// first Realm opened on a file (after a start, or once no Realm holds it) reads them back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Realms
{
    public class RealmConfiguration
    {
        private readonly string _path;

        public RealmConfiguration(string optionalPath = null)
        {
            _path = optionalPath;
        }

        public ulong SchemaVersion { get; set; }

        /// <summary>The file, resolved when a Realm is opened: relative paths lie in the app's data folder.</summary>
        internal string DatabasePath => Path.Combine(DataFolder, _path ?? "default.realm");

        internal static string DataFolder => Android.App.HostEnvironment.DataDirectory;
    }

    public class Realm
    {
        private readonly RealmFile _file;

        private Realm(RealmFile file)
        {
            _file = file;
        }

        public static Realm GetInstance(RealmConfiguration config = null)
        {
            return new Realm(RealmFile.Open(config ?? new RealmConfiguration()));
        }

        /// <summary>The objects of a class as they are now, to query with LINQ.</summary>
        public IQueryable<T> All<T>() where T : RealmObject
        {
            lock (_file)
                return _file.Objects(typeof(T)).Cast<T>().ToList().AsQueryable();
        }

        /// <summary>Runs a write transaction: saved when it ends, rolled back when it throws.</summary>
        public void Write(Action action)
        {
            lock (_file)
            {
                var outer = _file.Writer;
                _file.Writer = Thread.CurrentThread;
                try
                {
                    action();
                    if (outer == null)
                        _file.Save();
                }
                catch
                {
                    if (outer == null)
                        _file.Reload();
                    throw;
                }
                finally
                {
                    _file.Writer = outer;
                }
            }
        }

        /// <summary>
        /// Stores the object, which becomes the stored one. An object with the same primary key is
        /// replaced when update is set; otherwise adding it fails.
        /// </summary>
        public T Add<T>(T obj, bool update = false) where T : RealmObject
        {
            var objects = WritableObjects(obj.GetType());
            if (objects.Contains(obj))
                return obj;
            var key = obj.GetType().GetProperties().FirstOrDefault(p => p.IsDefined(typeof(PrimaryKeyAttribute)));
            var index = key == null ? -1 : objects.FindIndex(o => Equals(key.GetValue(o), key.GetValue(obj)));
            if (index < 0)
                objects.Add(obj);
            else if (update)
                objects[index] = obj;
            else
                throw new InvalidOperationException($"An object of type {obj.GetType().Name} with primary key {key.GetValue(obj)} already exists.");
            return obj;
        }

        public void Remove(RealmObject obj)
        {
            WritableObjects(obj.GetType()).Remove(obj);
        }

        public void RemoveRange<T>(IQueryable<T> range) where T : RealmObject
        {
            var objects = WritableObjects(typeof(T));
            foreach (var obj in range.ToList())
                objects.Remove(obj);
        }

        private List<RealmObject> WritableObjects(Type type)
        {
            if (_file.Writer != Thread.CurrentThread)
                throw new InvalidOperationException("Cannot modify managed objects outside of a write transaction.");
            return _file.Objects(type);
        }
    }

    /// <summary>One database file and its objects, shared by the Realms open on it.</summary>
    internal sealed class RealmFile
    {
        private static readonly Dictionary<string, WeakReference<RealmFile>> OpenFiles = new Dictionary<string, WeakReference<RealmFile>>();

        private readonly string _path;
        private readonly ulong _schemaVersion;
        private readonly Dictionary<Type, List<RealmObject>> _objects = new Dictionary<Type, List<RealmObject>>();
        private JObject _saved = new JObject();

        internal Thread Writer;

        private RealmFile(string path, ulong schemaVersion)
        {
            _path = path;
            _schemaVersion = schemaVersion;
            if (!File.Exists(path))
                return;
            var json = JObject.Parse(File.ReadAllText(path));
            var fileVersion = json.Value<ulong>("SchemaVersion");
            if (fileVersion > schemaVersion)
                throw new InvalidOperationException($"Provided schema version {schemaVersion} is less than last set version {fileVersion}.");
            _saved = (JObject)json["Objects"];
        }

        internal static RealmFile Open(RealmConfiguration config)
        {
            var path = Path.GetFullPath(config.DatabasePath);
            lock (OpenFiles)
            {
                if (OpenFiles.TryGetValue(path, out var open) && open.TryGetTarget(out var file))
                {
                    if (file._schemaVersion != config.SchemaVersion)
                        throw new InvalidOperationException($"{path} is open with schema version {file._schemaVersion}, not {config.SchemaVersion}.");
                    return file;
                }
                file = new RealmFile(path, config.SchemaVersion);
                OpenFiles[path] = new WeakReference<RealmFile>(file);
                return file;
            }
        }

        internal List<RealmObject> Objects(Type type)
        {
            if (!_objects.TryGetValue(type, out var objects))
            {
                objects = (_saved[type.FullName] as JArray)?.Select(item => (RealmObject)item.ToObject(type)).ToList() ?? new List<RealmObject>();
                _objects[type] = objects;
            }
            return objects;
        }

        internal void Save()
        {
            foreach (var pair in _objects)
                _saved[pair.Key.FullName] = JArray.FromObject(pair.Value);
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path, new JObject { ["SchemaVersion"] = _schemaVersion, ["Objects"] = _saved }.ToString());
        }

        /// <summary>Drops the objects changed since the last save; they are read again from it.</summary>
        internal void Reload()
        {
            _objects.Clear();
        }
    }
}
