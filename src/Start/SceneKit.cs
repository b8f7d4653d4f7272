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

        /// <summary>An object holding T; FillAll fills its unassigned UI fields when the scene is done.</summary>
        public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
        {
            return Make(name, parent, active).AddComponent<T>();
        }

        /// <summary>Fills the unassigned UI fields of every script in the scene.</summary>
        public static void FillAll()
        {
            foreach (MonoBehaviour c in Resources.FindObjectsOfTypeAll<MonoBehaviour>())
                if (!(c.GetType().Namespace ?? "").StartsWith("UnityEngine")) Fill(c);
        }

        /// <summary>A prefab: kept out of the scene until it is instantiated.</summary>
        public static T Prefab<T>(string name) where T : Component { return (T)Prefab(typeof(T), name); }
        static Component Prefab(Type type, string name)
        {
            GameObject go = Make(name);
            Engine.MarkAsset(go);
            Component c = go.AddComponent(type);
            Fill(c);
            return c;
        }

        /// <summary>Fills each unassigned serialized UI field with a child object of the declared type named after the field.</summary>
        public static void Fill(Component c)
        {
            if (c is dranevel.UI.UIButton ub && ub._button == null)
            {
                ub._button = c.gameObject.AddComponent<Button>();
                if (ub._text == null) ub._text = Label(c.transform, c.name);
            }
            for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.GetValue(c) as UnityEngine.Object != null) continue;
                    Type ft = f.FieldType;
                    string name = f.Name.TrimStart('_');
                    if (ft == typeof(GameObject)) f.SetValue(c, Make(name, c.transform).gameObject);
                    else if (ft == typeof(Transform) || ft == typeof(RectTransform)) f.SetValue(c, Make(name, c.transform).transform);
                    else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && f.Name.ToLower().Contains("prefab")) f.SetValue(c, Prefab(ft, name));
                    else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && Widgets.Contains(ft.Namespace ?? "")) f.SetValue(c, Widget(ft, name, c.transform));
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

        /// <summary>A button showing LABEL whose click runs the handler the scene wires.</summary>
        public static Button Button(string name, Transform parent, UnityEngine.Events.UnityAction onClick, string label = null)
        {
            var b = Make(name, parent).AddComponent<Button>();
            Label(b.transform, label ?? name);
            b.onClick.AddListener(onClick);
            return b;
        }

        public static void Wire(dranevel.UI.UIButton button, UnityEngine.Events.UnityAction onClick)
        {
            Fill(button);
            button._button.onClick.AddListener(onClick);
        }

        /// <summary>A button whose label is the returned Text (a view's label field), its click wired.</summary>
        public static Text Entry(Transform parent, string name, UnityEngine.Events.UnityAction onClick)
        {
            return Button(name, parent, onClick).GetComponentInChildren<Text>(true);
        }

        /// <summary>A blank placeholder sprite with the name the art would have.</summary>
        public static Sprite Art(string name)
        {
            Sprite s = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            s.name = name;
            return s;
        }

        public static Text Label(Transform parent, string text, string name = "Text")
        {
            var t = Make(name, parent).AddComponent<Text>();
            t.text = text;
            return t;
        }
    }
}
