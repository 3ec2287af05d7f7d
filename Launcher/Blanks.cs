// What the Unity editor's scene and prefab files would hold and the code does not build: helpers to make and
// wire objects, and the blank placeholders for every still-empty engine-typed field (missing art and UI).
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Launcher
{
    /// <summary>
    /// Builds scene content in code: Make creates parented objects, Set and Get reach fields by
    /// name through the class chain, and Fill gives each empty engine-typed serialized field a
    /// Blank object.
    /// </summary>
    public static class Blanks
    {
        static readonly Assembly _engine = typeof(UnityEngine.Object).Assembly;
        /// <summary>
        /// DeclaredOnly limits each lookup to one class's own fields, so Set, Get and FillObject
        /// climb BaseType themselves, and NonPublic lets them reach private fields declared in base
        /// classes.
        /// </summary>
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>
        /// parent may be null for a root object; SetParent with false keeps the new object's local
        /// position at zero under the parent.
        /// </summary>
        public static GameObject Make(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name, components);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }
        public static T Make<T>(string name, Transform parent) where T : Component => Make(name, parent, typeof(T)).GetComponent<T>();

        // Sets a serialized field by name, as the inspector does, whatever its access.
        public static void Set(object target, string field, object value)
        {
            // The search goes from the runtime type up through its base classes, and the first
            // class declaring that name wins, so a derived field hides a base one with the same
            // name.
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, Fields);
                if (f == null) continue;
                f.SetValue(target, value);
                return;
            }
            // Reached only when no class in the chain declares the field, so a misspelled name
            // throws instead of being ignored.
            throw new MissingFieldException(target.GetType().Name, field);
        }
        public static object Get(object target, string field)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
                if (t.GetField(field, Fields) is FieldInfo f) return f.GetValue(target);
            throw new MissingFieldException(target.GetType().Name, field);
        }

        // Fills every still-empty engine-typed serialized field of the game's components under root with a blank
        // object: a child object with that component, a blank GameObject or Transform, or a blank asset.
        // leaveEmpty names the fields ("Type.field") the prefab holds empty, for the code to fill at run time.
        public static void Fill(GameObject root, params string[] leaveEmpty)
        {
            // The names sit in a static that FillObject reads, and are cleared after the walk so
            // they apply only to this call.
            _leaveEmpty = leaveEmpty;
            // true includes inactive children; null entries (missing scripts) and engine
            // components are skipped, so only the game's own scripts are filled.
            foreach (Component c in root.GetComponentsInChildren<Component>(true))
                if (c != null && c.GetType().Assembly != _engine) FillObject(c, c.gameObject, 0);
            _leaveEmpty = Array.Empty<string>();
        }
        static string[] _leaveEmpty = Array.Empty<string>();

        static void FillObject(object target, GameObject owner, int depth)
        {
            // depth is 0 for the component itself and rises per nested serializable object, so
            // filling goes at most four levels inside it.
            if (depth > 4) return;
            for (Type t = target.GetType(); t != null && t.Assembly != _engine; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    // Read-only fields are skipped, and only public or [SerializeField] ones
                    // count; a leaveEmpty entry is matched against the declaring class, so a
                    // base-class field is named by that base class.
                    if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || Array.IndexOf(_leaveEmpty, t.Name + "." + f.Name) >= 0) continue;
                    Type type = f.FieldType;
                    object value = f.GetValue(target);
                    if (IsEngineObject(type))
                    {
                        // Only empty fields are replaced, so a second Fill over the same objects
                        // changes nothing already set.
                        if (IsNull(value)) f.SetValue(target, Blank(type, f.Name, owner));
                    }
                    else if (type.IsArray && IsEngineObject(type.GetElementType()) && value is Array array)
                    {
                        // An existing array is filled slot by slot, each blank named by field and
                        // index (field _icons gives _icons0, _icons1); a null array stays null.
                        for (int i = 0; i < array.Length; i++)
                            if (IsNull(array.GetValue(i))) array.SetValue(Blank(type.GetElementType(), f.Name + i, owner), i);
                    }
                    else if (value != null && !type.IsValueType && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(UnityEngine.Object).IsAssignableFrom(type))
                        FillObject(value, owner, depth + 1);
                    else if (value is IList list && type.IsArray && type.GetElementType().IsDefined(typeof(SerializableAttribute), false) && !type.GetElementType().IsValueType)
                        foreach (object item in list) if (item != null) FillObject(item, owner, depth + 1);
                }
        }

        static bool IsEngineObject(Type t) => typeof(UnityEngine.Object).IsAssignableFrom(t) && t.Assembly == _engine && t.Namespace != "Mirror";
        /// <summary>
        /// The engine's bool conversion is false for destroyed objects too, so those count as
        /// empty.
        /// </summary>
        static bool IsNull(object value) => value == null || value is UnityEngine.Object o && !o;

        /// <summary>
        /// GameObject and Transform fields get a new child of owner; a component field reuses
        /// owner's own component of that type if present, else a child with a concrete type; other
        /// types become free-standing assets.
        /// </summary>
        public static UnityEngine.Object Blank(Type type, string name, GameObject owner)
        {
            if (type == typeof(GameObject)) return Make(name, owner.transform);
            if (type == typeof(Transform)) return Make(name, owner.transform).transform;
            if (typeof(Component).IsAssignableFrom(type))
            {
                Component own = owner.GetComponent(type);
                if (own != null) return own;
                Component blank = Make(name, owner.transform).AddComponent(Concrete(type));
                // A blank Button gets a Text child and a ButtonSound; ScrollRect and Slider get
                // the scrollbar and handle they point to.
                if (blank is UnityEngine.UI.Button)
                {
                    Make<UnityEngine.UI.Text>("Text", blank.transform);
                    blank.gameObject.AddComponent<ButtonSound>();
                }
                if (blank is UnityEngine.UI.ScrollRect scroll) scroll.verticalScrollbar = Make<UnityEngine.UI.Scrollbar>("Scrollbar", blank.transform);
                if (blank is UnityEngine.UI.Slider slider) slider.handleRect = Make<UnityEngine.UI.Image>("Handle", blank.transform).rectTransform;
                return blank;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return ScriptableObject.CreateInstance(type);
            var asset = (UnityEngine.Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        /// <summary>
        /// An abstract type is replaced by the first non-abstract engine type assignable to it,
        /// sorted by name so each run picks the same one; First throws if none exists.
        /// </summary>
        static Type Concrete(Type type) => !type.IsAbstract ? type
            : _engine.GetTypes().Where(t => type.IsAssignableFrom(t) && !t.IsAbstract).OrderBy(t => t.Name).First();
    }
}
