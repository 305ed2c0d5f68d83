// Stand-in for Unity's Instantiate: clones a GameObject hierarchy with its components and their serialized field values;
// references into the original hierarchy point into the clone. Awake/OnEnable run once the clone is in place.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent, bool worldStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = Engine.AsAsset(() => Shadow(src, map));
            foreach (KeyValuePair<Object, Object> kv in map.ToList())
                if (kv.Key is Component && !(kv.Key is Transform)) CopyFields(kv.Key, kv.Value, map);
            root.name = src.name + "(Clone)";
            Transform t = root.transform;
            if (parent != null) t.SetParent(parent, worldStays);
            else { root._scene = SceneManagement.SceneManager.GetActiveScene(); Unmark(t, false); }
            if (parent != null) Unmark(t, parent.gameObject._isAsset);
            if (root.activeInHierarchy) Engine.ActiveChanged(root, true);
            return original is GameObject ? (Object)root : map[original];
        }

        static void Unmark(Transform t, bool asset)
        {
            t.gameObject._isAsset = asset;
            foreach (Transform c in t.Children) Unmark(c, asset);
        }

        static GameObject Shadow(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name);
            go.layer = src.layer; go.tag = src.tag; go._activeSelf = src._activeSelf;
            map[src] = go;
            Transform st = src.transform;
            if (st is RectTransform) go.AddComponent(typeof(RectTransform));
            Transform t = go.transform;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            if (st is RectTransform) CopyFields(st, t, map);
            map[st] = t;
            foreach (Component c in src._components.Skip(1))
            {
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObject = go;
                go._components.Add(nc);
                if (c is Behaviour) ((Behaviour)nc)._enabled = ((Behaviour)c)._enabled;
                if (nc is MonoBehaviour) Engine.ComponentAdded(nc);
                map[c] = nc;
            }
            foreach (Transform child in st.Children)
                Shadow(child.gameObject, map).transform.SetParent(t, false);
            return go;
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                    if (Serialized(f)) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null) return null;
            Object o = v as Object;
            if (!ReferenceEquals(o, null)) { Object m; return map.TryGetValue(o, out m) ? m : o; }
            Type t = v.GetType();
            // A struct is returned as it is, so any Object reference inside it still points into
            // the original hierarchy; Unity serializes struct fields too, and its Instantiate
            // remaps such references to the clone.
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (t.IsArray)
            {
                Array a = (Array)v, na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList && t.IsGenericType)
            {
                IList l = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) l.Add(CopyValue(e, map));
                return l;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object n = Activator.CreateInstance(t, true);
                CopyFields(v, n, map);
                return n;
            }
            // Any other reference type, such as a Dictionary or a class without [Serializable],
            // ends up shared by original and clone; Unity does not serialize these, so its clone
            // keeps the value its own field initializers gave.
            return v;
        }
    }
}
