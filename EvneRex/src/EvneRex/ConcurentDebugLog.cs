/*
 * Holds debug log lines in a thread-safe queue and raises collection-changed events when a line is
 * added or the log is cleared. Adding, reading, counting and clearing all use the inner queue
 * field.
 */
using System.Collections.Concurrent;
using System.Collections.Specialized;

namespace EvneRex
{
    public class ConcurentDebugLog : ConcurrentQueue<string>, INotifyCollectionChanged
    {
        readonly ConcurrentQueue<string> _listImplementation = new ConcurrentQueue<string>();

        // Events
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        // Properties
        public bool IsReadOnly => false;

        private void OnChanged(NotifyCollectionChangedEventArgs e)
        {
            // The handler runs on the thread that called Add or Clear. If nothing is subscribed,
            // no event is raised.
            CollectionChanged?.Invoke(this, e);
        }

        new public void Add(string item)
        {
            _listImplementation.Enqueue(item);

            // The event is raised after the enqueue, so a listener calling GetAllItems already
            // sees this line.
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));
        }

        // My custom methods
        public string[] GetAllItems()
        {
            // Returns a snapshot copy, oldest line first.
            return _listImplementation.ToArray();
        }

        public int Count()
        {
            return _listImplementation.Count;
        }

        public new void Clear()
        {
            _listImplementation.Clear();
            // Reset tells listeners to reload everything rather than remove lines one by one.
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
