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
        public virtual bool isDone { get { return _done; } }
        public virtual float progress { get { return _done ? 1f : _progress; } }
        internal void Complete() { _done = true; _progress = 1f; }
        /// <summary>Completes the operation after the given number of frames, as a load would.</summary>
        internal void CompleteAfter(int frames, Action work = null)
        {
            Action tick = null;
            tick = () =>
            {
                if (--frames > 0) { _progress = Math.Min(0.9f, _progress + 0.3f); return; }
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
    public struct Scene
    {
        internal static readonly Scene DontDestroy = new Scene("DontDestroyOnLoad", -1);
        readonly string _name;
        readonly int _handle;
        internal Scene(string name, int handle) { _name = name; _handle = handle; }
        public string name { get { return _name; } }
        public bool isLoaded { get { return _name != null && SceneManager._loaded.Contains(this); } }
        public GameObject[] GetRootGameObjects() { Scene me = this; return Engine.RootObjects().Where(g => g._scene == me).ToArray(); }
        public static bool operator ==(Scene a, Scene b) { return a._handle == b._handle && a._name == b._name; }
        public static bool operator !=(Scene a, Scene b) { return !(a == b); }
        public override bool Equals(object o) { return o is Scene && this == (Scene)o; }
        public override int GetHashCode() { return _handle; }
    }

    public static class SceneManager
    {
        internal static readonly List<Scene> _loaded = new List<Scene> { new Scene("Launch", 0) };
        static Scene _active = _loaded[0];
        static int _next = 1;
        public static Scene GetActiveScene() { return _active; }
        public static bool SetActiveScene(Scene s) { if (!s.isLoaded) return false; _active = s; return true; }

        static string NameOf(string path) { string n = path.Replace('\\', '/'); n = n.Substring(n.LastIndexOf('/') + 1); return n.EndsWith(".unity") ? n.Substring(0, n.Length - 6) : n; }

        static void DoLoad(string path)
        {
            Scene s = new Scene(NameOf(path), _next++);
            foreach (Scene old in _loaded.ToList())
            {
                foreach (GameObject g in old.GetRootGameObjects()) Object.DestroyImmediate(g);
                _loaded.Remove(old);
            }
            _loaded.Add(s);
            SetActiveScene(s);
        }
        public static AsyncOperation LoadSceneAsync(string path)
        {
            AsyncOperation op = new AsyncOperation();
            // Completes on the third engine update after this call, with progress at 0.3 and then
            // 0.6 on the updates before that. The new scene holds no objects. There is no
            // allowSceneActivation to hold the load at 0.9, as Unity allows.
            op.CompleteAfter(3, () => DoLoad(path));
            return op;
        }
    }
}
