/*
 * Startup loader that runs four weighted batches in order: manifests, shader bundles, static data
 * sheets, then shader warm-up and pooled instances. The weights 0.1, 0.3, 0.4 and 0.2 add up to
 * 1.0. Each batch starts only after the previous one completes, so later steps can read the
 * manifests loaded by the first. Enter refuses to run again on an instance once LoadComplete has
 * set _hasExecuted.
 */
using UnityEngine;
using System;
namespace Dalmevia
{
    public class VLaunchLoader : VMultBatchLoader
    {
        bool _hasExecuted;

        public VLaunchLoader()
        {
        }

        #region Methods of VSceneLoader
        public override bool Enter(string sceneBundlePath_ = "", VScene enterScene_ = null, params object[] args_)
        {
            // _hasExecuted is set in LoadComplete, so a second Enter is rejected only once the
            // first run has finished.
            if (_hasExecuted)
            {
                Debug.LogError(GetType() + " 在游戏生命周期内只运行执行一次……");
                return false;
            }

            AddLoader(new VBatchLoader(0.1f, LoadAllMainfest, false));
            AddLoader(new VBatchLoader(0.3f, LoadAllShader, false));
            AddLoader(new VBatchLoader(0.4f, LoadAllStaticData, false));
            AddLoader(new VBatchLoader(0.2f, LoadOtherAssets, false));

            return base.Enter(sceneBundlePath_, enterScene_, args_);
        }

        #endregion
        protected override void LoadComplete()
        {
            base.LoadComplete();

            _hasExecuted = true;
        }

        // 加载所有的 mainfest 文件
        void LoadAllMainfest()
        {
            V.Pool<VMainfestPool>().PreLoadAllManifest();
        }
        // 加载所有的 Shader
        static bool _warmupAllShaders = false;

        void LoadAllShader()
        {
            string shaderExtension = ".shader";
            var eProjects = VTools.ToDynList(V.Pool<VMainfestPool>().project2manifest.Keys);

            EProject project;
            AssetBundleManifest manifest;
            string[] allbundleNames;
            string path;
            for (int i = 0, length = eProjects.Count; i < length; ++i)
            {
                project = eProjects[i];
                // Projects whose manifest is null, or that have no cached bundle list, are
                // skipped; both tables are filled when the manifests from the first batch load
                // back.
                if (V.Pool<VMainfestPool>().project2manifest.TryGetValue(project, out manifest) && manifest != null
                    && V.Pool<VMainfestPool>().manifest2allbundlenames.TryGetValue(manifest, out allbundleNames))
                {
                    for (int j = 0, count = allbundleNames.Length; j < count; ++j)
                    {
                        path = VTools.GetAssetPathPrefix(project) + "/" + allbundleNames[j];
                        // Only bundles whose names end in .shader are loaded, under the project's
                        // asset path prefix.
                        if (allbundleNames[j].EndsWith(shaderExtension))
                            V.Pool<VShaderPool>().LoadAsset(path);
                    }
                }
            }
        }

        protected virtual void LoadAllStaticData()
        {
            string staticDataPrefix = "Assets/VXlsxAssets".ToLower();
            string assetExtension = ".asset";

            // Requires an EProject.Resources entry in both tables; the indexers throw if the
            // manifest batch did not record one.
            AssetBundleManifest manifest_source = V.Pool<VMainfestPool>().project2manifest[EProject.Resources];
            if (manifest_source != null)
            {
                foreach (string bundleName in V.Pool<VMainfestPool>().manifest2allbundlenames[manifest_source])
                {
                    // The prefix is lowercased before the Contains test, and only names ending in
                    // .asset are loaded.
                    if (bundleName.Contains(staticDataPrefix) && bundleName.EndsWith(assetExtension))
                        V.Pool<VSheetDataPool>().LoadAsset(VTools.GetAssetPathPrefix(EProject.Resources) + "/" + bundleName);
                }
            }
        }

        protected virtual void LoadOtherAssets()
        {
            // The flag is static, which limits Shader.WarmupAllShaders to one call per process
            // even across loader instances.
            if (!_warmupAllShaders)
            {
                _warmupAllShaders = true;
                Shader.WarmupAllShaders();
            }

            V.Pool<VGameObjectPool>().PreInstances(string.Empty, 200, null);
        }       
    }
}
