// Stand-in for Mirror's SyncObject and SyncList<T>: a list that raises Callback on every change. On the server
// (its NetworkBehaviour spawned) it keeps its operations until they are sent; a client gets the whole list when
// the object is spawned on it (no callbacks, as Mirror) and then the operations, which raise Callback there.
using System;
using System.Collections.Generic;

namespace Mirror
{
    public abstract class SyncObject
    {
        internal Func<bool> _recording;
        internal abstract bool IsDirty { get; }
        internal abstract void ClearChanges();
        internal abstract void OnSerializeAll(NetworkWriter writer);
        internal abstract void OnSerializeDelta(NetworkWriter writer);
        internal abstract void OnDeserializeAll(NetworkReader reader);
        internal abstract void OnDeserializeDelta(NetworkReader reader);
    }

    public class SyncList<T> : SyncObject
    {
        /// <summary>
        /// Only add, remove-at and set; Mirror's SyncList also has insert and clear operations and
        /// implements IList&lt;T&gt;.
        /// </summary>
        public enum Operation : byte { OP_ADD, OP_REMOVEAT, OP_SET }
        public delegate void SyncListChanged(Operation op, int itemIndex, T oldItem, T newItem);

        readonly List<T> _objects = new List<T>();
        readonly List<(Operation op, int index, T item)> _changes = new List<(Operation, int, T)>();
        public event SyncListChanged Callback;

        public int Count => _objects.Count;
        public T this[int index]
        {
            get => _objects[index];
            set
            {
                if (EqualityComparer<T>.Default.Equals(_objects[index], value)) return;
                Apply(Operation.OP_SET, index, value);
            }
        }
        public void Add(T item) => Apply(Operation.OP_ADD, _objects.Count, item);
        public void RemoveAt(int index) => Apply(Operation.OP_REMOVEAT, index, default);

        void Apply(Operation op, int index, T item)
        {
            T old = op == Operation.OP_ADD ? default : _objects[index];
            if (op == Operation.OP_ADD) _objects.Add(item);
            else if (op == Operation.OP_REMOVEAT) _objects.RemoveAt(index);
            else _objects[index] = item;
            if (_recording is not null && _recording()) _changes.Add((op, index, item));
            Callback?.Invoke(op, index, old, item);
        }

        internal override bool IsDirty => _changes.Count > 0;
        internal override void ClearChanges() => _changes.Clear();
        internal override void OnSerializeAll(NetworkWriter writer)
        {
            writer.WriteInt(_objects.Count);
            foreach (T item in _objects) writer.Write(item);
        }
        internal override void OnSerializeDelta(NetworkWriter writer)
        {
            writer.WriteInt(_changes.Count);
            foreach ((Operation op, int index, T item) in _changes)
            {
                writer.WriteByte((byte)op);
                writer.WriteInt(index);
                if (op != Operation.OP_REMOVEAT) writer.Write(item);
            }
        }
        internal override void OnDeserializeAll(NetworkReader reader)
        {
            _objects.Clear();
            for (int count = reader.ReadInt(); count > 0; count--) _objects.Add(reader.Read<T>());
        }
        internal override void OnDeserializeDelta(NetworkReader reader)
        {
            for (int count = reader.ReadInt(); count > 0; count--)
            {
                var op = (Operation)reader.ReadByte();
                int index = reader.ReadInt();
                T item = op != Operation.OP_REMOVEAT ? reader.Read<T>() : default;
                try { Apply(op, index, item); }
                catch (Exception e) { UnityEngine.Debug.LogException(e); }
            }
        }
    }
}
