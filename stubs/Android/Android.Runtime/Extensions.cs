// Stand-in for Android.Runtime (Mono.Android): JavaList and the JavaCast/ToArray helpers the app
// calls. Casting is a plain managed cast here; there is no Java VM behind the peers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Android.Runtime
{
    public class JavaList : Java.Lang.Object, IList
    {
        readonly List<object> _items = new List<object>();
        public JavaList() { }
        public JavaList(IEnumerable items) { foreach (var i in items) _items.Add(i); }
        public object this[int index] { get => _items[index]; set => _items[index] = value; }
        public bool IsFixedSize => false;
        public bool IsReadOnly => false;
        public int Count => _items.Count;
        public bool IsSynchronized => false;
        public object SyncRoot => this;
        public int Add(object value) { _items.Add(value); return _items.Count - 1; }
        public void Clear() => _items.Clear();
        public bool Contains(object value) => _items.Contains(value);
        public void CopyTo(System.Array array, int index) => ((ICollection)_items).CopyTo(array, index);
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
        public int IndexOf(object value) => _items.IndexOf(value);
        public void Insert(int index, object value) => _items.Insert(index, value);
        public void Remove(object value) => _items.Remove(value);
        public void RemoveAt(int index) => _items.RemoveAt(index);
    }

    public static class Extensions
    {
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
            => instance as TResult;
    }
}
