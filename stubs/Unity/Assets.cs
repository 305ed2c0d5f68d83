// Stand-in for Unity's asset bundles, AssetBundleManifest, Resources and Caching. A bundle is the stand-in's own JSON format
// (see AssetLoader); Caching keeps downloaded bundle versions as real files under Application.persistentDataPath/UnityCache.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        internal static readonly List<AssetBundle> Loaded = new List<AssetBundle>();
        readonly JObject[] _assets;
        readonly Object[] _built;

        internal AssetBundle(string name, JObject json)
        {
            this.name = (string)json["name"] ?? name;
            _assets = (json["assets"] as JArray ?? new JArray()).OfType<JObject>().ToArray();
            _built = new Object[_assets.Length];
            Loaded.Add(this);
        }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        public Object LoadAsset(string name, Type type)
        {
            if (_destroyed) { Debug.LogError("AssetBundle " + this.name + " has been unloaded"); return null; }
            return Find(name, type);
        }
        public Object[] LoadAllAssets()
        {
            if (_destroyed) return new Object[0];
            return Enumerable.Range(0, _assets.Length).Select(Get).Where(o => !ReferenceEquals(o, null)).ToArray();
        }
        public void Unload(bool unloadAllLoadedObjects)
        {
            Loaded.Remove(this);
            _destroyed = true;
            if (unloadAllLoadedObjects) foreach (Object o in _built) if (o) DestroyImmediate(o, true);
        }

        internal Object Find(string name, Type type)
        {
            string bare = Path.GetFileNameWithoutExtension(name);
            for (int i = 0; i < _assets.Length; i++)
            {
                string n = (string)_assets[i]["name"];
                if (!string.Equals(n, name, StringComparison.OrdinalIgnoreCase) && !string.Equals(n, bare, StringComparison.OrdinalIgnoreCase)) continue;
                Object o = AssetLoader.Pick(Get(i), type);
                if (!ReferenceEquals(o, null)) return o;
            }
            return null;
        }

        Object Get(int i)
        {
            if (!ReferenceEquals(_built[i], null)) return _built[i];
            JObject a = _assets[i];
            string kind = (string)a["type"], name = (string)a["name"];
            try
            {
                if (kind == "GameObject")
                    return AssetLoader.Build((JObject)a["root"], this, root => { root.name = name; _built[i] = root; });
                if (kind == "AssetBundleManifest") return _built[i] = new AssetBundleManifest((JObject)a["bundles"]) { name = name };
                Type t = AssetLoader.TypeByName(kind == "ScriptableObject" ? (string)a["class"] : kind);
                if (t == null || !typeof(Object).IsAssignableFrom(t)) { Debug.LogError("Unknown asset type " + kind + " of " + name + " in " + this.name); return null; }
                Object o = AssetLoader.New(t, a);
                o.name = name;
                _built[i] = o;
                if (o is ScriptableObject)
                {
                    JsonUtility.FromJsonOverwrite(a["data"] == null ? "{}" : a["data"].ToString(), o);
                    Engine.Call(o, "Awake", null);
                    Engine.Call(o, "OnEnable", null);
                }
                return o;
            }
            catch (Exception e)
            {
                Debug.LogError("Asset " + name + " of bundle " + this.name + " is invalid: " + e.Message);
                return null;
            }
        }
    }

    public sealed class AssetBundleManifest : Object
    {
        readonly Dictionary<string, Hash128> _hash = new Dictionary<string, Hash128>();
        readonly Dictionary<string, string[]> _deps = new Dictionary<string, string[]>();

        internal AssetBundleManifest(JObject bundles)
        {
            foreach (JProperty p in bundles == null ? Enumerable.Empty<JProperty>() : bundles.Properties())
            {
                _hash[p.Name] = Hash128.Parse((string)p.Value["hash"]);
                _deps[p.Name] = (p.Value["deps"] as JArray ?? new JArray()).Select(d => (string)d).ToArray();
            }
        }
        public string[] GetAllAssetBundles() { return _hash.Keys.ToArray(); }
        public Hash128 GetAssetBundleHash(string bundle) { Hash128 h; return _hash.TryGetValue(bundle, out h) ? h : default(Hash128); }
        public string[] GetDirectDependencies(string bundle) { string[] d; return _deps.TryGetValue(bundle, out d) ? d.ToArray() : new string[0]; }
    }

    public static class Resources
    {
        /// <summary>
        /// Frees nothing and only hands back an operation that finishes by itself, whereas Unity's
        /// call unloads the assets nothing references any more.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.CompleteAfter(1);
            return op;
        }
    }

    public struct Cache
    {
        public long spaceOccupied
        {
            get { return Directory.Exists(Caching.Root) ? new DirectoryInfo(Caching.Root).EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length) : 0; }
        }
    }

    /// <summary>Bundle versions by name (the URL's file name, as Unity keys them) and hash, kept as files.</summary>
    public static class Caching
    {
        internal static string Root { get { return Path.Combine(Application.persistentDataPath, "UnityCache"); } }
        public static Cache defaultCache { get { return new Cache(); } }
        /// <summary>
        /// Always reports success after deleting the folder, whereas Unity's ClearCache returns
        /// false when the cache is in use.
        /// </summary>
        public static bool ClearCache()
        {
            if (Directory.Exists(Root)) Directory.Delete(Root, true);
            return true;
        }
        public static bool IsVersionCached(string url, Hash128 hash) { return hash.isValid && File.Exists(Entry(url, hash)); }
        internal static string Entry(string url, Hash128 hash) { return Path.Combine(Root, AssetLoader.FileNameOf(url), hash.ToString(), "__data"); }
        internal static void Store(string url, Hash128 hash, byte[] data)
        {
            string f = Entry(url, hash);
            Directory.CreateDirectory(Path.GetDirectoryName(f));
            File.WriteAllBytes(f, data);
        }
    }

    /// <summary>
    /// Reads the stand-in's bundle format: {"assets": [asset...]}, each asset {"name", "type", ...}; a GameObject asset's "root"
    /// is a node {"name", "active", "layer", "tag", "rect", "position", "rotation", "scale", "components": [{"type", "fields"}], "children"}.
    /// </summary>
    public static class AssetLoader
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int WireDepth = 4;
        static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
        static bool _scanned;

        /// <summary>Loads a bundle file; null (with an error) if it is missing or not valid.</summary>
        public static AssetBundle Load(string path)
        {
            if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            return FromBytes(FileNameOf(path), File.ReadAllBytes(path));
        }

        internal static AssetBundle FromBytes(string name, byte[] data)
        {
            try { return new AssetBundle(name, JObject.Parse(Encoding.UTF8.GetString(data))); }
            catch (Exception e) { Debug.LogError("AssetBundle " + name + " could not be read: " + e.Message); return null; }
        }

        internal static string FileNameOf(string url)
        {
            string p = url.Split('?')[0].Replace('\\', '/').TrimEnd('/');
            string n = Uri.UnescapeDataString(p.Substring(p.LastIndexOf('/') + 1));
            return n.Length == 0 ? "_" : n;
        }

        internal static Type TypeByName(string name)
        {
            Type t;
            if (string.IsNullOrEmpty(name)) return null;
            if (_types.TryGetValue(name, out t)) return t;
            Assembly me = typeof(Object).Assembly;
            Func<Type> find = () =>
            {
                List<Type> types = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => a == me || a.GetReferencedAssemblies().Any(r => r.Name == me.GetName().Name))
                    .OrderBy(a => a == me).SelectMany(Types).ToList();
                return types.FirstOrDefault(x => x.FullName == name) ?? types.FirstOrDefault(x => x.Name == name);
            };
            t = find();
            if (t == null && !_scanned)
            {
                _scanned = true;
                HashSet<string> have = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
                foreach (string dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                    try { AssemblyName n = AssemblyName.GetAssemblyName(dll); if (have.Add(n.Name)) Assembly.Load(n); } catch (Exception) { }
                t = find();
            }
            if (t != null) _types[name] = t;
            return t;
        }
        static IEnumerable<Type> Types(Assembly a)
        {
            try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); }
        }

        internal static Object New(Type t, JObject args)
        {
            ConstructorInfo c = t.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).OrderBy(x => x.GetParameters().Length).First();
            ParameterInfo[] ps = c.GetParameters();
            Object o = (Object)c.Invoke(ps.Select(p => args[p.Name] != null ? Value(args[p.Name], p.ParameterType, null) :
                p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray());
            foreach (JProperty p in args.Properties())
                if (!new[] { "name", "type", "class", "data" }.Contains(p.Name) && !ps.Any(x => x.Name == p.Name)) SetMember(o, p.Name, p.Value, null);
            return o;
        }

        internal static Object Pick(Object o, Type t)
        {
            if (ReferenceEquals(o, null) || t.IsInstanceOfType(o)) return o;
            GameObject go = o as GameObject;
            return go != null && typeof(Component).IsAssignableFrom(t) ? go.GetComponent(t) : null;
        }

        class Ctx
        {
            public GameObject root;
            public AssetBundle bundle;
            public readonly List<KeyValuePair<Component, JObject>> pending = new List<KeyValuePair<Component, JObject>>();
        }

        internal static GameObject Build(JObject node, AssetBundle bundle, Action<GameObject> early)
        {
            Ctx ctx = new Ctx { bundle = bundle };
            ctx.root = Engine.AsAsset(() => Node(node, null, ctx));
            if (early != null) early(ctx.root);
            Engine.AsAsset(() =>
            {
                List<HashSet<string>> given = ctx.pending.Select(p => new HashSet<string>(p.Value.Properties().Select(f => SetMember(p.Key, f.Name, f.Value, ctx)))).ToList();
                for (int i = 0; i < given.Count; i++) if (ctx.pending[i].Key) Wire(ctx.pending[i].Key, given[i], 0);
                return ctx.root;
            });
            return ctx.root;
        }

        static GameObject Node(JObject n, Transform parent, Ctx ctx)
        {
            GameObject go = new GameObject((string)n["name"] ?? "GameObject");
            JArray comps = n["components"] as JArray ?? new JArray();
            List<Type> types = comps.Select(c => TypeByName((string)c["type"])).ToList();
            if (n["rect"] != null || parent is RectTransform || types.Any(t => t != null && (t == typeof(RectTransform) || t.Namespace == "UnityEngine.UI")))
                go.AddComponent(typeof(RectTransform));
            Transform tr = go.transform;
            if (parent != null) tr.SetParent(parent, false);
            if (n["layer"] != null) go.layer = (int)n["layer"];
            if (n["tag"] != null) go.tag = (string)n["tag"];
            if (n["active"] != null && !(bool)n["active"]) go.SetActive(false);
            if (n["position"] != null) tr.localPosition = (Vector3)Value(n["position"], typeof(Vector3), ctx);
            if (n["rotation"] != null) tr.localEulerAngles = (Vector3)Value(n["rotation"], typeof(Vector3), ctx);
            if (n["scale"] != null) tr.localScale = (Vector3)Value(n["scale"], typeof(Vector3), ctx);
            JObject rect = n["rect"] as JObject;
            if (rect != null)
                foreach (string k in new[] { "anchorMin", "anchorMax", "pivot", "sizeDelta", "anchoredPosition" })
                    if (rect[k] != null) SetMember(tr, k, rect[k], ctx);
            HashSet<Component> used = new HashSet<Component>();
            for (int i = 0; i < types.Count; i++)
            {
                Type t = types[i];
                if (t == null || !typeof(Component).IsAssignableFrom(t)) { Debug.LogError("Unknown component type " + comps[i]["type"] + " on " + go.name); continue; }
                Component c = typeof(Transform).IsAssignableFrom(t) ? tr
                    : go.GetComponents(t).FirstOrDefault(x => x.GetType() == t && !used.Contains(x)) ?? go.AddComponent(t);
                used.Add(c);
                ctx.pending.Add(new KeyValuePair<Component, JObject>(c, comps[i]["fields"] as JObject ?? new JObject()));
            }
            foreach (JObject child in (n["children"] as JArray ?? new JArray()).OfType<JObject>()) Node(child, tr, ctx);
            return go;
        }

        /// <summary>Sets a field (also _name, m_name) or settable property; returns the member's name.</summary>
        static string SetMember(object target, string name, JToken v, Ctx ctx)
        {
            foreach (string n in new[] { name, "_" + name, "m_" + name, "<" + name + ">k__BackingField" })
                for (Type t = target.GetType(); t != null; t = t.BaseType)
                {
                    FieldInfo f = t.GetField(n, All);
                    if (f != null && !f.IsLiteral) { f.SetValue(target, Value(v, f.FieldType, ctx)); return f.Name; }
                    PropertyInfo p = t.GetProperty(name, All);
                    if (p != null && p.GetSetMethod(true) != null && p.GetIndexParameters().Length == 0) { p.SetValue(target, Value(v, p.PropertyType, ctx)); return name; }
                }
            Debug.LogWarning("No field " + name + " on " + target.GetType().Name);
            return name;
        }

        static object Value(JToken v, Type t, Ctx ctx)
        {
            if (v == null || v.Type == JTokenType.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (typeof(Object).IsAssignableFrom(t)) return Ref((string)v, t, ctx);
            Type el = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
            if (el != null)
            {
                List<object> items = ((JArray)v).Select(x => Value(x, el, ctx)).ToList();
                if (t.IsArray)
                {
                    Array a = Array.CreateInstance(el, items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                    return a;
                }
                IList l = (IList)Activator.CreateInstance(t);
                foreach (object x in items) l.Add(x);
                return l;
            }
            if (v is JArray && t.IsValueType && !t.IsPrimitive)
            {
                object s = Activator.CreateInstance(t);
                List<JToken> vals = ((JArray)v).ToList();
                if (t == typeof(Color) && vals.Count == 3) vals.Add(1);
                FieldInfo[] fs = t.GetFields(BindingFlags.Instance | BindingFlags.Public).OrderBy(f => f.MetadataToken).ToArray();
                for (int i = 0; i < Math.Min(fs.Length, vals.Count); i++) fs[i].SetValue(s, vals[i].ToObject(fs[i].FieldType));
                return s;
            }
            if (v is JObject)
            {
                object o = Activator.CreateInstance(t, true);
                foreach (JProperty p in ((JObject)v).Properties()) SetMember(o, p.Name, p.Value, ctx);
                return o;
            }
            return v.ToObject(t);
        }

        /// <summary>"#path/in/prefab" (the object, or its component of the wanted type) or "@assetName" (this bundle, then any loaded one).</summary>
        static Object Ref(string s, Type t, Ctx ctx)
        {
            Object o = null;
            if (s.StartsWith("#") && ctx != null && ctx.root != null)
            {
                Transform tr = s.Length == 1 ? ctx.root.transform : ctx.root.transform.Find(s.Substring(1));
                o = tr == null ? null : Pick(tr.gameObject, t);
            }
            else if (s.StartsWith("@"))
                foreach (AssetBundle b in new[] { ctx == null ? null : ctx.bundle }.Concat(AssetBundle.Loaded.ToList()))
                    if (b != null && !b._destroyed && !ReferenceEquals(o = b.Find(s.Substring(1), t), null)) break;
            if (ReferenceEquals(o, null)) Debug.LogWarning("Unresolved reference " + s + " (" + t.Name + ")");
            return o;
        }

        // A serialized Component/GameObject/Transform field the asset leaves unset gets a child named after the field
        // (or the existing child of that name) carrying that type, as the prefab would have wired it.
        static void Wire(Component c, HashSet<string> given, int depth)
        {
            Assembly me = typeof(Object).Assembly;
            if (depth > WireDepth || c.GetType().Assembly == me) return;
            for (Type x = c.GetType(); x != null && x.Assembly != me; x = x.BaseType)
                foreach (FieldInfo f in x.GetFields(All))
                {
                    Type ft = f.FieldType;
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || given.Contains(f.Name)) continue;
                    if (ft != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(ft) || ft.IsAbstract || ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour))) continue;
                    if ((Object)f.GetValue(c) != null) continue;
                    Transform child = c.transform._children.FirstOrDefault(k => k.name == f.Name);
                    if (child == null)
                    {
                        GameObject go = new GameObject(f.Name);
                        if (c.transform is RectTransform || ft == typeof(RectTransform) || ft.Namespace == "UnityEngine.UI") go.AddComponent(typeof(RectTransform));
                        go.transform.SetParent(c.transform, false);
                        child = go.transform;
                    }
                    if (ft == typeof(GameObject) || ft == typeof(Transform)) { f.SetValue(c, Pick(child.gameObject, ft)); continue; }
                    if (ft == typeof(RectTransform) && !(child is RectTransform)) child.gameObject.AddComponent(typeof(RectTransform));
                    Component added = child.gameObject.GetComponent(ft) ?? child.gameObject.AddComponent(ft);
                    PropertyInfo tp = ft.GetProperty("targetGraphic");
                    FieldInfo tf = ft.GetField("targetGraphic");
                    Type image = TypeByName("UnityEngine.UI.Image"), gt = tp != null ? tp.PropertyType : tf != null ? tf.FieldType : null;
                    if (image != null && gt != null && gt.IsAssignableFrom(image) && (Object)(tp != null ? tp.GetValue(added) : tf.GetValue(added)) == null)
                    {
                        Component img = child.gameObject.GetComponent(image) ?? child.gameObject.AddComponent(image);
                        if (tp != null) tp.SetValue(added, img); else tf.SetValue(added, img);
                    }
                    f.SetValue(c, added);
                    Wire(added, new HashSet<string>(), depth + 1);
                }
        }
    }
}
