using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace LanlevexFit.Start
{
    // What a scene file would hold, made in code: objects with components, inspector values and prefabs.
    public static class SceneKit
    {
        static readonly HashSet<string> Widgets = new HashSet<string> { "UnityEngine.UI", "dranevel.UI" };

        public static GameObject Make(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            if (!active) go.SetActive(false);
            return go;
        }

        /// <summary>An object holding T, its unassigned UI fields filled.</summary>
        public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
        {
            T c = Make(name, parent, active).AddComponent<T>();
            Fill(c);
            return c;
        }

        /// <summary>A prefab: kept out of the scene until it is instantiated.</summary>
        public static T Prefab<T>(string name) where T : Component
        {
            GameObject go = Make(name);
            Engine.MarkAsset(go);
            T c = go.AddComponent<T>();
            Fill(c);
            return c;
        }

        /// <summary>Fills each unassigned serialized UI field with a child object of the declared type named after the field.</summary>
        public static void Fill(Component c)
        {
            for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.GetValue(c) as UnityEngine.Object != null) continue;
                    Type ft = f.FieldType;
                    string name = f.Name.TrimStart('_');
                    if (ft == typeof(GameObject)) f.SetValue(c, Make(name, c.transform).gameObject);
                    else if (ft == typeof(Transform) || ft == typeof(RectTransform)) f.SetValue(c, Make(name, c.transform).transform);
                    else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && Widgets.Contains(ft.Namespace)) f.SetValue(c, Widget(ft, name, c.transform));
                }
        }
        static Component Widget(Type type, string name, Transform parent)
        {
            GameObject go = Make(name, parent);
            Component w = go.AddComponent(type);
            if (w is Button || w is Toggle) Label(go.transform, name);
            if (w is InputField field)
            {
                field.placeholder = Label(go.transform, name, "Placeholder");
            }
            if (!(w is Text || w is Image || w is Button || w is InputField || w is Toggle)) Fill(w);
            return w;
        }

        public static Text Label(Transform parent, string text, string name = "Text")
        {
            var t = Make(name, parent).AddComponent<Text>();
            t.text = text;
            return t;
        }
    }
}
