// Stand-in for the Unity engine: Instantiate, which clones a hierarchy as the engine does a prefab.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class EngineClone
    {
        internal static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }
        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f)) yield return f;
        }
    }

    public static partial class Engine
    {
        internal static Object Clone(Object original, Transform parent)
        {
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            bool wasLoading = loading;
            loading = true;
            GameObject copy;
            try
            {
                copy = Copy(src.transform, map, pairs);
                copy.name = src.name + "(Clone)";
                foreach (var p in pairs)
                    foreach (FieldInfo f in EngineClone.Fields(p.Key.GetType()))
                        if (f.DeclaringType != typeof(Object)) f.SetValue(p.Value, Value(f.GetValue(p.Key), map));
                copy.transform.SetParent(parent, false);
            }
            finally { loading = wasLoading; }
            foreach (var p in pairs) if (!(p.Value is Transform)) Added(p.Value);
            return original is GameObject ? copy : (Object)map[original];
        }
        static GameObject Copy(Transform t, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject g = t.gameObject;
            var go = new GameObject(g.name, g.activeSelf) { tag = g.tag, layer = g.layer };
            map[g] = go;
            foreach (Component c in g.components)
            {
                Component n = c is Transform ? go.transform : go.Create(c.GetType());
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (Transform child in t.children) Copy(child, map, pairs).transform.SetParent(go.transform, false);
            return go;
        }
        static object Value(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            object m;
            if (v is Object) return map.TryGetValue(v, out m) ? m : v;
            if (v is UnityEventBase e) return e.CloneFor(map);
            Type type = v.GetType();
            if (type.IsArray)
            {
                var a = (Array)v;
                var r = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Value(a.GetValue(i), map), i);
                return r;
            }
            if (v is IList list && type.IsGenericType)
            {
                var r = (IList)Activator.CreateInstance(type);
                foreach (object x in list) r.Add(Value(x, map));
                return r;
            }
            string ns = type.Namespace ?? "";
            if (type.IsDefined(typeof(SerializableAttribute), false) && ns != "UnityEngine" && !ns.StartsWith("System"))
            {
                object r = type.IsValueType ? v : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                foreach (FieldInfo f in EngineClone.Fields(type)) f.SetValue(r, Value(f.GetValue(v), map));
                return r;
            }
            // Any other value, such as a dictionary in a public field, is shared with the original
            // here; Unity copies only data its serializer supports and does not carry such a field
            // over to the clone.
            return v;
        }
    }
}
