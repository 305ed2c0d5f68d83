/*
 * Batch whose initing step loads the named scene with SceneManager.LoadSceneAsync, and which
 * completes once that scene becomes active.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
namespace Dalmevia
{
    public class VSceneBatchLoader: VBatchLoader
    {
        float _initingProgress;
        AsyncOperation _asyncOperationn;
        string _sceneName;

        public VSceneBatchLoader(string sceneName, float requestProgress, Action assetParseDelegate) 
            : base(requestProgress, assetParseDelegate, true)
        {
            _sceneName = sceneName;
        }

        public override void DoUpdate()
        {
            base.DoUpdate();

            if (_asyncOperationn != null)
            {
                // Completion depends on the active scene name, not on isDone, so the batch
                // finishes as soon as a scene with this name is active.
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
            _asyncOperationn = SceneManager.LoadSceneAsync(_sceneName);
        }
        protected override float GetInitingProgress()
        {
            if (_asyncOperationn != null)
            {
                // Capped at 0.99 of the operation's progress, so only the name check can produce
                // 1.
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
