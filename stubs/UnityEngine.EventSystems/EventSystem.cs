// Stand-in for the Unity engine: UI (event system).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        void OnEnable() { current = this; }
        void OnDisable() { if (current == this) current = null; }

        // The touch input module: a touch goes to the topmost visible UI graphic under it (UI positions are
        // screen pixels) and up its parents to the first handler; moving off it exits it, lifting releases it.
        readonly Dictionary<int, GameObject> _pressed = new Dictionary<int, GameObject>();
        readonly HashSet<int> _exited = new HashSet<int>();
        void Update()
        {
            foreach (Touch t in Input.touches)
            {
                GameObject down;
                // The event data here carries no position, pointer id or pressed object, unlike
                // Unity's PointerEventData.
                var data = new PointerEventData(this);
                if (t.phase == TouchPhase.Began)
                {
                    _exited.Remove(t.fingerId);
                    if ((_pressed[t.fingerId] = down = Hit(t.position)) != null) Handler<IPointerDownHandler>(down)?.OnPointerDown(data);
                }
                else if (!_pressed.TryGetValue(t.fingerId, out down) || down == null) continue;
                else if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                {
                    _pressed.Remove(t.fingerId);
                    // Lifting sends only OnPointerUp here; Unity also sends OnPointerClick when
                    // the finger lifts over the object it pressed.
                    Handler<IPointerUpHandler>(down)?.OnPointerUp(data);
                }
                else if (!Inside(down, t.position) && _exited.Add(t.fingerId)) Handler<IPointerExitHandler>(down)?.OnPointerExit(data);
            }
        }
        static bool Inside(GameObject go, Vector2 p)
        {
            var r = (RectTransform)go.transform;
            Vector3 c = r.position; Rect b = r.rect;
            return p.x >= c.x + b.x && p.x <= c.x + b.x + b.width && p.y >= c.y + b.y && p.y <= c.y + b.y + b.height;
        }
        static GameObject Hit(Vector2 p)
        {
            // A graphic with zero alpha, or under a group with zero alpha, is never hit here, and
            // blocksRaycasts is not checked; Unity's raycaster hits transparent graphics and skips
            // those under a group that does not block raycasts.
            return Engine.gameObjects.Where(g => g.transform._parent == null && !g.asset && g.activeInHierarchy).SelectMany(g => g.transform.Walk())
                .Select(t => t.gameObject).LastOrDefault(g => g.activeInHierarchy && g.GetComponents<UI.Graphic>().Any(x => x.enabled && x.Visible) && Inside(g, p));
        }
        static T Handler<T>(GameObject go) where T : class
        {
            for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
                foreach (Component c in t.gameObject.GetComponents<Component>()) if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) return h;
            return null;
        }
    }

    public enum EventTriggerType { PointerDown = 2, PointerUp = 3, PointerExit = 1 }

    // Runs the scene's listeners for the pointer events the object receives.
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        [System.Serializable] public class TriggerEvent : Events.UnityEvent<BaseEventData> { }
        [System.Serializable] public class Entry { public EventTriggerType eventID; public TriggerEvent callback = new TriggerEvent(); }
        public List<Entry> triggers = new List<Entry>();
        void Run(EventTriggerType id, BaseEventData data) { foreach (Entry e in triggers.ToList()) if (e.eventID == id) e.callback.Invoke(data); }
        public void OnPointerDown(PointerEventData data) { Run(EventTriggerType.PointerDown, data); }
        public void OnPointerUp(PointerEventData data) { Run(EventTriggerType.PointerUp, data); }
        public void OnPointerExit(PointerEventData data) { Run(EventTriggerType.PointerExit, data); }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
}
