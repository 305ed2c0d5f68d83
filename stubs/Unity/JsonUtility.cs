// Stand-in for UnityEngine.JsonUtility: public and [SerializeField] fields of [Serializable] classes, Unity structs, lists and arrays; enums as ints.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return WriteObject(obj, 0).ToString(prettyPrint ? Formatting.Indented : Formatting.None);
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            object o = New(type);
            ReadObject(Parse(json), o);
            return o;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException("objectToOverwrite");
            if (!string.IsNullOrEmpty(json)) ReadObject(Parse(json), objectToOverwrite);
        }

        static JObject Parse(string json)
        {
            try { return JObject.Parse(json); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
        }

        static object New(Type t)
        {
            return t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && !(typeof(Object).IsAssignableFrom(t) && t.Assembly == typeof(Object).Assembly); t = t.BaseType)
                chain.Insert(0, t);
            return chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Supported(f.FieldType, true));
        }

        static Type Element(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        static bool Supported(Type t, bool allowList)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            Type e = Element(t);
            if (e != null) return allowList && Supported(e, false);
            // Fields of a UnityEngine.Object type are left out of the JSON here. Unity's
            // JsonUtility writes such a field as an object holding the referenced object's
            // instance ID.
            if (typeof(Object).IsAssignableFrom(t) || t.IsAbstract || t.IsGenericType) return false;
            return t.Assembly == typeof(Object).Assembly ? t.IsValueType : t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute), false);
        }

        static JObject WriteObject(object o, int depth)
        {
            JObject j = new JObject();
            foreach (FieldInfo f in Fields(o.GetType())) j[f.Name] = Write(f.GetValue(o), f.FieldType, depth);
            return j;
        }

        static JToken Write(object v, Type t, int depth)
        {
            if (t == typeof(string)) return new JValue((string)v ?? "");
            if (t.IsEnum) return new JValue(Convert.ToInt64(v));
            if (t.IsPrimitive) return JToken.FromObject(v);
            Type e = Element(t);
            if (e != null) return new JArray(v == null ? new JToken[0] : ((IEnumerable)v).Cast<object>().Select(x => Write(x, e, depth + 1)).ToArray());
            if (depth > 10) return new JObject();
            return WriteObject(v ?? New(t), depth + 1);
        }

        static void ReadObject(JObject j, object o)
        {
            foreach (FieldInfo f in Fields(o.GetType()))
            {
                JToken v;
                if (j.TryGetValue(f.Name, out v) && v.Type != JTokenType.Null) f.SetValue(o, Read(v, f.FieldType, f.GetValue(o)));
            }
        }

        static object Read(JToken v, Type t, object current)
        {
            if (t.IsEnum) return Enum.ToObject(t, v.ToObject<long>());
            if (t.IsPrimitive || t == typeof(string)) return v.ToObject(t);
            Type e = Element(t);
            if (e != null)
            {
                object[] items = ((JArray)v).Select(x => Read(x, e, null)).ToArray();
                IList list = t.IsArray ? Array.CreateInstance(e, items.Length) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Length; i++) if (t.IsArray) list[i] = items[i]; else list.Add(items[i]);
                return list;
            }
            object o = current ?? New(t);
            ReadObject((JObject)v, o);
            return o;
        }
    }
}
