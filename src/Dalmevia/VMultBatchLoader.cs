/*
 * Runs a list of weighted VBatchLoader batches one after another and reports their combined
 * progress. Batches can be added only while the state is Waiting. Enter switches to Loading, and
 * DoUpdate then drives the current batch and starts the next unfinished one when it completes. A
 * final Complete pass calls LoadComplete, clears the list and returns to Waiting.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Dalmevia
{
    /// <summary>
    /// 负载类: 同场景加载的过程会相对复杂,该任务类实现了将场景资源的加载与场景解析按组划分,以方便功能的执行与扩展（比如 LOADing 页面的加载,或者在另一个场景中解析并加载本场景中的资源以缩短切换的距离）;
    /// 一组工作包至少分为两部分:
    /// 1：资源信息的加载
    /// 2：对加载信息的解析
    /// </summary>
    public class VMultBatchLoader : VLogic
    {
        #region member fields
        EWMultBatchLoaderState _currentState;
        List<VBatchLoader> _allBatchLoader = new List<VBatchLoader>();
        VBatchLoader _currentBatch;
        float _progress;
        #endregion
        #region constructor
        public VMultBatchLoader()
        {

        }
        #endregion

        #region properties
        public EWMultBatchLoaderState currentState { get { return _currentState; } }
        public float progress { get { return _progress; } }
        #endregion


        protected void AddLoader(VBatchLoader loader)
        {
            if (loader == null)
                return;

            // The same instance twice is ignored silently; a different batch with the same
            // delegate is rejected with an error below.
            if (_allBatchLoader.Contains(loader))
            {
                return;
            }

            if (_currentState == EWMultBatchLoaderState.Waiting)
            {
                float tempTatal = 0.0f;
                foreach (VBatchLoader batchLoader in _allBatchLoader)
                {
                    // Delegate equality compares target and method, so two batches bound to the
                    // same method on the same object count as duplicates, as do two batches with
                    // null delegates.
                    if (loader.assetParseDelegate == batchLoader.assetParseDelegate)
                    {
                        Debug.LogError("重复的加载需求!");
                        return;
                    }
                    tempTatal += batchLoader.progress;
                }
                if (tempTatal + loader.progress > 1.0f)
                {
                    Debug.LogError("总进度大于1,当前不可追加下载任务!");
                    return;
                }

                _allBatchLoader.Add(loader);
            }
            else
            {
                Debug.LogError(_currentState.ToString() + " 状态下不能再追加加载请求," + loader.ToString());
            }
        }
        public void AddListenerTarget(VLoader unit)
        {
            // With no batch running, the registration is dropped.
            if (_currentBatch != null)
            {
                _currentBatch.AddListenerTarget(unit);
            }
        }

        #region Methods of VSceneLoader

        public virtual bool Enter(string sceneBundlePath_ = "", VScene enterScene_ = null, params object[] args_)
        {
            // Entry is possible only from Waiting; during a run or its Complete pass this returns
            // false.
            if (_currentState == EWMultBatchLoaderState.Waiting)
            {
                _currentState = EWMultBatchLoaderState.Loading;
                return true;
            }
            return false;
        }
        #endregion

        protected virtual void LoadComplete()
        {

        }
        #region Methods of VLogic
        public override void DoUpdate()
        {
            switch (_currentState)
            {
                case EWMultBatchLoaderState.Loading:
                    {
                        if (_currentBatch != null)
                        {
                            // A finished batch is released here, and the loop below starts the
                            // next one in the same frame.
                            if (_currentBatch.loadComplete)
                            {
                                _currentBatch = null;
                            }
                            else
                            {
                                _currentBatch.DoUpdate();
                            }
                        }
                        _progress = 0;
                        for (int i = 0, length = _allBatchLoader.Count; i < length; ++i)
                        {
                            // Only the first unfinished batch is started, because _currentBatch is
                            // no longer null after it.
                            if (_currentBatch == null && !_allBatchLoader[i].loadComplete)
                            {
                                _currentBatch = _allBatchLoader[i];
                                _currentBatch.StartLoad();
                            }
                            // Sums the weighted progress of all batches, finished or not: the
                            // launch loader's weights of 0.1, 0.3, 0.4 and 0.2 give 1.0 once all
                            // are done.
                            _progress += _allBatchLoader[i].progress;
                        }
                        // A null _currentBatch after the loop means every batch reported
                        // loadComplete; progress is held at 0.99 so that exactly 1 appears only in
                        // the Complete pass.
                        if (_progress >= 1.0f || _currentBatch == null)
                        {
                            _progress = 0.99f;
                            _currentState = EWMultBatchLoaderState.Complete;
                        }
                    }
                    break;
                case EWMultBatchLoaderState.Complete:
                    {
                        // VSceneLoadModule waits for this exact 1.0 before it drops the loader.
                        _progress = 1.0f;
                        LoadComplete();
                        _allBatchLoader.Clear();
                        _currentState = EWMultBatchLoaderState.Waiting;
                    }
                    break;
            }
        }
        #endregion
    }
}
