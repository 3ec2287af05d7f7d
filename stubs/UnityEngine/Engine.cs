// Stand-in for the Unity player loop: the object registry, the MonoBehaviour lifecycle as Unity runs it
// (Awake, OnEnable/OnDisable, Start before the first Update, FixedUpdate, Update, LateUpdate, OnDestroy;
// methods found by name), Invoke, coroutines, Destroy at the end of the frame and Instantiate's cloning.
// An exception in one callback is logged and the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

namespace UnityEngine
{
    internal static class Engine
    {
        static readonly List<GameObject> _gameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<(Object target, float time)> _destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static int _suspendLifecycle;
        internal static SceneData _creationScene;
        internal static bool _buildingPrefab;

        class InvokeEntry { public MonoBehaviour owner; public string method; public float time, repeat; }

        internal static void Clear()
        {
            foreach (GameObject go in _gameObjects.ToArray()) MarkDestroyed(go);
            _gameObjects.Clear(); _behaviours.Clear(); _invokes.Clear(); _coroutines.Clear(); _destroyQueue.Clear();
            _suspendLifecycle = 0; _creationScene = null; _buildingPrefab = false;
        }

        // ---- registry ----
        internal static void Register(GameObject go)
        {
            _gameObjects.Add(go);
            go._scene = _buildingPrefab ? null : _creationScene ?? SceneManager.ActiveSceneData;
            go._scene?.roots.Add(go);
        }
        internal static IEnumerable<GameObject> AllGameObjects()
        {
            foreach (GameObject go in _gameObjects.ToArray())
                if (!go._destroyed && go._scene is not null && go._scene.isLoaded) yield return go;
        }
        static bool Live(GameObject go) => _suspendLifecycle == 0 && go._scene is not null && go.activeInHierarchy;

