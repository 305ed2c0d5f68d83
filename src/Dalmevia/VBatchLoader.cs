/*
 * Runs one batch of asset loads as a state machine: Adding, then Loading, then Initing if needed,
 * then Completed, then back to Adding. StartLoad runs the batch's delegate, whose loads may
 * register through AddListenerTarget. DoUpdate then averages the registered loaders' progress each
 * frame. When initing is needed, loading fills the first half of the range and the overridable
 * initing hooks fill the second half.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Dalmevia
{
    public class VBatchLoader : VLogic
    {
        EAssetLoaderState _currentState;
        bool _needIniting;
        Action _assetParseDelegate;
        bool _loadComplete;
        float _tempProgress;
        /// <summary>
        /// Weight of this batch within its parent's total; progress multiplies the batch's own 0..1
        /// value by it.
        /// </summary>
        float _requestProgress = 1.0f;
        Dictionary<string, VLoader> _allRequestList = new Dictionary<string, VLoader>();

        public VBatchLoader(float requestProgress, Action assetParseDelegate, bool needIniting = false)
        {
            _requestProgress = requestProgress;
            _assetParseDelegate = assetParseDelegate;
            _needIniting = needIniting;
        }

        public EAssetLoaderState currentState { get { return _currentState; } }
        public Action assetParseDelegate { get { return _assetParseDelegate; } }
        public bool loadComplete { get { return _loadComplete; } }
        /// <summary>
        /// Example: with weight 0.3 and loading half done, _tempProgress 0.5 gives 0.15.
        /// </summary>
        public virtual float progress { get { return _tempProgress * _requestProgress; } }

        /// <summary>
        /// Loaders are accepted only while the state is Adding and are keyed by bundle short path,
        /// so a repeat path is ignored and the first loader is kept.
        /// </summary>
        public void AddListenerTarget(VLoader info)
        {
            if (_currentState == EAssetLoaderState.Adding)
            {
                if (!_allRequestList.ContainsKey(info.bundleInfo.shortPath))
                {
                    _allRequestList.Add(info.bundleInfo.shortPath, info);
                }
            }
        }
        public void StartLoad()
        {
            // The delegate runs before the switch to Loading, so loads it starts can still
            // register here while the state is Adding.
            if (assetParseDelegate != null)
            {
                assetParseDelegate();
            }
            _currentState = EAssetLoaderState.Loading;
        }

        public override void DoUpdate()
        {
            switch (_currentState)
            {
                case EAssetLoaderState.Adding:
                    break;
                case EAssetLoaderState.Loading:
                    {
                        // A batch with nothing registered counts as fully loaded at once.
                        if (_allRequestList.Count <= 0)
                        {
                            _tempProgress = 1;
                        }
                        else
                        {
                            // Averages the loaders' progress: two loaders at 1.0 and 0.5 give
                            // 0.75.
                            _tempProgress = 0;
                            var e = _allRequestList.GetEnumerator();
                            while (e.MoveNext())
                            {
                                _tempProgress += e.Current.Value.progress;
                            }
                            _tempProgress = _tempProgress / _allRequestList.Count;
                        }

                        if (_needIniting)
                        {
                            // Loading maps to the first half of the range, and Initing begins only
                            // when the halved value is exactly 0.5, that is, when the loaders
                            // average 1.
                            _tempProgress *= 0.5f;
                            if (_tempProgress == 0.5f)
                            {
                                DoAssetIniting();
                                _currentState = EAssetLoaderState.Initing;
                            }
                        }
                        else
                        {
                            if (_tempProgress >= 1.0f)
                                _currentState = EAssetLoaderState.Completed;
                        }
                    }
                    break;
                case EAssetLoaderState.Initing:
                    {
                        // The default GetInitingProgress returns 1, which gives 1.0 and completes
                        // on this same frame.
                        _tempProgress = 0.5f + GetInitingProgress() * 0.5f;
                        if (_tempProgress >= 1.0f)
                            _currentState = EAssetLoaderState.Completed;
                    }
                    break;
                case EAssetLoaderState.Completed:
                    {
                        // Sets loadComplete, which VMultBatchLoader reads to move to the next
                        // batch, then empties the loader list and returns to Adding.
                        _loadComplete = true;
                        LoadComplete();
                        _allRequestList.Clear();
                        _currentState = EAssetLoaderState.Adding;
                    }
                    break;
            }

        }

        protected virtual void DoAssetIniting() { }
        protected virtual float GetInitingProgress() { return 1.0f; }
        protected virtual void LoadComplete() { }
    }
}
