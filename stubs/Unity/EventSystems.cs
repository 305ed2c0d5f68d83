// Stand-in for UnityEngine.EventSystems: EventSystem, event data, the handler interfaces, EventTrigger, and the touch input module
// (Pointer) the player console drives: it raycasts the screen-space canvases and sends the pointer events as a touch would.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem _current;
        public int pixelDragThreshold = 10;

        // The scene's event system; one is made (and kept across scene loads) when the scene has none.
        public static EventSystem current
        {
            get
            {
                if (_current == null)
                {
                    GameObject go = new GameObject("EventSystem");
                    DontDestroyOnLoad(go);
                    _current = go.AddComponent<EventSystem>();
                }
                return _current;
            }
        }
        void OnEnable() { _current = this; }
        void OnDisable() { if (_current == this) _current = null; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position, delta, pressPosition;
        public GameObject pointerPress, pointerDrag;
        public bool dragging, eligibleForClick;
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, BeginDrag, EndDrag }

    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler,
        IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }
        public List<Entry> triggers = new List<Entry>();

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry e in triggers.ToArray()) if (e.eventID == id && e.callback != null) e.callback.Invoke(eventData);
        }
        public virtual void OnPointerEnter(PointerEventData eventData) { Execute(EventTriggerType.PointerEnter, eventData); }
        public virtual void OnPointerExit(PointerEventData eventData) { Execute(EventTriggerType.PointerExit, eventData); }
        public virtual void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
        public virtual void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
        public virtual void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
        public virtual void OnBeginDrag(PointerEventData eventData) { Execute(EventTriggerType.BeginDrag, eventData); }
        public virtual void OnDrag(PointerEventData eventData) { Execute(EventTriggerType.Drag, eventData); }
        public virtual void OnEndDrag(PointerEventData eventData) { Execute(EventTriggerType.EndDrag, eventData); }
    }

    /// <summary>
    /// The finger, for the player console: Down/Drag/Up at screen points (pixels, origin bottom left) raycast the screen-space
    /// canvases and send the pointer events to the object hit (or its nearest parent with a handler); Click taps an object directly.
    /// Each call also sets Input's pointer, so game code reading Input.mousePosition/GetMouseButton sees the finger.
    /// </summary>
    public static class Pointer
    {
        static PointerEventData _data;
        static List<GameObject> _hovered = new List<GameObject>();

        /// <summary>The topmost raycast target under a screen point (null if none): the later drawn wins, then the higher canvas.</summary>
        public static GameObject Hit(Vector2 screenPos)
        {
            var hits = new List<KeyValuePair<float[], Graphic>>();
            foreach (GraphicRaycaster r in Object.FindObjectsOfType<GraphicRaycaster>())
            {
                Canvas c = r.GetComponent<Canvas>();
                if (c == null) continue;
                float layer = c.renderMode == RenderMode.ScreenSpaceOverlay || c.worldCamera == null ? float.MaxValue : c.worldCamera.depth;
                int i = 0;
                foreach (Graphic g in r.Raycast(screenPos)) hits.Add(new KeyValuePair<float[], Graphic>(new[] { layer, c.sortingOrder, -i++ }, g));
            }
            return hits.OrderByDescending(h => h.Key[0]).ThenByDescending(h => h.Key[1]).ThenByDescending(h => h.Key[2])
                .Select(h => h.Value.gameObject).FirstOrDefault();
        }

        /// <summary>Taps the object as a touch would; false (nothing sent) unless it is active, its Selectable interactable and
        /// every CanvasGroup above it interactable and letting touches through.</summary>
        public static bool Click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            Selectable s = go.GetComponent<Selectable>();
            if (s != null && (!s.isActiveAndEnabled || !s.IsInteractable())) return false;
            if (!CanvasGroup.Allow(go.transform, g => g.interactable && g.blocksRaycasts)) return false;
            Vector2 sp = ScreenPoint(go);
            Press(go, sp);
            Release(go, sp);
            return true;
        }

        public static void Down(Vector2 screenPos)
        {
            if (_data != null) Up(screenPos);
            Press(Hit(screenPos), screenPos);
        }

        public static void Drag(Vector2 screenPos)
        {
            Input.SetPointer(screenPos, _data != null);
            if (_data == null) return;
            _data.delta = screenPos - _data.position;
            _data.position = screenPos;
            Hover(Hit(screenPos));
            if (_data.pointerDrag == null || _data.delta == Vector2.zero) return;
            if (!_data.dragging && (screenPos - _data.pressPosition).magnitude >= EventSystem.current.pixelDragThreshold)
            {
                Send<IBeginDragHandler>(_data.pointerDrag, h => h.OnBeginDrag(_data));
                _data.dragging = true;
            }
            if (!_data.dragging) return;
            if (_data.pointerPress != _data.pointerDrag)
            {
                Send<IPointerUpHandler>(_data.pointerPress, h => h.OnPointerUp(_data));
                _data.eligibleForClick = false;
                _data.pointerPress = null;
            }
            Send<IDragHandler>(_data.pointerDrag, h => h.OnDrag(_data));
        }

        public static void Up(Vector2 screenPos)
        {
            if (_data == null) { Input.SetPointer(screenPos, false); return; }
            Release(Hit(screenPos), screenPos);
        }

        static void Press(GameObject hit, Vector2 sp)
        {
            Input.SetPointer(sp, true);
            _data = new PointerEventData(EventSystem.current) { position = sp, pressPosition = sp, eligibleForClick = true };
            Hover(hit);
            PointerEventData d = _data;
            GameObject pressed = Send<IPointerDownHandler>(Handler<IPointerDownHandler>(hit), h => h.OnPointerDown(d));
            d.pointerPress = pressed ?? Handler<IPointerClickHandler>(hit);
            d.pointerDrag = Handler<IDragHandler>(hit);
        }

        static void Release(GameObject hit, Vector2 sp)
        {
            Input.SetPointer(sp, false);
            PointerEventData d = _data;
            d.delta = sp - d.position;
            d.position = sp;
            Send<IPointerUpHandler>(d.pointerPress, h => h.OnPointerUp(d));
            if (d.eligibleForClick && d.pointerPress != null && d.pointerPress == Handler<IPointerClickHandler>(hit))
                Send<IPointerClickHandler>(d.pointerPress, h => h.OnPointerClick(d));
            if (d.pointerDrag != null && d.dragging) Send<IEndDragHandler>(d.pointerDrag, h => h.OnEndDrag(d));
            d.dragging = false;
            d.pointerPress = d.pointerDrag = null;
            Hover(null);
            _data = null;
        }

        // Pointer enter/exit for the objects from the hit up to the root, as the finger moves onto and off them.
        static void Hover(GameObject hit)
        {
            List<GameObject> now = new List<GameObject>();
            for (Transform t = hit == null ? null : hit.transform; t != null; t = t.parent) now.Add(t.gameObject);
            foreach (GameObject g in _hovered.Where(g => !now.Contains(g)).ToList()) Send<IPointerExitHandler>(g, h => h.OnPointerExit(_data));
            foreach (GameObject g in now.Where(g => !_hovered.Contains(g)).Reverse().ToList()) Send<IPointerEnterHandler>(g, h => h.OnPointerEnter(_data));
            _hovered = now;
        }

        // The nearest object from go up to the root with an active handler of type T.
        static GameObject Handler<T>(GameObject go) where T : IEventSystemHandler
        {
            for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Any()) return t.gameObject;
            return null;
        }

        static IEnumerable<T> Handlers<T>(GameObject go)
        {
            return go.GetComponents<T>().Where(h => !(h is Behaviour) || ((Behaviour)(object)h).isActiveAndEnabled);
        }

        // Sends the event to the handlers on go; an exception in one is logged, as the event system does. Returns go if any handled it.
        static GameObject Send<T>(GameObject go, Action<T> send) where T : IEventSystemHandler
        {
            if (go == null) return null;
            T[] hs = Handlers<T>(go).ToArray();
            foreach (T h in hs)
                try { send(h); } catch (Exception e) { Debug.LogException(e); }
            return hs.Length > 0 ? go : null;
        }

        // The screen point at the centre of the object's rect on its screen-space canvas (the screen centre otherwise).
        static Vector2 ScreenPoint(GameObject go)
        {
            RectTransform rt = go.transform as RectTransform;
            Canvas c = Canvas.RootOf(go.transform);
            if (rt == null || c == null || !c.IsScreenRoot) return new Vector2(Screen.width, Screen.height) / 2;
            c.Fit();
            return c.WorldToScreen(rt.TransformPoint(rt.rect.center));
        }
    }
}
