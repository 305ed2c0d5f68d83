// Stand-in for Unity's player loop: object registry, messages (Awake/OnEnable/Start/Update/LateUpdate/FixedUpdate/OnGUI/OnDestroy),
// coroutines, end-of-frame destruction and the fixed simulated clock. The player program drives it with Engine.Frame().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        static readonly HashSet<MonoBehaviour> _started = new HashSet<MonoBehaviour>();
        static readonly HashSet<MonoBehaviour> _awoken = new HashSet<MonoBehaviour>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<float, Object>> _destroyQueue = new List<KeyValuePair<float, Object>>();
        static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
        static float _fixedAccum;
        internal static bool BuildingAsset;

        /// <summary>Hooks for the other stand-in modules: run once a frame after Update (tweens), and each fixed step (physics).</summary>
        public static event Action OnUpdate;
        public static event Action OnFixedStep;
        public static event Action OnEndFrame;

        internal static void Register(GameObject go) { _objects.Add(go); }
        internal static IEnumerable<GameObject> SceneObjects() { return _objects.Where(g => !g._destroyed && !g._isAsset).ToList(); }
        public static IEnumerable<GameObject> RootObjects() { return SceneObjects().Where(g => g.transform.parent == null); }

        /// <summary>Builds asset templates (prefabs): their components don't run until instantiated.</summary>
        public static T AsAsset<T>(Func<T> build)
        {
            bool was = BuildingAsset; BuildingAsset = true;
            try { return build(); } finally { BuildingAsset = was; }
        }

        internal static MethodInfo FindMethod(Type t, string name)
        {
            string key = t.FullName + "::" + name;
            MethodInfo m;
            if (_methods.TryGetValue(key, out m)) return m;
            for (Type x = t; x != null && m == null; x = x.BaseType)
                m = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(mi => mi.Name == name && mi.GetParameters().Length <= 1).OrderBy(mi => mi.GetParameters().Length).FirstOrDefault();
            _methods[key] = m;
            return m;
        }

        internal static object Call(object target, string method, object arg)
        {
            MethodInfo m = FindMethod(target.GetType(), method);
            if (m == null) return null;
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static void ComponentAdded(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            _behaviours.Add(mb);
            if (c.gameObject.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (_awoken.Add(mb)) Call(mb, "Awake", null);
            if (!mb._destroyed && mb.isActiveAndEnabled) Call(mb, "OnEnable", null);
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            foreach (Transform t in go.transform.SelfAndDescendants(true).ToList())
            {
                if (t != go.transform && !t.gameObject.activeSelf) continue;
                foreach (Component c in t.gameObject._components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb._destroyed) continue;
                    if (nowActive) { if (!_awoken.Contains(mb) || mb.enabled) Wake(mb); }
                    else
                    {
                        if (mb.enabled) Call(mb, "OnDisable", null);
                        StopCoroutines(mb, x => true);
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            if (!(b is MonoBehaviour)) return;
            if (enabled) Wake((MonoBehaviour)b); else Call(b, "OnDisable", null);
        }

        internal static void ScheduleDestroy(Object o, float delay)
        {
            _destroyQueue.Add(new KeyValuePair<float, Object>(Time.time + delay, o));
        }

        internal static void DestroyNow(Object o)
        {
            if (o._destroyed) return;
            if (o is GameObject) { o.OnDestroyNow(); return; }
            Component c = o as Component;
            if (c != null) { DestroyComponent(c, c.gameObject.activeInHierarchy); return; }
            o.OnDestroyNow();
        }

        internal static void DestroyComponent(Component c, bool active)
        {
            if (c is Transform && !c.gameObject._destroyed) { DestroyNow(c.gameObject); return; }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                if (active && mb.enabled) Call(mb, "OnDisable", null);
                if (_awoken.Contains(mb)) Call(mb, "OnDestroy", null);
                StopCoroutines(mb, x => true);
                _behaviours.Remove(mb); _awoken.Remove(mb); _started.Remove(mb);
            }
            if (!(c is Transform)) c.gameObject._components.Remove(c);
            c._destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine(owner, routine);
            // Runs at once up to its first yield, as Unity does.
            if (c.Step()) _coroutines.Add(c);
            return c;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in _coroutines.Where(c => c.owner == owner && which(c)).ToList()) c.stopped = true;
        }

        static List<MonoBehaviour> Live() { return _behaviours.Where(b => !b._destroyed && b.isActiveAndEnabled).ToList(); }

        /// <summary>Sends a message such as OnApplicationPause(true) to every active behaviour.</summary>
        public static void Broadcast(string method, object arg)
        {
            foreach (MonoBehaviour mb in Live()) if (!mb._destroyed) Call(mb, method, arg);
        }

        /// <summary>Runs one frame of the player loop and advances the clock by one frame.</summary>
        public static void Frame()
        {
            foreach (MonoBehaviour mb in Live())
                if (!mb._destroyed && mb.isActiveAndEnabled && _started.Add(mb)) Call(mb, "Start", null);

            _fixedAccum += FrameTime * Time.timeScale;
            while (_fixedAccum >= Time.fixedDeltaTime)
            {
                _fixedAccum -= Time.fixedDeltaTime;
                Time._inFixed = true;
                foreach (MonoBehaviour mb in Live()) if (!mb._destroyed && _started.Contains(mb)) Call(mb, "FixedUpdate", null);
                if (OnFixedStep != null) OnFixedStep();
                Time._inFixed = false;
            }

            foreach (MonoBehaviour mb in Live()) if (!mb._destroyed && mb.isActiveAndEnabled && _started.Contains(mb)) Call(mb, "Update", null);

            foreach (Coroutine c in _coroutines.ToList())
                if (!c.Waiting(false) && !c.Step()) _coroutines.Remove(c);
            _coroutines.RemoveAll(c => c.done);

            if (OnUpdate != null) OnUpdate();

            foreach (MonoBehaviour mb in Live()) if (!mb._destroyed && _started.Contains(mb)) Call(mb, "LateUpdate", null);
            // OnGUI runs once a frame in this stub. Unity calls it at least twice a frame, once
            // for the layout event and once for the repaint event, plus once more for each input
            // event.
            foreach (MonoBehaviour mb in Live()) if (!mb._destroyed && _started.Contains(mb)) Call(mb, "OnGUI", null);

            if (OnEndFrame != null) OnEndFrame();

            foreach (KeyValuePair<float, Object> d in _destroyQueue.Where(d => d.Key <= Time.time).ToList())
            {
                _destroyQueue.Remove(d);
                DestroyNow(d.Value);
            }
            _objects.RemoveAll(g => g._destroyed);
            Time.Advance(FrameTime);
        }
    }

    public class YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal bool stopped, done;
        internal object Current;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; _stack.Push(routine); }

        /// <summary>
        /// The endOfFrame argument is ignored. In this stub, any yielded value other than an
        /// IEnumerator, AsyncOperation or Coroutine resumes on the next frame after Update. In
        /// Unity, WaitForFixedUpdate resumes after the fixed step and WaitForEndOfFrame resumes
        /// after rendering.
        /// </summary>
        internal bool Waiting(bool endOfFrame)
        {
            if (stopped || !owner || !owner.gameObject.activeInHierarchy) { done = true; return false; }
            object y = Current;
            if (y is AsyncOperation) return !((AsyncOperation)y).isDone;
            if (y is Coroutine) return !((Coroutine)y).done;
            return false;
        }

        /// <summary>Resumes the routine; false once it ends or is stopped.</summary>
        internal bool Step()
        {
            while (true)
            {
                if (stopped || !owner || !owner.gameObject.activeInHierarchy || _stack.Count == 0) { done = true; return false; }
                IEnumerator top = _stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); done = true; return false; }
                if (!more) { _stack.Pop(); Current = null; if (_stack.Count == 0) { done = true; return false; } continue; }
                object y = top.Current;
                if (y is IEnumerator) { _stack.Push((IEnumerator)y); continue; }
                Current = y;
                return true;
            }
        }
    }

    public static class Time
    {
        static float _time, _unscaled, _timeScale = 1f;
        internal static bool _inFixed;
        public static int frameCount { get; private set; }
        public static float timeScale { get { return _timeScale; } set { _timeScale = Math.Max(0, value); } }
        /// <summary>
        /// In this stub deltaTime is always FrameTime times timeScale, or fixedDeltaTime during a
        /// fixed step. In Unity it follows the real length of each frame and is capped by
        /// maximumDeltaTime.
        /// </summary>
        public static float deltaTime { get { return _inFixed ? fixedDeltaTime : Engine.FrameTime * _timeScale; } }
        /// <summary>
        /// This stub always gives 1/60 here. Unity measures the real time each frame took.
        /// </summary>
        public static float unscaledDeltaTime { get { return Engine.FrameTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time { get { return _time; } }
        public static float unscaledTime { get { return _unscaled; } }
        internal static void Advance(float dt)
        {
            _time += dt * _timeScale; _unscaled += dt; frameCount++;
        }
    }
}
