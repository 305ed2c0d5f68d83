// Stand-in for Unity's rendering, animation, audio and video modules: Camera (orthographic screen/world mapping), renderers, particles,
// placeholder Sprite/Texture/Material/Shader, GUI, Animator/Animation (states finish after their clip's length), AudioSource,
// VideoPlayer (fires loopPointReached after the clip's length on the stand-in clock).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Depth = 3 }
    public enum SpriteDrawMode { Simple, Tiled }
    public enum TextureFormat { ARGB32 = 5 }
    public enum AnimatorUpdateMode { Normal, UnscaledTime }

    public sealed class Camera : Behaviour
    {
        public bool orthographic, useOcclusionCulling = true, allowHDR = true, allowMSAA = true, allowDynamicResolution;
        public float orthographicSize = 5f, nearClipPlane = 0.3f, farClipPlane = 1000f, depth;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0);
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>Orthographic mapping: the screen (0..width, 0..height) spans 2*orthographicSize in height around the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            // Always maps orthographically, ignoring both the orthographic flag and the camera's
            // viewport rect; Unity projects with perspective when orthographic is false.
            Vector3 l = transform.rotation.inverse * (p - transform.position);
            return new Vector3((l.x / (orthographicSize * aspect) * 0.5f + 0.5f) * Screen.width, (l.y / orthographicSize * 0.5f + 0.5f) * Screen.height, l.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            Vector3 l = new Vector3((s.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect, (s.y / Screen.height - 0.5f) * 2 * orthographicSize, s.z);
            return transform.position + transform.rotation * l;
        }
    }

    public class Renderer : Behaviour
    {
        public Material sharedMaterial = new Material(Shader.Find("Sprites/Default"));
        internal virtual Vector2 LocalSize { get { return Vector2.zero; } }
        /// <summary>
        /// The box is centred on the transform's position and ignores rotation. Its size comes from
        /// LocalSize, which is zero for a plain Renderer and the size field for a SpriteRenderer
        /// even in Simple mode. Unity derives bounds from the rendered geometry.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.Scale(LocalSize, transform.lossyScale)); } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Vector2 size = Vector2.one;
        public SpriteDrawMode drawMode;
        internal override Vector2 LocalSize { get { return size; } }
    }

    public sealed class LineRenderer : Renderer
    {
        public int positionCount = 2;
        Vector3[] _positions = new Vector3[0];
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positionCount) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            if (_positions.Length < positionCount) Array.Resize(ref _positions, positionCount);
            _positions[index] = position;
        }
    }

    public sealed class ParticleSystem : Component
    {
        bool _unscaled;
        public MainModule main { get { return new MainModule(this); } }
        public struct MainModule
        {
            readonly ParticleSystem _system;
            internal MainModule(ParticleSystem system) { _system = system; }
            public bool useUnscaledTime { get { return _system._unscaled; } set { _system._unscaled = value; } }
        }
    }

    public sealed class Sprite : Object
    {
        public Rect rect;
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> _builtIn = new Dictionary<string, Shader>();
        public static Shader Find(string name)
        {
            Shader s;
            // Any name yields a shader, which is created on first request and then cached; Unity's
            // Shader.Find returns null for a name it cannot find.
            if (!_builtIn.TryGetValue(name, out s)) _builtIn[name] = s = new Shader { name = name };
            return s;
        }
        public static void WarmupAllShaders() { }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        readonly HashSet<string> _keywords = new HashSet<string>();
        public Shader shader;
        public int renderQueue = -1;
        public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }
        public void SetInt(string property, int value) { _values[property] = value; }
        public void SetTexture(string property, Texture value) { _values[property] = value; }
        public void EnableKeyword(string keyword) { _keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { _keywords.Remove(keyword); }
    }

    public sealed class GUIStyleState
    {
        public Texture2D background;
        public Color textColor;
    }

    public sealed class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
    }

    public static class GUI
    {
        /// <summary>Immediate-mode label: the stand-in has no screen to draw on.</summary>
        public static void Label(Rect position, string text, GUIStyle style) { }
    }

    public sealed class AnimationClip : Object
    {
        internal const float DefaultLength = 0.1f;
        public float length = DefaultLength;
    }

    /// <summary>A controller placeholder: its states are its clips by name (any state when it lists none).</summary>
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
        internal float Length(string state)
        {
            AnimationClip c = animationClips.FirstOrDefault(a => a != null && a.name == state);
            return c != null && c.length > 0 ? c.length : AnimationClip.DefaultLength;
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string _name;
        readonly float _time;
        internal AnimatorStateInfo(string name, float time) { _name = name; _time = time; }
        public float normalizedTime { get { return _time; } }
        /// <summary>
        /// Compares against the exact string given to Play; Unity's IsName also accepts the
        /// layer-qualified form, a layer name, a dot and then the state name.
        /// </summary>
        public bool IsName(string name) { return _name != null && _name == name; }
    }

    public sealed class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public AnimatorUpdateMode updateMode;
        readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        string _state;
        float _start, _startNormalized;

        float Now { get { return updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time; } }
        float Length { get { return runtimeAnimatorController == null ? AnimationClip.DefaultLength : runtimeAnimatorController.Length(_state); } }

        public static int StringToHash(string name)
        {
            int h = 0;
            foreach (char c in name) h = unchecked(h * 31 + c);
            return h;
        }
        public bool HasState(int layerIndex, int stateID)
        {
            RuntimeAnimatorController c = runtimeAnimatorController;
            // The layer index is ignored, and a controller that lists no clips reports every state
            // as present; Unity looks the hash up in the given layer's state machine.
            return c != null && (c.animationClips.Length == 0 || c.animationClips.Any(a => a != null && StringToHash(a.name) == stateID));
        }
        /// <summary>Without a normalizedTime, a state already playing keeps playing; otherwise it starts at that point.</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            bool keep = float.IsNegativeInfinity(normalizedTime);
            if (keep && stateName == _state) return;
            _state = stateName;
            _start = Now;
            _startNormalized = keep ? 0 : normalizedTime;
        }
        /// <summary>
        /// Switches at once and restarts the state at normalized time 0 even when it is already
        /// playing, ignoring the duration; Unity blends into the state over the transition.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) { Play(stateName, -1, 0); }
        /// <summary>
        /// Parameters are only stored and nothing reads them, so no transitions follow; Unity's
        /// controller uses them to drive transitions.
        /// </summary>
        public void SetInteger(string name, int value) { _parameters[name] = value; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(_state, _state == null ? 0 : _startNormalized + (Now - _start) / Length);
        }
    }

    /// <summary>Legacy Animation: Play runs the default clip, which plays for its length on the scaled clock.</summary>
    public sealed class Animation : Behaviour
    {
        public AnimationClip clip;
        bool _playing;
        float _start;
        float Length { get { return clip != null && clip.length > 0 ? clip.length : AnimationClip.DefaultLength; } }
        public bool isPlaying { get { return _playing && isActiveAndEnabled && Time.time - _start < Length; } }
        /// <summary>
        /// Returns true even when no clip is set; Unity returns false when there is nothing to
        /// play.
        /// </summary>
        public bool Play() { _playing = true; _start = Time.time; return true; }
        public void Stop() { _playing = false; }
    }

    public sealed class AudioClip : Object
    {
        AudioClip() { }
        public float length { get; private set; }
    }

    public sealed class AudioListener : Behaviour { }

    /// <summary>Plays on the unscaled clock.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        float _pitch = 1f, _offset, _start;
        bool _playing, _paused;

        float Elapsed { get { return _offset + (_paused ? 0 : (Time.unscaledTime - _start) * _pitch); } }
        float ClipLength { get { return clip == null ? 0 : clip.length; } }
        bool Ended { get { return !loop && Elapsed >= ClipLength; } }

        public float pitch { get { return _pitch; } set { _offset = Elapsed; _start = Time.unscaledTime; _pitch = value; } }
        public bool isPlaying { get { return _playing && !_paused && isActiveAndEnabled && clip != null && !Ended; } }
        public float time
        {
            get { return !_playing || Ended ? 0 : loop && ClipLength > 0 ? Elapsed % ClipLength : Elapsed; }
            set { _offset = value; _start = Time.unscaledTime; }
        }
        public void Play()
        {
            _playing = true; _paused = false; _offset = 0; _start = Time.unscaledTime;
        }
        public void Pause() { if (!_playing || _paused) return; _offset = Elapsed; _paused = true; }
        public void UnPause() { if (!_paused) return; _paused = false; _start = Time.unscaledTime; }
        public void Stop() { _playing = false; _paused = false; _offset = 0; }
    }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode { Zero = 0, One = 1, SrcAlpha = 5, OneMinusSrcAlpha = 10 }
}

namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        VideoClip() { }
        public uint width { get; private set; }
        public uint height { get; private set; }
        public double length { get; private set; }
    }

    /// <summary>Plays when enabled (playOnAwake) on the unscaled clock and fires loopPointReached at the clip's end.</summary>
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        static readonly List<VideoPlayer> _all = new List<VideoPlayer>();
        static VideoPlayer() { Engine.OnUpdate += Tick; }
        public VideoPlayer() { _all.Add(this); }

        public VideoClip clip;
        public bool playOnAwake = true, isLooping;
        public event EventHandler loopPointReached;
        bool _playing, _awake;
        double _time;

        public void Play() { _playing = true; }
        public void Stop() { _playing = false; _time = 0; }

        static void Tick()
        {
            _all.RemoveAll(v => v._destroyed);
            foreach (VideoPlayer v in _all.ToList())
            {
                if (!v.isActiveAndEnabled) { if (v._awake) v.Stop(); v._awake = false; continue; }
                if (!v._awake) { v._awake = true; if (v.playOnAwake) v.Play(); continue; }
                if (!v._playing || v.clip == null) continue;
                v._time += Time.unscaledDeltaTime;
                double length = v.clip.length;
                if (v._time < length) continue;
                if (v.isLooping) v._time -= length; else v.Stop();
                if (v.loopPointReached != null) v.loopPointReached(v);
            }
        }
    }
}
