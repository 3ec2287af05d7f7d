// Stand-in for Unity's serializer: which fields are serialized (public, or [SerializeField], not static,
// readonly or [NonSerialized]); no serialized field left null on a component or asset (a [Serializable]
// class gets a new instance, an array or list an empty one, a string ""); the field copy of Instantiate;
// and JSON reading and writing for JsonUtility and the assets under Resources/ (handed on to System.Text.Json).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine.Serialization
{
    internal static class Serializer
    {
        static readonly Assembly _engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // The serialized fields of a game type, base types first; the stand-ins' own types are walked by Instantiate only.
        internal static FieldInfo[] Fields(Type type)
        {
            if (_fields.TryGetValue(type, out FieldInfo[] cached)) return cached;
            var list = new List<FieldInfo>();
            if (type.BaseType is not null && type.BaseType.Assembly != _engine && type.BaseType != typeof(object) && type.BaseType != typeof(ValueType))
                list.AddRange(Fields(type.BaseType));
            if (type.Assembly != _engine || type.IsValueType)
                foreach (FieldInfo f in type.GetFields(Declared))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType))
                        list.Add(f);
            return _fields[type] = list.ToArray();
        }
        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializable(t.GetElementType());
            // A generic type other than List<T> is never serialized in this stub; Unity also
            // serializes fields whose type is a [Serializable] generic class, such as a wrapper
            // over int.
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            return IsSerializableClass(t) || t.IsValueType && t.Assembly == _engine;
        }
        static bool IsSerializableClass(Type t) => t.Assembly != typeof(object).Assembly && !t.IsAbstract && !t.IsInterface && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t);
        static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
        static bool IsList(Type t) => t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        // ---- no serialized field left null ----
        internal static void FillNulls(object target) => FillNulls(target, 0);
        static void FillNulls(object target, int depth)
        {
            // Stops after seven levels of nesting in this stub, so more deeply nested serialized
            // classes keep null fields; Unity goes on filling down to its serialization depth
            // limit of ten levels.
            if (depth > 7) return;
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                object value = f.GetValue(target);
                Type t = f.FieldType;
                if (value is null)
                {
                    if (t == typeof(string)) value = string.Empty;
                    else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                    else if (IsList(t)) value = Activator.CreateInstance(t);
                    else if (IsSerializableClass(t)) value = Activator.CreateInstance(t, true);
                    else continue;
                    f.SetValue(target, value);
                }
                if (IsSerializableClass(t) || t.IsValueType && !t.IsPrimitive && !t.IsEnum && t.Assembly != _engine)
                {
                    FillNulls(value, depth + 1);
                    if (t.IsValueType) f.SetValue(target, value);
                }
                else if (IsList(t) && IsSerializableClass(ElementType(t)))
                {
                    var items = (IList)value;
                    for (int i = 0; i < items.Count; i++)
                    {
                        items[i] ??= Activator.CreateInstance(ElementType(t), true);
                        FillNulls(items[i], depth + 1);
                    }
                }
            }
        }

        // ---- Instantiate's copy ----
        static readonly Dictionary<Type, FieldInfo[]> _cloneFields = new Dictionary<Type, FieldInfo[]>();
        static FieldInfo[] CloneFields(Type type)
        {
            if (_cloneFields.TryGetValue(type, out FieldInfo[] cached)) return cached;
            var list = new List<FieldInfo>(Fields(type));
            for (Type t = type; t is not null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                if (t.Assembly == _engine)
                    foreach (FieldInfo f in t.GetFields(Declared))
                        if (!f.IsInitOnly) list.Add(f);
            list.Add(typeof(Behaviour).GetField("_enabled", Declared));
            return _cloneFields[type] = list.ToArray();
        }
        internal static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in CloneFields(from.GetType()))
                if (f.DeclaringType.IsAssignableFrom(from.GetType())) f.SetValue(to, CloneValue(f.GetValue(from), map));
        }
        static object CloneValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out object mapped) ? mapped : o;
                case string _: return value;
                case Events.UnityEventBase unityEvent: return unityEvent.Clone(target => CloneValue(target, map));
                case Array array:
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map), i);
                    return copy;
            }
            Type t = value.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) list.Add(CloneValue(item, map));
                return list;
            }
            if (IsSerializableClass(t) || t.IsValueType && !t.IsPrimitive && !t.IsEnum && t.Assembly != _engine)
            {
                object copy = t.IsValueType ? value : Activator.CreateInstance(t, true);
                foreach (FieldInfo f in Fields(t)) f.SetValue(copy, CloneValue(f.GetValue(value), map));
                return copy;
            }
            return value;
        }
        internal static ScriptableObject CloneAsset(ScriptableObject original)
        {
            var copy = (ScriptableObject)Activator.CreateInstance(original.GetType(), true);
            foreach (FieldInfo f in Fields(original.GetType())) f.SetValue(copy, CloneValue(f.GetValue(original), new Dictionary<object, object>()));
            copy.name = original.name + "(Clone)";
            return copy;
        }

        // ---- JSON ----
        internal static string ToJson(object value, bool pretty)
        {
            using var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = pretty }))
                WriteObject(writer, value, value.GetType(), 0);
            return System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }
        static void WriteObject(Utf8JsonWriter w, object value, Type type, int depth)
        {
            w.WriteStartObject();
            value ??= type.IsAbstract ? null : Activator.CreateInstance(type, true);
            if (depth <= 10 && value is not null)
                foreach (FieldInfo f in Fields(type))
                {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.GetValue(value), f.FieldType, depth + 1);
                }
            w.WriteEndObject();
        }
        static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? string.Empty);
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
            else if (t == typeof(float)) w.WriteNumberValue((float)v);
            else if (t == typeof(double)) w.WriteNumberValue((double)v);
            else if (t.IsPrimitive) w.WriteNumberValue(Convert.ToDecimal(v));
            else if (typeof(Object).IsAssignableFrom(t)) { w.WriteStartObject(); w.WriteNumber("instanceID", v is Object o && o ? o.GetInstanceID() : 0); w.WriteEndObject(); }
            else if (IsList(t))
            {
                w.WriteStartArray();
                if (v is not null) foreach (object item in (IEnumerable)v) WriteValue(w, item, ElementType(t), depth);
                w.WriteEndArray();
            }
            else WriteObject(w, v, t, depth);
        }

        // Reads JSON fields into target; resolve turns a JSON value for an engine object field into that object.
        internal static void Read(object target, JsonElement json, Func<JsonElement, Type, Object> resolve)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
                if (json.TryGetProperty(f.Name, out JsonElement value))
                    f.SetValue(target, ReadValue(value, f.FieldType, f.GetValue(target), resolve));
        }
        static object ReadValue(JsonElement json, Type t, object current, Func<JsonElement, Type, Object> resolve)
        {
            if (t == typeof(string)) return json.ValueKind == JsonValueKind.String ? json.GetString() : json.ToString();
            if (t == typeof(bool)) return json.ValueKind == JsonValueKind.True;
            if (t.IsEnum) return json.ValueKind == JsonValueKind.String ? Enum.Parse(t, json.GetString()) : Enum.ToObject(t, json.GetInt64());
            if (t.IsPrimitive) return Convert.ChangeType(json.GetDouble(), t, CultureInfo.InvariantCulture);
            if (typeof(Object).IsAssignableFrom(t)) return json.ValueKind == JsonValueKind.Null ? null : resolve(json, t);
            if (IsList(t))
            {
                Type element = ElementType(t);
                var items = new List<object>();
                if (json.ValueKind == JsonValueKind.Array)
                    foreach (JsonElement item in json.EnumerateArray()) items.Add(ReadValue(item, element, null, resolve));
                if (t.IsArray)
                {
                    Array array = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                    return array;
                }
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in items) list.Add(item);
                return list;
            }
            if (json.ValueKind != JsonValueKind.Object) return current;
            object obj = current ?? Activator.CreateInstance(t, true);
            Read(obj, json, resolve);
            return obj;
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.Serialization;

    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) => obj is null ? string.Empty : Serializer.ToJson(obj, prettyPrint);
        public static T FromJson<T>(string json)
        {
            // This stub creates any T, including a MonoBehaviour or a ScriptableObject; Unity's
            // FromJson rejects those two with an ArgumentException and points to FromJsonOverwrite
            // instead.
            object target = Activator.CreateInstance(typeof(T), true);
            using JsonDocument doc = JsonDocument.Parse(json);
            Serializer.Read(target, doc.RootElement, (value, type) => null);
            return (T)target;
        }
    }
}
