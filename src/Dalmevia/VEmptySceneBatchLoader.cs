/*
 * Batch whose initing step loads the scene at the path "Dalmevia/Empty" and completes only once
 * that scene is the active one.
 */
using UnityEngine.SceneManagement;
using System;
using System.IO;

namespace Dalmevia
{
    public class VEmptySceneBatchLoader : VBatchLoader
    {
        float _initingProgress;
        UnityEngine.AsyncOperation _asyncOperationn;
        string _sceneName;

        public VEmptySceneBatchLoader(float requestProgress, Action assetParseDelegate)
            : base(requestProgress, assetParseDelegate, true)
        {
            // Strips the folder and the extension, so the name compared with the active scene is
            // "Empty".
            _sceneName = System.IO.Path.GetFileNameWithoutExtension("Dalmevia/Empty");
        }

        public override void DoUpdate()
        {
            base.DoUpdate();

            // Runs after base.DoUpdate, so the initing progress of 1 set here is read on the next
            // frame.
            if (_asyncOperationn != null && _asyncOperationn.isDone)
            {
                if (SceneManager.GetActiveScene().name == _sceneName)
                {
                    _asyncOperationn = null;
                    _initingProgress = 1;
                }
            }
        }
        protected override void DoAssetIniting()
        {
            base.DoAssetIniting();
            _asyncOperationn = SceneManager.LoadSceneAsync("Dalmevia/Empty");
        }
        protected override float GetInitingProgress()
        {
            if (_asyncOperationn != null)
            {
                // Scaled by 0.99 so the operation alone never reaches 1; completion waits for the
                // active scene name check in DoUpdate.
                _initingProgress = _asyncOperationn.progress * 0.99f;
            }
            return _initingProgress;
        }

        protected override void LoadComplete()
        {
            base.LoadComplete();

            _asyncOperationn = null;
            _sceneName = string.Empty;
            _initingProgress = 0;
        }
    }
}
