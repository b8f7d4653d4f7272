// Stand-in for the Unity engine: textures, sprites, renderers, cameras and animators (nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        Sprite() { }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect }; }
        internal string Label() { return name != "" ? name : "[" + rect.x + " " + rect.y + " " + rect.width + " " + rect.height + "]"; }
    }

    public class Renderer : Component
    {
        [field: SerializeField] public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        [field: SerializeField] public Sprite sprite { get; set; }
        [field: SerializeField] public Color color { get; set; } = Color.white;
        internal override string Describe()
        {
            Vector3 p = transform.localPosition;
            return "SpriteRenderer sprite=" + (sprite ? sprite.Label() : "none") + (color.a == 0 ? " (hidden)" : "")
                + string.Format(System.Globalization.CultureInfo.InvariantCulture, " at {0:0.00},{1:0.00}", p.x, p.y);
        }
    }

    // An orthographic camera looking down the z axis, unrotated: the screen's centre is the camera's position and
    // the screen's height spans 2 * orthographicSize world units; a screen point's z is the distance in front of it.
    public class Camera : Behaviour
    {
        [field: SerializeField] public float orthographicSize { get; set; } = 5;
        public static Camera main { get { foreach (Camera c in FindObjectsOfType<Camera>()) if (c.enabled) return c; return null; } }
        float UnitsPerPixel { get { return 2 * orthographicSize / Screen.height; } }
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position; float k = UnitsPerPixel;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * k, c.y + (p.y - Screen.height / 2f) * k, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position; float k = UnitsPerPixel;
            return new Vector3((p.x - c.x) / k + Screen.width / 2f, (p.y - c.y) / k + Screen.height / 2f, p.z - c.z);
        }
    }

    public class Animator : Behaviour
    {
        [Serializable] class ClipEvent { public string trigger, function; public float seconds; }
        [SerializeField] List<ClipEvent> m_ClipEvents = new List<ClipEvent>();

        // Stand-in only (a scene's animation clip): the trigger starts a clip that calls `function` on this
        // object's scripts after `seconds`, as an animation event does.
        public void AddClipEvent(string trigger, float seconds, string function)
        {
            m_ClipEvents.Add(new ClipEvent { trigger = trigger, seconds = seconds, function = function });
        }
        public void SetTrigger(string name)
        {
            if (!isActiveAndEnabled) return;
            foreach (ClipEvent e in m_ClipEvents) if (e.trigger == name) After(Time.time + e.seconds, e.function);
        }
        void After(float time, string function)
        {
            Engine.Post(() =>
            {
                if (!isActiveAndEnabled) return;
                if (Time.time < time) After(time, function);
                else SendMessage(function, null, SendMessageOptions.DontRequireReceiver);
            });
        }
    }
}
