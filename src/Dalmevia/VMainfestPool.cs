/*
 * Loads each project's AssetBundleManifest and indexes it so other code can ask which bundles
 * exist. A static table maps each EProject strictly between Min and Max to its manifest path.
 * PreLoadAllManifest requests each of those paths, and OnAssetLoadBack matches the returned path
 * back to its project, caching the manifest and its bundle name list. The query methods answer
 * path and bundle name checks from these tables, so bundle name checks return false until the
 * manifests have loaded back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


namespace Dalmevia
{
    public class VMainfestPool : VNoneInstancePool
    {
        /// <summary>
        /// Filled once by the static constructor and shared by all instances.
        /// </summary>
        public static Dictionary<EProject, string> project2manifestPath;

        public Dictionary<EProject, AssetBundleManifest> project2manifest = new Dictionary<EProject, AssetBundleManifest>();
        Dictionary<AssetBundleManifest, string[]> _manifest2allbundlenames = new Dictionary<AssetBundleManifest, string[]>();

        static VMainfestPool()
        {
            project2manifestPath = new Dictionary<EProject, string>();
            int[] array = Enum.GetValues(typeof(EProject)) as int[];
            EProject project = EProject.Min;
            string assetPrefix = string.Empty;
            for (int i = 0, length = array.Length; i < length; ++i)
            {
                project = (EProject)array[i];
                if (project > EProject.Min && project < EProject.Max)
                {
                    assetPrefix = VTools.GetAssetPathPrefix(project);
                    // The manifest path repeats the project's prefix: a prefix p becomes p/p.
                    project2manifestPath.Add(project, assetPrefix + "/" + assetPrefix);
                }
            }
        }
        public VMainfestPool()
            : base("Manifest")
        {

        }
        /// <summary>
        /// 主 Asset 是否参与依赖检测:该表是对项目清单的引用,所以不存在依赖检测问题
        /// </summary>
        protected override bool mainAssetIsDependAsset
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// 主 Asset 是否需要保存挂起:该表是对项目清单的引用,所以对该资源的释放不调用 Unload
        /// </summary>
        protected override bool saveMainAssetBundle
        {
            get
            {
                return false;
            }
        }

        public Dictionary<AssetBundleManifest, string[]> manifest2allbundlenames { get { return _manifest2allbundlenames; } }

        /// <summary>
        /// 预先加载清单文件,保证时序不出问题
        /// </summary>
        public void PreLoadAllManifest()
        {
            int[] array = Enum.GetValues(typeof(EProject)) as int[];
            EProject project = EProject.Min;
            for (int i = 0, length = array.Length; i < length; ++i)
            {
                project = (EProject)array[i];
                // The ContainsKey check skips any value the static constructor left out of the
                // table.
                if (project > EProject.Min && project < EProject.Max && project2manifestPath.ContainsKey(project))
                    LoadAsset(project2manifestPath[project]);
            }
        }


        protected override void OnAssetLoadBack(string interim, UnityEngine.Object asset)
        {
            base.OnAssetLoadBack(interim, asset);
            var e = project2manifestPath.GetEnumerator();
            while (e.MoveNext())
            {
                if (interim == e.Current.Value)
                {
                    AssetBundleManifest manifest = asset as AssetBundleManifest;
                    // The first load back for a project wins; the manifest is stored even when the
                    // cast gives null, while the bundle name list is cached only for a non-null
                    // manifest, once per manifest.
                    if (!project2manifest.ContainsKey(e.Current.Key))
                    {
                        project2manifest.Add(e.Current.Key, manifest);
                        if (manifest != null && !_manifest2allbundlenames.ContainsKey(manifest))
                        {
                            _manifest2allbundlenames.Add(manifest, manifest.GetAllAssetBundles());
                        }
                    }
                }
            }
        }
        public bool IsMainfestBundlesPath(string shortPath)
        {
            var e = project2manifestPath.GetEnumerator();
            while (e.MoveNext())
            {
                // Suffix match, so a short path with extra leading folders still counts as a
                // manifest path.
                if (shortPath.EndsWith(e.Current.Value))
                {
                    return true;
                }
            }
            return false;
        }
        public bool IsExistedBundleName(string bundleName)
        {
            var e = _manifest2allbundlenames.GetEnumerator();
            while (e.MoveNext())
            {
                // Linear search through each cached manifest's bundle names.
                if (Array.IndexOf(e.Current.Value, bundleName) != -1)
                {
                    return true;
                }
            }
            return false;
        }
        public bool IsValidShortPath(string shortPath)
        {
            // Manifest paths are accepted before any bundle lookup; other paths are valid only
            // when a bundle name can be derived and appears in a loaded manifest.
            if (IsMainfestBundlesPath(shortPath))
            {
                return true;
            }

            string bundleName = VTools.GetBundleNameByShortPath(shortPath);
            if (!string.IsNullOrEmpty(bundleName))
            {
                return IsExistedBundleName(bundleName);
            }
            else
            {
                return false;
            }
        }
    }
}
