/*
 * Indexes loaded atlas prefabs by the loaded asset's name so that sprites can be fetched by folder
 * name. PreloadUGUIAtlas asks the base pool to load a path that the UI module builds. When the
 * base reports the load, OnAssetLoadBack takes the prefab's VAtlas component and stores it.
 * GetSprite goes through GetAtlas, and UnloadUGUIAtlas drops the index entry and releases the
 * prefab. Lookups succeed only when the loaded asset's name equals the folder name passed in.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dalmevia
{

    public class VAtlasPool : VNoneInstancePool
    {

        /// <summary>
        /// 名字--图集
        /// </summary>
        private Dictionary<string, VAtlas> _name2Atlas = new Dictionary<string, VAtlas>();

        public VAtlasPool()
            : base("Atlas")
        {
        }

        protected override void OnAssetLoadBack(string interim, UnityEngine.Object asset)
        {
            // The base call runs first so the object is cached under its path. The index below is
            // keyed by asset name, not by that path.
            base.OnAssetLoadBack(interim, asset);

            if (asset is GameObject)
            {
                VAtlas atlas = (asset as GameObject).GetComponent<VAtlas>();
                if (atlas != null)
                {
                    if (!_name2Atlas.ContainsKey(asset.name))
                    {
                        _name2Atlas.Add(asset.name, atlas);
                    }
                    else
                    {
                        // Component.name returns the GameObject's name, so this writes the same
                        // key that was checked above. The atlas loaded later replaces the earlier
                        // one.
                        _name2Atlas[atlas.name] = atlas;
                        Debug.LogWarning("重名的UGUI图集?" + asset.name);
                    }
                }
                else
                {
                    Debug.LogError("图集 "+ interim + " 加载完成，但是没有图集UGUIAtlas组件!");
                }
            }

        }

        //GUI预加载图片，通过文件夹来标记，里面只有一种图片
        public void PreloadUGUIAtlas(string atlasFolderName)
        {
            LoadAsset(V.UIModule<VUIModule>().GetUIAssetShortPath(atlasFolderName,EUIAsset.Atlas));
        }

        //GUI卸载图集，通过文件夹来标记
        public void UnloadUGUIAtlas(string atlasFolderName)
        {
            if (_name2Atlas.ContainsKey(atlasFolderName))
            {
                // A GameObject argument selects the object-based UnLoadAsset overload, which scans
                // the base cache by reference to find the path.
                UnLoadAsset(_name2Atlas[atlasFolderName].gameObject);
                _name2Atlas.Remove(atlasFolderName);
            }
            else
            {
                // The folder is not indexed, so the path is unloaded directly. This also cancels a
                // load still in progress and runs its queued callbacks.
                UnLoadAsset(V.UIModule<VUIModule>().GetUIAssetShortPath(atlasFolderName, EUIAsset.Atlas));
            }
        }

        public VAtlas GetAtlas(string atlasFolderName)
        {
            VAtlas classAtlas = null;
            if (!_name2Atlas.TryGetValue(atlasFolderName, out classAtlas))
            {
                Debug.LogWarning("未加载或不存在图集:" + atlasFolderName);
            }

            return classAtlas;
        }

        /// <summary>
        /// Returns null when the atlas is not indexed; GetAtlas has already logged a warning in
        /// that case.
        /// </summary>
        public Sprite GetSprite(string atlasFolderName, string spriteName)
        {
            VAtlas classAtlas = GetAtlas(atlasFolderName);
            if (classAtlas != null)
            {
                return classAtlas.GetSpriteByName(spriteName);
            }
            return null;
        }

    }

}
