// Stand-in for UnityEngine.GameObject: components, active state, tag, layer and scene, as Unity keeps them.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal SceneData _scene;
        bool _activeSelf = true;
        string _tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            _transform = rect ? new RectTransform() : new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            Engine.Register(this);
            foreach (Type t in components)
                if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public Scene scene => new Scene(_scene);
        /// <summary>
        /// Any integer is accepted here; Unity reports an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is stored, and CompareTag just compares strings; Unity throws when setting a
        /// tag that is not defined and reports an error when comparing with one.
        /// </summary>
        public string tag { get => _tag; set => _tag = value; }
        public bool CompareTag(string tag) => _tag == tag;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && !_destroyed && (_transform._parent is null || _transform._parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            if (wasActive != activeInHierarchy) Engine.ActiveChanged(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
                if (!c._destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null && (component is not Object o || o);
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in _components)
                if (!c._destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(this, includeInactive, list);
            return list.ToArray();
        }
        static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go._transform._children.ToArray()) CollectInChildren(child.gameObject, includeInactive, list);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = _transform; t is not null; t = t._parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.AllGameObjects())
                if (go.activeInHierarchy && go.name == name) return go;
            return null;
        }
        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        /// <summary>
        /// A tag that is not defined gives an empty array here (and null from
        /// FindGameObjectWithTag), unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (GameObject go in Engine.AllGameObjects())
                if (go.activeInHierarchy && go._tag == tag) list.Add(go);
            return list.ToArray();
        }
    }
}
