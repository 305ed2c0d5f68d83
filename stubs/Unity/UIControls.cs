// Stand-in for Unity's UI controls (UnityEngine.UI): Selectable, Button, Toggle, Slider, InputField hold their values and answer
// the pointer; ScrollRect moves its content by a drag, with inertia, elastic or clamped edges, velocity and onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] bool _interactable = true;
        public Graphic targetGraphic;
        // A control takes the press itself, so a press handler on a parent (a drag listener) doesn't take its click.
        protected bool isPointerDown;
        public virtual void OnPointerDown(PointerEventData eventData) { isPointerDown = true; }
        public virtual void OnPointerUp(PointerEventData eventData) { isPointerDown = false; }
        public bool interactable { get { return _interactable; } set { _interactable = value; } }
        public Image image { get { return targetGraphic as Image; } }
        public virtual bool IsInteractable() { return _interactable && CanvasGroup.Allow(transform, g => g.interactable); }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>
        /// The pointer button in eventData is ignored here, so any button clicks; Unity's Button
        /// reacts only to a left click.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) onClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool _isOn;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public bool isOn { get { return _isOn; } set { if (_isOn == value) return; _isOn = value; onValueChanged.Invoke(value); } }
        /// <summary>
        /// As with Button, the pointer button is not checked here, while Unity's Toggle flips only
        /// on a left click; this stub also has no toggle group.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
    }

    /// <summary>
    /// Only the value setter moves this Slider; unlike Unity's, it handles no pointer drag or press
    /// on its track.
    /// </summary>
    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        [SerializeField] float _minValue;
        [SerializeField] float _maxValue = 1;
        [SerializeField] float _value;
        public bool wholeNumbers;
        public SliderEvent onValueChanged = new SliderEvent();
        public float value { get { return _value; } set { Set(value); } }
        void Set(float v)
        {
            v = Mathf.Clamp(v, _minValue, _maxValue);
            if (wholeNumbers) v = Mathf.Round(v);
            if (_value == v) return;
            _value = v;
            onValueChanged.Invoke(v);
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] string _text = "";
        public Text textComponent;
        /// <summary>
        /// Setting text raises no event here, unlike Unity's InputField, whose text setter invokes
        /// onValueChanged when the text changes.
        /// </summary>
        public string text { get { return _text; } set { _text = value ?? ""; if (textComponent != null) textComponent.text = _text; } }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public MovementType movementType = MovementType.Elastic;
        public float elasticity = 0.1f;
        public bool inertia = true;
        public float decelerationRate = 0.135f;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        public Vector2 velocity { get; set; }
        bool _dragging;
        Vector2 _cursorStart, _contentStart, _prevPos, _prevSize;

        RectTransform View { get { return viewport != null ? viewport : (RectTransform)transform; } }

        /// <summary>
        /// Read-only in this stub; Unity's ScrollRect also lets normalizedPosition be set to move
        /// the content.
        /// </summary>
        public Vector2 normalizedPosition
        {
            get
            {
                Vector2 vmin, vmax, cmin, cmax, n = Vector2.zero;
                Bounds(out vmin, out vmax, out cmin, out cmax);
                for (int i = 0; i < 2; i++)
                {
                    float extra = (cmax[i] - cmin[i]) - (vmax[i] - vmin[i]);
                    n[i] = extra <= 0.001f ? (vmin[i] > cmin[i] ? 1 : 0) : (vmin[i] - cmin[i]) / extra;
                }
                return n;
            }
        }

        Vector2 Local(Vector2 screen)
        {
            Canvas c = Canvas.RootOf(transform);
            return c == null ? screen : (Vector2)View.InverseTransformPoint(c.ScreenToWorld(screen));
        }

        // The view's rect and the content's bounds in view space; content smaller than the view grows around its pivot.
        void Bounds(out Vector2 vmin, out Vector2 vmax, out Vector2 cmin, out Vector2 cmax)
        {
            RectTransform view = View;
            vmin = view.rect.min; vmax = view.rect.max;
            cmin = vmin; cmax = vmax;
            if (content == null) return;
            Vector3[] corners = new Vector3[4];
            content.GetWorldCorners(corners);
            cmin = new Vector2(float.MaxValue, float.MaxValue); cmax = -cmin;
            foreach (Vector3 w in corners)
            {
                Vector2 p = view.InverseTransformPoint(w);
                cmin = new Vector2(Mathf.Min(cmin.x, p.x), Mathf.Min(cmin.y, p.y));
                cmax = new Vector2(Mathf.Max(cmax.x, p.x), Mathf.Max(cmax.y, p.y));
            }
            for (int i = 0; i < 2; i++)
            {
                float excess = (vmax[i] - vmin[i]) - (cmax[i] - cmin[i]);
                if (excess > 0) { cmin[i] -= excess * content.pivot[i]; cmax[i] += excess * (1 - content.pivot[i]); }
            }
        }

        // How far the content, moved by delta, must move back to cover the view on the axes that scroll.
        Vector2 Offset(Vector2 delta)
        {
            Vector2 off = Vector2.zero, vmin, vmax, cmin, cmax;
            if (movementType == MovementType.Unrestricted || content == null) return off;
            Bounds(out vmin, out vmax, out cmin, out cmax);
            for (int i = 0; i < 2; i++)
            {
                if (!(i == 0 ? horizontal : vertical)) continue;
                float lo = cmin[i] + delta[i], hi = cmax[i] + delta[i];
                if (lo > vmin[i] + 0.001f) off[i] = vmin[i] - lo;
                else if (hi < vmax[i] - 0.001f) off[i] = vmax[i] - hi;
            }
            return off;
        }

        void SetPosition(Vector2 p)
        {
            Vector2 now = content.anchoredPosition;
            if (!horizontal) p.x = now.x;
            if (!vertical) p.y = now.y;
            if (p != now) content.anchoredPosition = p;
        }

        static float Rubber(float over, float view) { return (1 - 1 / (Mathf.Abs(over) * 0.55f / view + 1)) * view * Mathf.Sign(over); }

        /// <summary>
        /// Any pointer button starts a drag here; Unity's ScrollRect starts one only for the left
        /// button.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (!IsActive() || content == null) return;
            velocity = Vector2.zero;
            _cursorStart = Local(eventData.position);
            _contentStart = content.anchoredPosition;
            _dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!_dragging || !IsActive() || content == null) return;
            Vector2 p = _contentStart + Local(eventData.position) - _cursorStart;
            Vector2 off = Offset(p - content.anchoredPosition);
            p += off;
            if (movementType == MovementType.Elastic)
            {
                Vector2 vmin, vmax, cmin, cmax;
                Bounds(out vmin, out vmax, out cmin, out cmax);
                for (int i = 0; i < 2; i++) if (off[i] != 0) p[i] -= Rubber(off[i], vmax[i] - vmin[i]);
            }
            SetPosition(p);
        }

        public virtual void OnEndDrag(PointerEventData eventData) { _dragging = false; }

        void OnDisable() { _dragging = false; velocity = Vector2.zero; }

        void LateUpdate()
        {
            if (content == null) return;
            float dt = Time.unscaledDeltaTime;
            Vector2 off = Offset(Vector2.zero);
            if (!_dragging && (off != Vector2.zero || velocity != Vector2.zero))
            {
                Vector2 p = content.anchoredPosition, v = velocity;
                for (int i = 0; i < 2; i++)
                {
                    if (movementType == MovementType.Elastic && off[i] != 0)
                    {
                        float s = v[i];
                        p[i] = Mathf.SmoothDamp(p[i], p[i] + off[i], ref s, elasticity, float.PositiveInfinity, dt);
                        v[i] = Mathf.Abs(s) < 1 ? 0 : s;
                    }
                    else if (inertia)
                    {
                        v[i] *= Mathf.Pow(decelerationRate, dt);
                        if (Mathf.Abs(v[i]) < 1) v[i] = 0;
                        p[i] += v[i] * dt;
                    }
                    else v[i] = 0;
                }
                velocity = v;
                if (movementType == MovementType.Clamped) p += Offset(p - content.anchoredPosition);
                SetPosition(p);
            }
            if (_dragging && inertia) velocity = Vector2.Lerp(velocity, (content.anchoredPosition - _prevPos) / dt, dt * 10);
            if (content.anchoredPosition != _prevPos || content.rect.size != _prevSize)
            {
                _prevPos = content.anchoredPosition;
                _prevSize = content.rect.size;
                onValueChanged.Invoke(normalizedPosition);
            }
        }
    }
}
