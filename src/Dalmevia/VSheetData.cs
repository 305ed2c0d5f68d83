/*
 * Base for ScriptableObject data tables: rows of T are serialized in a list, and lookups by
 * integer key go through a dictionary built lazily from that list on first use. Parsing helpers
 * turn a cell value, read through its string form, into scalars, vectors, colors, flat lists split
 * on separator1, and nested lists split first on separator1 and then on separator2. The scalar
 * parsers swallow conversion errors and return 0, false or an empty string, and most other parsers
 * call them, so a bad cell gives a default value instead of an exception. CopyDataFromOther is the
 * only method here that clears the cached dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dalmevia {
    /// <summary>
    /// 静态数据类
    /// </summary>
    public abstract class VSheetData<T> : ScriptableObject where T : VRowData, new() {

        // 静态数据表
        private Dictionary<int, T> _key2RowDataDict = new Dictionary<int, T> ();
        /// <summary>
        /// The lookup is built only while the dictionary is empty, so a table with no rows retries
        /// on every access, and rows added to the list after the first build are not seen until
        /// CopyDataFromOther clears it. For duplicate keys the first row wins and each later one is
        /// logged as an error: rows with keys 5, 5 and 7 give a two-entry dictionary holding the
        /// first 5. The dictionary field has no SerializeField, so after loading it is rebuilt from
        /// _rows.
        /// </summary>
        public Dictionary<int, T> key2RowDataDict {
            get {
                if (_key2RowDataDict.Count == 0) {
                    for (int i = 0; i < _rows.Count; i++) {
                        if (_key2RowDataDict.ContainsKey (_rows [i].key)) {
                            Debug.LogError (this.GetType () + ",数据表包含重复ID项目,ID " + _rows [i].key);
                        } else {
                            _key2RowDataDict.Add (_rows [i].key, _rows [i]);
                        }
                    }
                }
                return _key2RowDataDict;
            }
        }

        /// <summary>
        /// Clearing first makes the next key2RowDataDict access rebuild from the new rows. The list
        /// reference is taken over, not copied, so both tables then share one list and a change
        /// through either shows in both.
        /// </summary>
        public void CopyDataFromOther (VSheetData<T> holder) {
            _key2RowDataDict.Clear ();
            _rows = holder.rows;
        }

        /// <summary>
        /// The only serialized store of rows; the dictionary is derived from it.
        /// </summary>
        [SerializeField]
        private List<T> _rows = new List<T> ();

        /// <summary>
        /// Returns the live list itself; changing it after the lookup is built leaves
        /// key2RowDataDict out of step.
        /// </summary>
        public List<T> rows {
            get {
                return _rows;
            }
        }

        /// <summary>
        /// 根据键值取得一行数据
        /// </summary>
        public T GetRowData (uint key) {
            T rowData = null;
            // Under unchecked arithmetic, the C# default, keys above int.MaxValue wrap to
            // negatives: 4294967295 is looked up as -1.
            key2RowDataDict.TryGetValue ((int) key, out rowData);
            // Key 0 returns null with no warning, so 0 can stand for no row; any other missing key
            // logs a warning and also returns null.
            if (rowData == null && key != 0)
                Debug.LogWarning ("can't fing id:" + key + " in staticdata:" + this.GetType ());
            return rowData;
        }

        /// <summary>
        /// Same lookup as the uint overload without the cast, so negative keys are looked up as
        /// given.
        /// </summary>
        public T GetRowData (int key) {
            T rowData = null;
            key2RowDataDict.TryGetValue (key, out rowData);
            if (rowData == null && key != 0)
                Debug.LogWarning ("can't fing id:" + key + " in staticdata:" + this.GetType ());
            return rowData;
        }

        /// <summary>
        /// Out-of-range or non-numeric input makes Convert.ToByte throw, and the catch turns that
        /// into 0: "300" and "abc" both give 0, as does a null value.
        /// </summary>
        public virtual byte GetByte (object s, string separator1 = null, string separator2 = null) {
            try {
                return Convert.ToByte (s);
            } catch (Exception) { }
            return 0;
        }

        /// <summary>
        /// Text must be a whole number: "1.5" throws a FormatException and yields 0, while a boxed
        /// double 1.5 is rounded by Convert to 2.
        /// </summary>
        public virtual int GetInt32 (object s, string separator1 = null, string separator2 = null) {

            try {
                return Convert.ToInt32 (s);
            } catch (Exception) { }

            return 0;
        }

        /// <summary>
        /// Strings are parsed with the current culture's number format; empty or non-numeric text
        /// throws and becomes 0, so a failed parse cannot be told apart from a real 0.
        /// </summary>
        public virtual float GetFloat (object s, string separator1 = null, string separator2 = null) {

            try {
                return Convert.ToSingle (s);
            } catch (Exception) { }

            return 0;
        }

        /// <summary>
        /// True for any non-empty string form except exactly "0": "1" and "yes" give true, while
        /// "0", "" and null give false. A boxed bool false converts to "False", which is not "0",
        /// so it gives true.
        /// </summary>
        public virtual bool GetBoolean (object s, string separator1 = null, string separator2 = null) {
            try {
                var x = Convert.ToString (s);
                return !string.IsNullOrEmpty (x) && x != "0";
            } catch (Exception) { }

            return false;
        }

        /// <summary>
        /// Convert.ToString of a null object returns an empty string, so the catch only matters
        /// when a value's own ToString throws.
        /// </summary>
        public virtual string GetString (object s, string separator1 = null, string separator2 = null) {
            try {
                return Convert.ToString (s);
            } catch (Exception) { }
            return string.Empty;
        }

        /// <summary>
        /// 获取Vector
        /// </summary>
        public virtual Vector2 GetVector2 (object arg, string separator1 = null, string separator2 = null) {
            // Every character of separator1 acts as a separator, and separator1 must be non-null
            // once the data is non-empty. Missing parts stay 0 and extra parts are ignored:
            // "3,4,5" split on "," gives (3, 4), and "3" gives (3, 0).
            var data = Convert.ToString (arg);
            var vector = Vector2.zero;
            if (string.IsNullOrEmpty (data))
                return vector;

            var coords = data.Split (separator1.ToCharArray ());
            if (coords.Length > 0)
                vector.x = GetFloat (coords[0]);
            if (coords.Length > 1)
                vector.y = GetFloat (coords[1]);

            return vector;
        }

        /// <summary>
        /// 获取Vector3
        /// </summary>
        public virtual Vector3 GetVector3 (object arg, string separator1 = null, string separator2 = null) {
            // Same scheme as GetVector2 with a third component: "1;2" split on ";" gives (1, 2,
            // 0).
            var data = Convert.ToString (arg);
            var vector = Vector3.zero;
            if (string.IsNullOrEmpty (data))
                return vector;

            var coords = data.Split (separator1.ToCharArray ());
            if (coords.Length > 0)
                vector.x = GetFloat (coords[0]);
            if (coords.Length > 1)
                vector.y = GetFloat (coords[1]);
            if (coords.Length > 2)
                vector.z = GetFloat (coords[2]);

            return vector;
        }

        /// <summary>
        /// Each of the four components is 0 when missing or unparseable; unlike the Vector2 and
        /// Vector3 parsers this method is not virtual, so subclasses cannot replace it.
        /// </summary>
        public Vector4 GetVector4 (object arg, string separator1 = null, string separator2 = null) {
            var data = Convert.ToString (arg);
            var vector = Vector4.zero;
            if (string.IsNullOrEmpty (data))
                return vector;

            var coords = data.Split (separator1.ToCharArray ());
            if (coords.Length > 0)
                vector.x = GetFloat (coords[0]);
            if (coords.Length > 1)
                vector.y = GetFloat (coords[1]);
            if (coords.Length > 2)
                vector.z = GetFloat (coords[2]);
            if (coords.Length > 3)
                vector.w = GetFloat (coords[3]);

            return vector;
        }

        /// <summary>
        /// Starts from white, so omitted channels stay at 1 rather than 0: "0.5" gives (0.5, 1, 1,
        /// 1). Each given channel is clamped to 0..1, so "2,-1" gives red 1 and green 0.
        /// </summary>
        public Color GetColor (object arg, string separator1 = null, string separator2 = null) {
            var data = Convert.ToString (arg);
            var color = Color.white;
            if (string.IsNullOrEmpty (data))
                return color;

            var coords = data.Split (separator1.ToCharArray ());
            if (coords.Length > 0)
                color.r = Mathf.Clamp01 (GetFloat (coords[0]));
            if (coords.Length > 1)
                color.g = Mathf.Clamp01 (GetFloat (coords[1]));
            if (coords.Length > 2)
                color.b = Mathf.Clamp01 (GetFloat (coords[2]));
            if (coords.Length > 3)
                color.a = Mathf.Clamp01 (GetFloat (coords[3]));

            return color;
        }

        /// <summary>
        /// Channels use the 0..255 scale: each value is clamped, then the byte cast drops any
        /// fraction, so "127.9" gives 127 and "300" gives 255. Empty input and omitted channels
        /// keep white's 255.
        /// </summary>
        public Color32 GetColor32 (object arg, string separator1 = null, string separator2 = null) {
            var data = Convert.ToString (arg);
            var color = (Color32) Color.white;
            if (string.IsNullOrEmpty (data))
                return color;

            var coords = data.Split (separator1.ToCharArray ());
            if (coords.Length > 0)
                color.r = (byte) Mathf.Clamp (GetFloat (coords[0]), 0, 255);
            if (coords.Length > 1)
                color.g = (byte) Mathf.Clamp (GetFloat (coords[1]), 0, 255);
            if (coords.Length > 2)
                color.b = (byte) Mathf.Clamp (GetFloat (coords[2]), 0, 255);
            if (coords.Length > 3)
                color.a = (byte) Mathf.Clamp (GetFloat (coords[3]), 0, 255);

            return color;
        }

        /// <summary>
        /// Splits on separator1 and skips empty pieces, so "1,,2," gives [1, 2]; pieces that fail
        /// to parse are kept as 0, so "1,x" gives [1, 0]. A null arg gives an empty list, but
        /// separator1 must be non-null even then, because Split is reached for empty text too.
        /// </summary>
        public List<byte> GetByteList (object arg, string separator1 = null, string separator2 = null) {
            var byteList = new List<byte> ();
            string data = Convert.ToString (arg);
            var strings = data.Split (separator1.ToCharArray ());
            for (int i = 0, n = strings.Length; i < n; i++) {
                if (String.IsNullOrEmpty (strings[i]))
                    continue;
                byteList.Add (GetByte (strings[i]));
            }
            return byteList;
        }

        /// <summary>
        /// Same splitting rules as GetByteList, with GetInt32 for each piece: "5;7" on ";" gives
        /// [5, 7].
        /// </summary>
        public List<int> GetIntList (object arg, string separator1 = null, string separator2 = null) {
            var integerList = new List<int> ();
            string data = Convert.ToString (arg);
            var strings = data.Split (separator1.ToCharArray ());
            for (int i = 0, n = strings.Length; i < n; i++) {
                if (String.IsNullOrEmpty (strings[i]))
                    continue;
                integerList.Add (GetInt32 (strings[i]));
            }
            return integerList;
        }

        /// <summary>
        /// Same scheme using GetFloat: "0.5,abc" gives [0.5, 0].
        /// </summary>
        public List<float> GetFloatList (object arg, string separator1 = null, string separator2 = null) {
            var floatList = new List<float> ();
            string data = Convert.ToString (arg);
            var strings = data.Split (separator1.ToCharArray ());
            for (int i = 0, n = strings.Length; i < n; i++) {
                if (String.IsNullOrEmpty (strings[i]))
                    continue;
                floatList.Add (GetFloat (strings[i]));
            }
            return floatList;
        }

        /// <summary>
        /// Each non-empty piece goes through GetBoolean, so "1,0,2" gives [true, false, true].
        /// </summary>
        public List<bool> GetBoolList (object arg, string separator1 = null, string separator2 = null) {
            var booleanList = new List<bool> ();
            string data = Convert.ToString (arg);
            var strings = data.Split (separator1.ToCharArray ());
            for (int i = 0, n = strings.Length; i < n; i++) {
                if (String.IsNullOrEmpty (strings[i]))
                    continue;
                booleanList.Add (GetBoolean (strings[i]));
            }
            return booleanList;
        }

        /// <summary>
        /// Pieces are kept as raw text with no trimming: "a, b" gives "a" and " b", the second
        /// keeping its leading space.
        /// </summary>
        public List<string> GetStringList (object arg, string separator1 = null, string separator2 = null) {
            var stringList = new List<string> ();
            string data = Convert.ToString (arg);
            var strings = data.Split (separator1.ToCharArray ());
            for (int i = 0, n = strings.Length; i < n; i++) {
                if (String.IsNullOrEmpty (strings[i]))
                    continue;
                stringList.Add (strings[i]);
            }
            return stringList;
        }

        /// <summary>
        /// Two-level split: separator1 divides the vectors and separator2 is passed on as
        /// GetVector2's component separator, so it must be non-null. "1|2;3|4" with ";" and "|"
        /// gives [(1, 2), (3, 4)].
        /// </summary>
        public List<Vector2> GetVector2List (object arg, string separator1 = null, string separator2 = null) {
            var vectorList = new List<Vector2> ();
            string data = Convert.ToString (arg);
            var strings = data.Split (separator1.ToCharArray ());
            for (int i = 0, n = strings.Length; i < n; i++) {
                if (String.IsNullOrEmpty (strings[i]))
                    continue;
                vectorList.Add (GetVector2 (strings[i], separator2));
            }
            return vectorList;
        }

        /// <summary>
        /// Same two-level scheme as GetVector2List, with three components per piece.
        /// </summary>
        public List<Vector3> GetVector3List (object arg, string separator1 = null, string separator2 = null) {
            var vectorList = new List<Vector3> ();
            string data = Convert.ToString (arg);
            var strings = data.Split (separator1.ToCharArray ());
            for (int i = 0, n = strings.Length; i < n; i++) {
                if (String.IsNullOrEmpty (strings[i]))
                    continue;
                vectorList.Add (GetVector3 (strings[i], separator2));
            }
            return vectorList;
        }

        /// <summary>
        /// Same two-level scheme, with GetVector4 parsing each piece.
        /// </summary>
        public List<Vector4> GetVector4List (object arg, string separator1 = null, string separator2 = null) {
            var vectorList = new List<Vector4> ();
            string data = Convert.ToString (arg);
            var strings = data.Split (separator1.ToCharArray ());
            for (int i = 0, n = strings.Length; i < n; i++) {
                if (String.IsNullOrEmpty (strings[i]))
                    continue;
                vectorList.Add (GetVector4 (strings[i], separator2));
            }
            return vectorList;
        }

        /// <summary>
        /// Each piece goes through GetColor, so channels omitted inside a piece default to 1.
        /// </summary>
        public List<Color> GetColorList (object arg, string separator1 = null, string separator2 = null) {
            var colorList = new List<Color> ();
            string data = Convert.ToString (arg);
            var strings = data.Split (separator1.ToCharArray ());
            for (int i = 0, n = strings.Length; i < n; i++) {
                if (String.IsNullOrEmpty (strings[i]))
                    continue;
                colorList.Add (GetColor (strings[i], separator2));
            }
            return colorList;
        }

        /// <summary>
        /// Each piece goes through GetColor32, so omitted channels default to 255.
        /// </summary>
        public List<Color32> GetColor32List (object arg, string separator1 = null, string separator2 = null) {
            var colorList = new List<Color32> ();
            string data = Convert.ToString (arg);
            var strings = data.Split (separator1.ToCharArray ());
            for (int i = 0, n = strings.Length; i < n; i++) {
                if (String.IsNullOrEmpty (strings[i]))
                    continue;
                colorList.Add (GetColor32 (strings[i], separator2));
            }
            return colorList;
        }

        /// <summary>
        /// Outer pieces split on separator1 and inner ones on separator2; empty pieces are skipped
        /// at both levels, but an outer piece holding only separators still adds an empty inner
        /// list: "1|2;|;3" gives [[1, 2], [], [3]].
        /// </summary>
        public List<BaseByteList> GetByteListList (object arg, string separator1 = null, string separator2 = null) // [separator1,[separator2]]
        {
            var byteListList = new List<BaseByteList> ();
            string data = Convert.ToString (arg);
            var strings = data.Split (separator1.ToCharArray ());
            for (int i = 0; i < strings.Length; i++) {
                if (String.IsNullOrEmpty (strings[i]))
                    continue;
                var sep2Strings = strings[i].Split (separator2.ToCharArray ());
                // Each wrapper gets a fresh list, so results from this method never hold a null
                // inner list.
                var byteList = new BaseByteList () { list = new List<byte> () };
                for (int j = 0; j < sep2Strings.Length; j++) {
                    if (String.IsNullOrEmpty (sep2Strings[j]))
                        continue;
                    byteList.list.Add (GetByte (sep2Strings[j]));
                }
                byteListList.Add (byteList);
            }
            return byteListList;
        }

        /// <summary>
        /// Same two-level rules as GetByteListList with GetInt32 per item; this one is virtual, so
        /// a subclass may replace it.
        /// </summary>
        public virtual List<BaseIntList> GetIntListList (object arg, string separator1 = null, string separator2 = null) // [separator1,[separator2]] 
        {
            var integerListList = new List<BaseIntList> ();
            string data = Convert.ToString (arg);
            var strings = data.Split (separator1.ToCharArray ());
            for (int i = 0; i < strings.Length; i++) {
                if (String.IsNullOrEmpty (strings[i]))
                    continue;
                var sep2Strings = strings[i].Split (separator2.ToCharArray ());
                var integerList = new BaseIntList () { list = new List<int> () };
                for (int j = 0; j < sep2Strings.Length; j++) {
                    if (String.IsNullOrEmpty (sep2Strings[j]))
                        continue;
                    integerList.list.Add (GetInt32 (sep2Strings[j]));
                }
                integerListList.Add (integerList);
            }
            return integerListList;
        }

        /// <summary>
        /// Same two-level rules, using GetFloat per item.
        /// </summary>
        public List<BaseFloatList> GetFloatListList (object arg, string separator1 = null, string separator2 = null) // [separator1,[separator2]] 
        {
            var floatListList = new List<BaseFloatList> ();
            string data = Convert.ToString (arg);
            var strings = data.Split (separator1.ToCharArray ());
            for (int i = 0; i < strings.Length; i++) {
                if (String.IsNullOrEmpty (strings[i]))
                    continue;
                var sep2Strings = strings[i].Split (separator2.ToCharArray ());
                var floatList = new BaseFloatList () { list = new List<float> () };
                for (int j = 0; j < sep2Strings.Length; j++) {
                    if (String.IsNullOrEmpty (sep2Strings[j]))
                        continue;
                    floatList.list.Add (GetFloat (sep2Strings[j]));
                }
                floatListList.Add (floatList);
            }
            return floatListList;
        }

        /// <summary>
        /// Same two-level rules, using GetBoolean per item.
        /// </summary>
        public List<BaseBoolList> GetBoolListList (object arg, string separator1 = null, string separator2 = null) // [separator1,[separator2]]
        {
            var booleanListList = new List<BaseBoolList> ();
            string data = Convert.ToString (arg);
            var strings = data.Split (separator1.ToCharArray ());
            for (int i = 0; i < strings.Length; i++) {
                if (String.IsNullOrEmpty (strings[i]))
                    continue;
                var sep2Strings = strings[i].Split (separator2.ToCharArray ());
                var booleanList = new BaseBoolList () { list = new List<bool> () };
                for (int j = 0; j < sep2Strings.Length; j++) {
                    if (String.IsNullOrEmpty (sep2Strings[j]))
                        continue;
                    booleanList.list.Add (GetBoolean (sep2Strings[j]));
                }
                booleanListList.Add (booleanList);
            }
            return booleanListList;
        }

        /// <summary>
        /// Same two-level rules, keeping each item as raw, untrimmed text.
        /// </summary>
        public List<BaseStringList> GetStringListList (object arg, string separator1 = null, string separator2 = null) // [separator1,[separator2]]
        {
            var stringListList = new List<BaseStringList> ();
            string data = Convert.ToString (arg);
            var strings = data.Split (separator1.ToCharArray ());
            for (int i = 0; i < strings.Length; i++) {
                if (String.IsNullOrEmpty (strings[i]))
                    continue;
                var sep2Strings = strings[i].Split (separator2.ToCharArray ());
                var stringList = new BaseStringList () { list = new List<string> () };
                for (int j = 0; j < sep2Strings.Length; j++) {
                    if (String.IsNullOrEmpty (sep2Strings[j]))
                        continue;
                    stringList.list.Add (sep2Strings[j]);
                }
                stringListList.Add (stringList);
            }
            return stringListList;
        }
    }

    /// <summary>
    /// Unity's serializer does not store a list of lists directly, so these Serializable classes
    /// each wrap one level of list, letting nested data sit in serialized fields.
    /// </summary>
    [Serializable]
    public class BaseByteList {
        /// <summary>
        /// Null unless assigned; the two-level parsers above always fill it.
        /// </summary>
        public List<byte> list;
    }

    [Serializable]
    public class BaseIntList {
        public List<int> list;
    }

    [Serializable]
    public class BaseFloatList {
        public List<float> list;
    }

    [Serializable]
    public class BaseBoolList {
        public List<bool> list;
    }

    [Serializable]
    public class BaseStringList {
        public List<string> list;
    }

    /// <summary>
    /// Wraps one more level: a list of the single-list wrappers.
    /// </summary>
    [Serializable]
    public class BaseByteListList {
        public List<BaseByteList> list;
    }

    [Serializable]
    public class BaseIntListList {
        public List<BaseIntList> list;
    }

    [Serializable]
    public class BaseFloatListList {
        public List<BaseFloatList> list;
    }

    [Serializable]
    public class BaseBoolListList {
        public List<BaseBoolList> list;
    }

    [Serializable]
    public class BaseStringListList {
        public List<BaseStringList> list;
    }
}
