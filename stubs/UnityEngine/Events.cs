// Stand-in for UnityEngine.Events: UnityEvent and UnityAction, raising the listeners added to them. Instantiate
// copies the listeners that call a method of an engine object (as the prefab's persistent calls), pointed at
// that object's clone.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal abstract System.Collections.IList Listeners { get; }
        /// <summary>
        /// Listeners added with AddListener are copied too whenever their target is an engine
        /// object, whereas Unity's Instantiate copies only the serialized persistent calls and
        /// never runtime listeners.
        /// </summary>
        internal UnityEventBase Clone(Func<object, object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (Delegate call in Listeners)
                if (call.Target is Object target) copy.Listeners.Add(Delegate.CreateDelegate(call.GetType(), map(target), call.Method));
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> _listeners = new List<UnityAction>();
        internal override System.Collections.IList Listeners => _listeners;
        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void RemoveListener(UnityAction call) => _listeners.Remove(call);
        public void RemoveAllListeners() => _listeners.Clear();
        public void Invoke()
        {
            foreach (UnityAction call in _listeners.ToArray()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();
        internal override System.Collections.IList Listeners => _listeners;
        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => _listeners.Remove(call);
        public void RemoveAllListeners() => _listeners.Clear();
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in _listeners.ToArray()) call(arg0);
        }
    }
}
