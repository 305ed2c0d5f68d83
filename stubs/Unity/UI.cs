// Stand-in for Unity's UI drawing side: Canvas (sizes a screen-space canvas to the screen through its CanvasScaler), CanvasGroup,
// Graphic/Text/Image holding their values (meshes rebuilt at the end of a frame so mesh effects run), GraphicRaycaster.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] RenderMode _renderMode;
        public Camera worldCamera;
        public bool pixelPerfect;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        internal float _scale = 1;

        static Canvas() { Engine.OnEndFrame += WillRender; }

        public RenderMode renderMode { get { return _renderMode; } set { _renderMode = value; Fit(); } }
        internal bool IsScreenRoot { get { return _renderMode != RenderMode.WorldSpace && (transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null); } }

        // A screen-space root canvas covers the screen: its rect is the screen size divided by the scale factor.
        internal void Fit()
        {
            if (gameObject == null || !IsScreenRoot) return;
            CanvasScaler s = GetComponent<CanvasScaler>();
            _scale = s != null && s.enabled ? s.Factor() : 1;
            RectTransform rt = (RectTransform)transform;
            rt.anchorMin = rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(Screen.width, Screen.height) / _scale;
        }

        internal static Canvas RootOf(Transform t)
        {
            Canvas root = null;
            for (; t != null; t = t.parent) { Canvas c = t.GetComponent<Canvas>(); if (c != null) root = c; }
            return root;
        }
        internal Vector3 ScreenToWorld(Vector2 sp)
        {
            // Maps the same way as for an overlay canvas even in ScreenSpaceCamera mode, with no
            // camera or plane distance; Unity places such a canvas in front of its camera.
            return transform.TransformPoint((sp - new Vector2(Screen.width, Screen.height) / 2) / _scale);
        }
        internal Vector2 WorldToScreen(Vector3 wp)
        {
            return (Vector2)transform.InverseTransformPoint(wp) * _scale + new Vector2(Screen.width, Screen.height) / 2;
        }

        static void WillRender()
        {
            foreach (Canvas c in FindObjectsOfType<Canvas>()) c.Fit();
            Graphic.RebuildDirty();
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;

        // Whether the groups above t (nearest first, up to one that ignores its parents) all pass the test.
        internal static bool Allow(Transform t, Func<CanvasGroup, bool> test)
        {
            for (; t != null; t = t.parent)
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!test(g)) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        readonly List<Vector3> _positions = new List<Vector3>();
        readonly List<Color32> _colors = new List<Color32>();
        readonly List<Vector2> _uv0 = new List<Vector2>();
        readonly List<int> _indices = new List<int>();
        public int currentVertCount { get { return _positions.Count; } }
        public void Clear() { _positions.Clear(); _colors.Clear(); _uv0.Clear(); _indices.Clear(); }
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0) { _positions.Add(position); _colors.Add(color); _uv0.Add(uv0); }
        public void AddTriangle(int a, int b, int c)
        {
            if (Math.Max(a, Math.Max(b, c)) >= currentVertCount) throw new ArgumentOutOfRangeException("idx", "triangle index past the vertices added");
            _indices.Add(a); _indices.Add(b); _indices.Add(c);
        }
    }

    public abstract class Graphic : UIBehaviour
    {
        static readonly List<Graphic> Dirty = new List<Graphic>();
        [SerializeField] Color _color = Color.white;
        public bool raycastTarget = true;

        public virtual Color color { get { return _color; } set { if (_color != value) { _color = value; SetVerticesDirty(); } } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public virtual void SetAllDirty() { SetMaterialDirty(); SetVerticesDirty(); }
        public virtual void SetVerticesDirty() { if (!Dirty.Contains(this)) Dirty.Add(this); }
        public virtual void SetMaterialDirty() { }
        protected virtual void OnEnable() { SetAllDirty(); }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            // Text and Image do not override this, so every graphic yields one quad over its rect,
            // with no glyphs, sprite UVs or fill cut as Unity builds; mesh effects therefore only
            // ever see this quad.
            Rect r = rectTransform.rect;
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), color, new Vector2(0, 0));
            vh.AddVert(new Vector3(r.xMin, r.yMax), color, new Vector2(0, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMax), color, new Vector2(1, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMin), color, new Vector2(1, 0));
            vh.AddTriangle(0, 1, 2); vh.AddTriangle(2, 3, 0);
        }

        // Canvas update: a dirty graphic under a canvas rebuilds its mesh, then the mesh effects on its object modify it.
        internal static void RebuildDirty()
        {
            Graphic[] dirty = Dirty.ToArray();
            Dirty.Clear();
            foreach (Graphic g in dirty)
            {
                if (!g || !g.IsActive() || g.GetComponentInParent<Canvas>() == null) continue;
                VertexHelper vh = new VertexHelper();
                try
                {
                    g.OnPopulateMesh(vh);
                    foreach (BaseMeshEffect e in g.GetComponents<BaseMeshEffect>()) if (e.IsActive()) e.ModifyMesh(vh);
                }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }

        internal bool Hit(Vector3 world)
        {
            RectTransform rt = rectTransform;
            if (rt == null || rt.lossyScale.x == 0 || rt.lossyScale.y == 0) return false;
            // Tests only the rect and the CanvasGroup blocksRaycasts flags; the masks and raycast
            // filters, such as sprite alpha hit testing, that Unity also consults are not checked.
            return rt.rect.Contains((Vector2)rt.InverseTransformPoint(world)) && CanvasGroup.Allow(transform, g => g.blocksRaycasts);
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] string _text = "";
        [SerializeField] int _fontSize = 14;
        public virtual string text { get { return _text; } set { value = value ?? ""; if (_text != value) { _text = value; SetVerticesDirty(); } } }
        public int fontSize { get { return _fontSize; } set { if (_fontSize != value) { _fontSize = value; SetVerticesDirty(); } } }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite _sprite;
        [SerializeField] float _fillAmount = 1;
        public Sprite sprite { get { return _sprite; } set { if (_sprite != value) { _sprite = value; SetAllDirty(); } } }
        public float fillAmount { get { return _fillAmount; } set { value = Mathf.Clamp01(value); if (_fillAmount != value) { _fillAmount = value; SetVerticesDirty(); } } }
        public void SetNativeSize()
        {
            if (_sprite == null) return;
            RectTransform rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            // Takes the sprite rect in pixels with no pixels-per-unit scaling; Unity divides by
            // the sprite's pixelsPerUnit relative to the canvas reference.
            rt.sizeDelta = new Vector2(_sprite.rect.width, _sprite.rect.height);
            SetVerticesDirty();
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
        [SerializeField] ScaleMode _uiScaleMode;
        [SerializeField] ScreenMatchMode _screenMatchMode;
        [SerializeField] Vector2 _referenceResolution = new Vector2(800, 600);
        [SerializeField] float _matchWidthOrHeight;
        [SerializeField] float _scaleFactor = 1;
        public float referencePixelsPerUnit = 100;
        public float dynamicPixelsPerUnit = 1;

        public ScaleMode uiScaleMode { get { return _uiScaleMode; } set { _uiScaleMode = value; Refit(); } }
        public Vector2 referenceResolution { get { return _referenceResolution; } set { _referenceResolution = value; Refit(); } }
        public float matchWidthOrHeight { get { return _matchWidthOrHeight; } set { _matchWidthOrHeight = value; Refit(); } }

        void OnEnable() { Refit(); }
        void OnDisable() { Refit(); }
        void Refit() { Canvas c = GetComponent<Canvas>(); if (c != null) c.Fit(); }

        internal float Factor()
        {
            // Uses Screen.dpi over 72, with no fallback DPI when Screen.dpi is 0 and no choice of
            // physical unit; Unity's scaler applies both.
            if (_uiScaleMode == ScaleMode.ConstantPhysicalSize) return Screen.dpi / 72f;
            if (_uiScaleMode == ScaleMode.ConstantPixelSize) return _scaleFactor;
            float w = Screen.width / _referenceResolution.x, h = Screen.height / _referenceResolution.y;
            if (_screenMatchMode == ScreenMatchMode.Expand) return Mathf.Min(w, h);
            if (_screenMatchMode == ScreenMatchMode.Shrink) return Mathf.Max(w, h);
            double lw = Math.Log(w, 2), lh = Math.Log(h, 2);
            return (float)Math.Pow(2, lw + (lh - lw) * Mathf.Clamp01(_matchWidthOrHeight));
        }
    }

    public class GraphicRaycaster : UIBehaviour
    {
        // The graphics of this canvas under a screen point, topmost first (the last drawn in hierarchy order).
        internal IEnumerable<Graphic> Raycast(Vector2 sp)
        {
            Canvas canvas = GetComponent<Canvas>();
            // Only screen-root canvases are hit; Unity's raycaster also handles world-space
            // canvases through their event camera.
            if (!IsActive() || canvas == null || !canvas.isActiveAndEnabled || !canvas.IsScreenRoot) return new Graphic[0];
            canvas.Fit();
            Vector3 world = canvas.ScreenToWorld(sp);
            return canvas.GetComponentsInChildren<Graphic>()
                .Where(g => g.raycastTarget && g.IsActive() && g.Hit(world)).Reverse();
        }
    }
}
