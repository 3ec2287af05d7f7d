// Stand-in for UnityEngine's Time, Input (keys, buttons and axes the host sets for the next frame),
// Application, Debug (to the console), Cursor, the inspector and loading attributes, KeyCode, and the
// coroutine yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }
        /// <summary>
        /// Every frame advances time by this fixed step (1/60 s unless the host changes it) rather
        /// than by measured real time as in Unity. There is no timeScale, so unscaledDeltaTime
        /// always equals deltaTime.
        /// </summary>
        internal static float _step = 1f / 60f;

        internal static void Advance()
        {
            frameCount++;
            deltaTime = unscaledDeltaTime = _step;
            time += deltaTime;
        }
        internal static void Reset() { time = 0f; deltaTime = unscaledDeltaTime = 0f; frameCount = 0; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> _pending = new HashSet<KeyCode>(), _held = new HashSet<KeyCode>(), _last = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        public static Vector3 mousePosition { get; internal set; }

        internal static void Set(KeyCode key, bool down)
        {
            if (down) _pending.Add(key); else _pending.Remove(key);
        }
        internal static void BeginFrame()
        {
            _last.Clear(); _last.UnionWith(_held);
            _held.Clear(); _held.UnionWith(_pending);
        }
        internal static void Reset() { _pending.Clear(); _held.Clear(); _last.Clear(); _axes.Clear(); mousePosition = Vector3.zero; }

        public static bool GetKey(KeyCode key) => _held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => _held.Contains(key) && !_last.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !_held.Contains(key) && _last.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        /// <summary>
        /// GetAxis returns the raw value with no smoothing, unlike Unity. An axis the host never
        /// set reads 0 here, where Unity throws for an axis that is not set up in the input
        /// manager.
        /// </summary>
        public static float GetAxis(string axisName) => GetAxisRaw(axisName);
        public static float GetAxisRaw(string axisName) => _axes.TryGetValue(axisName, out float v) ? v : 0f;
    }

    public static class Application
    {
        public static string dataPath { get; internal set; }
        /// <summary>
        /// This is a fixed value in this stub; Unity returns the version set in the project's
        /// player settings.
        /// </summary>
        public static string version => "1.0";
        internal static bool _quitRequested;
        /// <summary>
        /// Quit only records the request in this stub. Unity's Quit shuts the player down.
        /// </summary>
        public static void Quit() => _quitRequested = true;
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        internal static event Action<string, LogType> _logged;
        static void Write(string message, LogType type)
        {
            if (type == LogType.Log) Console.WriteLine(message);
            else Console.Error.WriteLine(message);
            _logged?.Invoke(message, type);
        }
        public static void Log(object message) => Write(message?.ToString() ?? "Null", LogType.Log);
        public static void LogWarning(object message) => Write(message?.ToString() ?? "Null", LogType.Warning);
        public static void LogError(object message) => Write(message?.ToString() ?? "Null", LogType.Error);
        public static void LogException(Exception exception) => Write(exception.ToString(), LogType.Exception);
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        Joystick1Button0 = 350, Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button4,
        Joystick1Button5, Joystick1Button6, Joystick1Button7, Joystick1Button8, Joystick1Button9,
    }

    // ---- attributes: the inspector's are markers; SerializeField and RequireComponent are read by the stand-in ----
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.Method)] public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad, SubsystemRegistration = 4 }
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
    }

    // ---- coroutines ----
    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal IEnumerator _root;
        internal string _methodName;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal object _waiting;
        internal int _yieldFrame;
        internal float _resumeAt;
        internal bool _done;
    }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => _predicate();
    }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress jumps straight from 0 to 1 here. Unity reports values in between, and a scene
        /// load held by allowSceneActivation stops at 0.9.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;
        internal void Complete()
        {
            isDone = true;
            completed?.Invoke(this);
        }
    }
}
