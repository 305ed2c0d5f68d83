// Stand-in for Unity's scene management and AsyncOperation: scenes load empty (engine scenes are not written); a single-mode load
// destroys the objects of the scenes it replaces, except those kept with DontDestroyOnLoad.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal float _progress;
        internal bool _done;
        public bool allowSceneActivation = true;
        public int priority;
        public virtual bool isDone { get { return _done; } }
        public virtual float progress { get { return _done ? 1f : _progress; } }
        public event Action<AsyncOperation> completed;
        internal void Complete() { _done = true; _progress = 1f; if (completed != null) completed(this); }
        /// <summary>Completes the operation after the given number of frames, as a load would.</summary>
        internal void CompleteAfter(int frames, Action work = null)
        {
            Action tick = null;
            tick = () =>
            {
                if (--frames > 0) { _progress = Math.Min(0.9f, _progress + 0.3f); return; }
                if (!allowSceneActivation) { _progress = 0.9f; return; }
                Engine.OnUpdate -= tick;
                if (work != null) work();
                Complete();
            };
            Engine.OnUpdate += tick;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal static readonly Scene DontDestroy = new Scene("DontDestroyOnLoad", "", -1);
        readonly string _name, _path;
        readonly int _handle;
        internal Scene(string name, string path, int handle) { _name = name; _path = path; _handle = handle; }
        public string name { get { return _name; } }
        public string path { get { return _path; } }
        public int buildIndex { get { return _handle; } }
        public int handle { get { return _handle; } }
        public bool isLoaded { get { return _name != null && SceneManager._loaded.Contains(this); } }
        public bool IsValid() { return _name != null; }
        public GameObject[] GetRootGameObjects() { Scene me = this; return Engine.RootObjects().Where(g => g._scene == me).ToArray(); }
        public static bool operator ==(Scene a, Scene b) { return a._handle == b._handle && a._name == b._name; }
        public static bool operator !=(Scene a, Scene b) { return !(a == b); }
        public override bool Equals(object o) { return o is Scene && this == (Scene)o; }
        public override int GetHashCode() { return _handle; }
    }

    public static class SceneManager
    {
        internal static readonly List<Scene> _loaded = new List<Scene> { new Scene("Launch", "Assets/Launch.unity", 0) };
        static Scene _active = _loaded[0];
        static int _next = 1;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;
        public static int sceneCount { get { return _loaded.Count; } }
        public static Scene GetActiveScene() { return _active; }
        public static bool SetActiveScene(Scene s) { if (!s.isLoaded) return false; Scene old = _active; _active = s; if (activeSceneChanged != null) activeSceneChanged(old, s); return true; }
        public static Scene GetSceneByName(string n) { return _loaded.FirstOrDefault(s => s.name == n || s.path == n); }
        public static Scene GetSceneAt(int i) { return _loaded[i]; }

        static string NameOf(string path) { string n = path.Replace('\\', '/'); n = n.Substring(n.LastIndexOf('/') + 1); return n.EndsWith(".unity") ? n.Substring(0, n.Length - 6) : n; }

        static void DoLoad(string path, LoadSceneMode mode)
        {
            Scene s = new Scene(NameOf(path), path, _next++);
            if (mode == LoadSceneMode.Single)
            {
                foreach (Scene old in _loaded.ToList())
                {
                    foreach (GameObject g in old.GetRootGameObjects()) Object.DestroyImmediate(g);
                    _loaded.Remove(old);
                    if (sceneUnloaded != null) sceneUnloaded(old);
                }
            }
            _loaded.Add(s);
            if (mode == LoadSceneMode.Single) SetActiveScene(s);
            if (sceneLoaded != null) sceneLoaded(s, mode);
        }
        public static void LoadScene(string path, LoadSceneMode mode = LoadSceneMode.Single) { DoLoad(path, mode); }
        public static void LoadScene(int index, LoadSceneMode mode = LoadSceneMode.Single) { DoLoad("Scene" + index, mode); }
        public static AsyncOperation LoadSceneAsync(string path, LoadSceneMode mode = LoadSceneMode.Single)
        {
            AsyncOperation op = new AsyncOperation();
            op.CompleteAfter(3, () => DoLoad(path, mode));
            return op;
        }
        public static AsyncOperation LoadSceneAsync(int index, LoadSceneMode mode = LoadSceneMode.Single) { return LoadSceneAsync("Scene" + index, mode); }
        public static AsyncOperation UnloadSceneAsync(string path)
        {
            AsyncOperation op = new AsyncOperation();
            op.CompleteAfter(1, () =>
            {
                Scene s = GetSceneByName(path);
                if (!s.IsValid()) s = GetSceneByName(NameOf(path));
                foreach (GameObject g in s.GetRootGameObjects()) Object.DestroyImmediate(g);
                _loaded.Remove(s);
                if (sceneUnloaded != null) sceneUnloaded(s);
            });
            return op;
        }
    }
}
