/*
 * Splits entering a scene into three weighted batches that total 1.0. They are: switching to the
 * empty scene (0.1), loading other assets (0.25), and loading the target scene's bundles plus the
 * scene itself (0.65).
 */
using UnityEngine;

namespace Dalmevia
{
    public abstract class VSceneLoader : VMultBatchLoader
    {
        protected VScene _scene;
        string _sceneBundlePath;
        AsyncOperation _asyncOperation;


        protected VSceneLoader()
        {

        }

        public VScene scene { get { return _scene; } }
        public string sceneBundlePath { get { return _sceneBundlePath; } }

        #region Methods of VSceneLoader

        public override bool Enter(string sceneBundlePath_ = "", VScene enterScene_ = null, params object[] args_)
        {
            if (string.IsNullOrEmpty(sceneBundlePath_))
            {
                Debug.LogError("进入 " + GetType() + " 必须指定场景资源地址……");
            }
            else
            {
                // The scene name is the file name without its extension; for example,
                // levels/town.unity3d gives town.
                string sceneName = System.IO.Path.GetFileNameWithoutExtension(sceneBundlePath_);
                AddLoader(new VEmptySceneBatchLoader(0.1f, null));
                AddLoader(new VBatchLoader(0.25f, LoadOtherAssets, false));
                AddLoader(new VSceneBatchLoader(sceneName, 0.65f, LoadSceneAssets));

                if (base.Enter(sceneBundlePath_, enterScene_, args_))
                {
                    // Stored only after base.Enter succeeds; LoadSceneAssets reads
                    // _sceneBundlePath later, when the scene batch starts.
                    _scene = enterScene_;
                    _sceneBundlePath = sceneBundlePath_;
                    return true;
                }
            }
            return false;
        }

        protected void LoadSceneAssets()
        {
            var listInfo = VTools.GetAssetDependInfoList(_sceneBundlePath);
            // Requests each dependency bundle, from the last entry to the first.
            for (int i = listInfo.Count - 1; i >= 0; --i)
            {
                V.LoadModule().LoadBundle(listInfo[i], null, true, false, false);
            }
        }
        #endregion

        protected virtual void LoadOtherAssets() { }

    }
}