        internal static void Reparent(Transform t, Transform parent)
        {
            if (t._parent is not null) t._parent._children.Remove(t);
            else t.gameObject._scene?.roots.Remove(t.gameObject);
            t._parent = parent;
            if (parent is null) { t.gameObject._scene?.roots.Add(t.gameObject); return; }
            parent._children.Add(t);
            if (t.gameObject._scene != parent.gameObject._scene) SetScene(t.gameObject, parent.gameObject._scene);
        }
        internal static void SetScene(GameObject go, SceneData scene)
        {
            go._scene = scene;
            foreach (Transform child in go._transform._children) SetScene(child.gameObject, scene);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1 })
                    if (needed is not null && go.GetComponent(needed) is null) AddComponent(go, needed);
            if (type == typeof(RectTransform)) return UseRectTransform(go);
            var component = (Component)Activator.CreateInstance(type, true);
            component._gameObject = go;
            go._components.Add(component);
            Serializer.FillNulls(component);
            if (component is MonoBehaviour mb && Live(go)) Activate(mb);
            return component;
        }
        static RectTransform UseRectTransform(GameObject go)
        {
            if (go._transform is RectTransform rect) return rect;
            Transform old = go._transform;
            rect = new RectTransform { _gameObject = go, localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
            rect._parent = old._parent;
            if (old._parent is not null) old._parent._children[old._parent._children.IndexOf(old)] = rect;
            foreach (Transform child in old._children) { child._parent = rect; rect._children.Add(child); }
            go._components[go._components.IndexOf(old)] = rect;
            go._transform = rect;
            return rect;
        }

        // ---- lifecycle ----
        internal static MethodInfo FindMethod(Type type, string name, int parameters = 0)
        {
            if (_methods.TryGetValue((type, name, parameters), out MethodInfo found)) return found;
            for (Type t = type; found is null && t is not null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethodDefinition) { found = m; break; }
            return _methods[(type, name, parameters)] = found;
        }
        internal static void Call(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, args.Length);
            if (m is null) return;
            try
            {
                object result = m.Invoke(mb, args);
                if (result is IEnumerator routine && name == "Start") StartCoroutine(mb, routine, null);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
        static void Activate(MonoBehaviour mb)
        {
            if (!mb._awakeCalled)
            {
                mb._awakeCalled = true;
                _behaviours.Add(mb);
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb._enableCalled && !mb._destroyed && mb.gameObject.activeInHierarchy)
            {
                mb._enableCalled = true;
                Call(mb, "OnEnable");
            }
        }
        static void Deactivate(MonoBehaviour mb)
        {
            if (mb._enableCalled)
            {
                mb._enableCalled = false;
                Call(mb, "OnDisable");
            }
        }
        internal static void ActiveChanged(GameObject go)
        {
            if (_suspendLifecycle > 0 || go._scene is null) return;
            bool active = go.activeInHierarchy;
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                if (active) Activate(mb);
                else { Deactivate(mb); StopCoroutines(mb, c => true); }
            }
            foreach (Transform child in go._transform._children.ToArray())
                if (child.gameObject.activeSelf) ActiveChanged(child.gameObject);
        }
        internal static void ActivateTree(GameObject go)
        {
            if (go.activeInHierarchy) ActiveChanged(go);
        }
        internal static void EnabledChanged(Behaviour b)
        {
            if (b is not MonoBehaviour mb || !mb._awakeCalled || !Live(mb.gameObject)) return;
            if (mb.enabled) Activate(mb);
            else Deactivate(mb);
        }

        // ---- the frame ----
        static MonoBehaviour[] Running()
        {
            var list = new List<MonoBehaviour>(_behaviours.Count);
            foreach (MonoBehaviour mb in _behaviours)
                if (!mb._destroyed && mb.enabled && mb.gameObject.activeInHierarchy) list.Add(mb);
            return list.ToArray();
        }
        static void Broadcast(string name)
        {
            foreach (MonoBehaviour mb in Running())
                if (!mb._destroyed && mb.isActiveAndEnabled && mb._startCalled) Call(mb, name);
        }
        static void RunStarts()
        {
            foreach (MonoBehaviour mb in Running())
                if (!mb._startCalled && !mb._destroyed && mb.isActiveAndEnabled && !DestroyPending(mb))
                {
                    mb._startCalled = true;
                    Call(mb, "Start");
                }
        }

        internal static void Frame()
        {
            Time.Advance();
            Input.BeginFrame();
            SceneManager.ProcessPending();
            Mirror.NetworkManager.NetworkEarlyUpdate();
            RunStarts();
            // FixedUpdate runs exactly once per frame here, with one physics step, and
            // Time.deltaTime stays at the frame step. In Unity, FixedUpdate runs zero or more
            // times per frame at the fixed timestep, and deltaTime there reads fixedDeltaTime.
            Broadcast("FixedUpdate");
            Physics.Simulate();
            RunStarts();
            Broadcast("Update");
            RunInvokes();
            ResumeCoroutines(Phase.Update);
            Broadcast("LateUpdate");
            ResumeCoroutines(Phase.EndOfFrame);
            ProcessDestroyQueue();
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
            => _invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + time, repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour owner, string method)
            => _invokes.RemoveAll(i => i.owner == (object)owner && (method is null || i.method == method));
        internal static bool IsInvoking(MonoBehaviour owner, string method)
            => _invokes.Exists(i => i.owner == (object)owner && (method is null || i.method == method));
        static void RunInvokes()
        {
            foreach (InvokeEntry entry in _invokes.ToArray())
            {
                if (entry.owner._destroyed) { _invokes.Remove(entry); continue; }
                if (entry.time > Time.time || !_invokes.Contains(entry)) continue;
                if (entry.repeat > 0f) entry.time += entry.repeat;
                else _invokes.Remove(entry);
                Call(entry.owner, entry.method);
            }
        }

        // ---- coroutines ----
        enum Phase { Update, EndOfFrame }
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine is null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { _owner = owner, _root = routine, _methodName = methodName };
            co._stack.Push(routine);
            _coroutines.Add(co);
            Advance(co);
            return co;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in _coroutines.ToArray())
                if (co._owner == (object)owner && match(co)) { co._done = true; _coroutines.Remove(co); }
        }
        static void Advance(Coroutine co)
        {
            while (true)
            {
                IEnumerator top = co._stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (co._done) return;
                if (!moved)
                {
                    co._stack.Pop();
                    if (co._stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested) { co._stack.Push(nested); continue; }
                co._waiting = current;
                co._yieldFrame = Time.frameCount;
                if (current is WaitForSeconds wait) co._resumeAt = Time.time + wait.m_Seconds;
                return;
            }
        }
        internal static void ResumeWaitingOn(AsyncOperation op)
        {
            foreach (Coroutine co in _coroutines.ToArray())
                if (op is not null && !co._done && co._waiting == op && co._owner.gameObject.activeInHierarchy) Advance(co);
        }
        static void Finish(Coroutine co)
        {
            co._done = true;
            _coroutines.Remove(co);
        }
        static void ResumeCoroutines(Phase phase)
        {
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (co._done) continue;
                if (co._owner._destroyed || !co._owner.gameObject.activeInHierarchy) { Finish(co); continue; }
                if (Ready(co, phase)) Advance(co);
            }
        }
        static bool Ready(Coroutine co, Phase phase)
        {
            switch (co._waiting)
            {
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
            }
            if (phase != Phase.Update || co._yieldFrame == Time.frameCount) return false;
            switch (co._waiting)
            {
                case WaitForSeconds _: return Time.time >= co._resumeAt;
                case CustomYieldInstruction custom: return !custom.keepWaiting;
                case Coroutine other: return other._done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object target, float t)
        {
            target._destroyPending |= t <= 0f;
            _destroyQueue.Add((target, Time.time + t));
        }
        // An object destroyed in the frame it was made (a duplicate singleton destroying itself in Awake) never starts.
        static bool DestroyPending(MonoBehaviour mb)
        {
            if (mb._destroyPending) return true;
            for (Transform t = mb.transform; t is not null; t = t._parent) if (t.gameObject._destroyPending) return true;
            return false;
        }
        static void ProcessDestroyQueue()
        {
            foreach (var entry in _destroyQueue.ToArray())
                if (entry.time <= Time.time)
                {
                    _destroyQueue.Remove(entry);
                    if (entry.target) DestroyNow(entry.target);
                }
        }
        internal static void DestroyNow(Object target)
        {
            switch (target)
            {
                case GameObject go:
                    DisableTree(go);
                    DestroyTree(go);
                    if (go._transform._parent is not null) go._transform._parent._children.Remove(go._transform);
                    else go._scene?.roots.Remove(go);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted.");
                    break;
                case Component c:
                    if (c is MonoBehaviour mb) { Deactivate(mb); if (mb._awakeCalled) Call(mb, "OnDestroy"); }
                    c._gameObject._components.Remove(c);
                    Forget(c);
                    break;
                // Objects that are neither GameObjects nor components, such as ScriptableObject
                // assets, are only marked destroyed here. Unity also sends a ScriptableObject its
                // OnDisable and OnDestroy messages.
                default:
                    target._destroyed = true;
                    break;
            }
        }
        static void DisableTree(GameObject go)
        {
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) Deactivate(mb);
            foreach (Transform child in go._transform._children.ToArray()) DisableTree(child.gameObject);
        }
        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go._transform._children.ToArray()) DestroyTree(child.gameObject);
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                if (mb._awakeCalled && !mb._destroyed) Call(mb, "OnDestroy");
            foreach (Component c in go._components.ToArray()) Forget(c);
            go._destroyed = true;
            _gameObjects.Remove(go);
        }
        static void MarkDestroyed(GameObject go)
        {
            foreach (Component c in go._components) c._destroyed = true;
            go._destroyed = true;
        }
        static void Forget(Component c)
        {
            c._destroyed = true;
            if (c is MonoBehaviour mb)
            {
                _behaviours.Remove(mb);
                _invokes.RemoveAll(i => i.owner == (object)mb);
                StopCoroutines(mb, co => true);
            }
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so) return Serializer.CloneAsset(so);
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            _suspendLifecycle++;
            SceneData saved = _creationScene;
            bool savedPrefab = _buildingPrefab;
            GameObject clone;
            try
            {
                _buildingPrefab = false;
                _creationScene = parent is not null ? parent.gameObject._scene : saved ?? SceneManager.ActiveSceneData;
                clone = CloneObjects(source, map);
                clone.name = source.name + "(Clone)";
                foreach (var pair in map) if (pair.Key is Component from && from is not Transform) Serializer.CopyFields(from, (Component)pair.Value, map);
                if (parent is not null) clone._transform.SetParent(parent, worldSpace);
                if (position.HasValue) clone._transform.SetPositionAndRotation(position.Value, rotation.Value);
            }
            finally
            {
                _creationScene = saved;
                _buildingPrefab = savedPrefab;
                _suspendLifecycle--;
            }
            if (_suspendLifecycle == 0) ActivateTree(clone);
            return original is GameObject ? clone : (Object)map[original];
        }
        static GameObject CloneObjects(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, source._transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            map[source] = go;
            map[source._transform] = go._transform;
            go.tag = source.tag;
            go.layer = source.layer;
            go.SetActive(source.activeSelf);
            go._transform.localPosition = source._transform.localPosition;
            go._transform.localRotation = source._transform.localRotation;
            go._transform.localScale = source._transform.localScale;
            foreach (Component c in source._components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy._gameObject = go;
                go._components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source._transform._children)
                Reparent(CloneObjects(child.gameObject, map)._transform, go._transform);
            return go;
        }
    }
}
