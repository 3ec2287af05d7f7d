// Stand-in for Mirror's SyncObject and SyncList<T>: a list that raises Callback on every change (on the
// server and the host alike; its contents are not replicated to a remote client).
using System.Collections.Generic;

namespace Mirror
{
    public abstract class SyncObject { }

    public class SyncList<T> : SyncObject
    {
        public enum Operation : byte { OP_ADD, OP_REMOVEAT, OP_SET }
        public delegate void SyncListChanged(Operation op, int itemIndex, T oldItem, T newItem);

        readonly List<T> _objects = new List<T>();
        public event SyncListChanged Callback;

        public int Count => _objects.Count;
        public T this[int index]
        {
            get => _objects[index];
            set
            {
                T old = _objects[index];
                if (EqualityComparer<T>.Default.Equals(old, value)) return;
                _objects[index] = value;
                Callback?.Invoke(Operation.OP_SET, index, old, value);
            }
        }
        public void Add(T item)
        {
            _objects.Add(item);
            Callback?.Invoke(Operation.OP_ADD, _objects.Count - 1, default, item);
        }
        public void RemoveAt(int index)
        {
            T old = _objects[index];
            _objects.RemoveAt(index);
            Callback?.Invoke(Operation.OP_REMOVEAT, index, old, default);
        }
    }
}
