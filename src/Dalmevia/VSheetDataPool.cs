/*
 * Pool for ScriptableObject data sheets that indexes each loaded sheet by its concrete runtime
 * type, both by asset name and in load order. GetSheet<T> returns either the first sheet of a type
 * or a named one. When T itself has no entry, it falls back to types derived from T.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Dalmevia
{
    public class VSheetDataPool : VNoneInstancePool
    {
        /// <summary>
        /// Maps each type to its sheets by asset name; names must be unique within a type, since
        /// Dictionary.Add throws on a repeat.
        /// </summary>
        Dictionary<Type, Dictionary<string, ScriptableObject>> _allStaticAssetDict = new Dictionary<Type, Dictionary<string, ScriptableObject>>();
        /// <summary>
        /// Per type, the sheets in the order they loaded back; GetSheet without a name returns the
        /// first.
        /// </summary>
        Dictionary<Type, List<ScriptableObject>> _allStaticAssetList = new Dictionary<Type, List<ScriptableObject>>();
        public VSheetDataPool()
            : base("SheetData")
        {

        }

        /// <summary>
        /// 主 Asset 是否参与依赖检测
        /// </summary>
        protected override bool mainAssetIsDependAsset
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// 主 Asset 是否需要保存挂起
        /// </summary>
        protected override bool saveMainAssetBundle
        {
            get
            {
                return false;
            }
        }

        protected override void OnAssetLoadBack(string interim, UnityEngine.Object asset)
        {
            base.OnAssetLoadBack(interim, asset);
            if (asset is ScriptableObject)
            {
                // The runtime type is used, not a base type, so lookups by a base class go through
                // the derived-type scan in GetSheet.
                Type type = asset.GetType();
                if (!_allStaticAssetDict.ContainsKey(type))
                {
                    _allStaticAssetDict.Add(type, new Dictionary<string, ScriptableObject>());
                }
                _allStaticAssetDict[type].Add(asset.name, asset as ScriptableObject);

                if (!_allStaticAssetList.ContainsKey(type))
                {
                    _allStaticAssetList.Add(type, new List<ScriptableObject>());
                }
                _allStaticAssetList[type].Add(asset as ScriptableObject);
            }


        }

        public T GetSheet<T>(string sheetName = "") where T: class
        {
            Type t = typeof(T);
            if (string.IsNullOrEmpty(sheetName))
            {
                // With an exact entry for T, the result is the first loaded sheet, or null when
                // its list is empty.
                if (_allStaticAssetList.ContainsKey(t))
                {
                    if (_allStaticAssetList[t].Count > 0)
                        return _allStaticAssetList[t][0] as T;
                }
                else
                {
                    // Without an exact entry, the first type in dictionary enumeration order that
                    // equals T or derives from it decides the result, even if another matching
                    // type has sheets.
                    var e = _allStaticAssetList.GetEnumerator();
                    while (e.MoveNext())
                    {
                        if (e.Current.Key == t || e.Current.Key.IsSubclassOf(t))
                        {
                            if (e.Current.Value.Count > 0)
                                return e.Current.Value[0] as T;
                            else
                                return null;
                        }
                    }
                }
            }
            else
            {
                if (_allStaticAssetDict.ContainsKey(t))
                {
                    // A missing name under an exact type logs an error and falls through to null.
                    if (_allStaticAssetDict[t].ContainsKey(sheetName))
                        return _allStaticAssetDict[t][sheetName] as T;
                    else
                        Debug.LogError("无法获取 " + t + " 类型的数据表 " + sheetName);
                }
                else
                {
                    var e = _allStaticAssetDict.GetEnumerator();
                    while (e.MoveNext())
                    {
                        // As in the unnamed case, the first matching type decides; if it lacks the
                        // name, the result is null with no error logged.
                        if (e.Current.Key == t || e.Current.Key.IsSubclassOf(t))
                        {
                            if (e.Current.Value.ContainsKey(sheetName))
                                return e.Current.Value[sheetName] as T;
                            else
                                return null;
                        }
                    }                 
                }
            }
            return null;
        }
    }
}
