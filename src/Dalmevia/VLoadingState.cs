/*
 * Runs a loader as a game state. The args carry the loader, an optional scene and its bundle path,
 * and DoUpdate hands them to the scene loader module on the first running frame. It then polls
 * loader progress; when that reaches exactly 1, it marks the state complete, enters the scene if
 * one was given and clears the load module's dependency list. Unused assets are unloaded both on
 * entry and on leave.
 */
namespace Dalmevia
{
    using System;

    using UnityEngine;

    public sealed class LoadingStateArgs : VGameStateArgs
    {
        public VMultBatchLoader loader;
        public VScene scene;
        public string sceneBundlePath;
        /// <summary>
        /// 加载Loading资源
        /// </summary>
        /// <param name="loader_"></param>
        /// <param name="scene_"></param>
        /// <param name="sceneBundlePath_"></param>
        /// <param name="cb"></param>
        /// <param name="progressStart"></param>
        /// <param name="progressEnd"></param>
        /// <param name="args_"></param>
        public LoadingStateArgs(VMultBatchLoader loader_, VScene scene_, string sceneBundlePath_, Action<bool> cb = null, float progressStart = 0, float progressEnd = 1, params object[] args_) : base(cb, progressStart, progressEnd)
        {
            loader = loader_;
            scene = scene_;
            sceneBundlePath = sceneBundlePath_;
            args = args_;
        }
        /// <summary>
        /// No callback and the default 0..1 range; args is left unset.
        /// </summary>
        public LoadingStateArgs(VMultBatchLoader loader_, VScene scene_, string sceneBundlePath_) : base(null)
        {
            loader = loader_;
            scene = scene_;
            sceneBundlePath = sceneBundlePath_;
        }
        /// <summary>
        /// Loader-only form, with no scene or bundle path.
        /// </summary>
        public LoadingStateArgs(VMultBatchLoader loader_, Action<bool> cb = null, float progressStart = 0, float progressEnd = 1) : base(cb, progressStart, progressEnd)
        {
            loader = loader_;
        }
        
    }

    public class VLoadingState : VGameState
    {
        private LoadingStateArgs _loadingStateArgs;
        private bool _startloader = false;
        public VLoadingState(VGameMachine machine) : base(machine)
        {

        }

        /// <summary>
        /// Maps loader progress 0..1 into the args range; for example, range 0.2..0.6 with the
        /// loader at 0.5 gives 0.4.
        /// </summary>
        public override float progress
        {
            get
            {
                if(null != _loadingStateArgs && null != _loadingStateArgs.loader)
                {
                    return _loadingStateArgs.progressStart + _loadingStateArgs.loader.progress * (_loadingStateArgs.progressEnd - _loadingStateArgs.progressStart);
                }
                return base.progress;
            }
        }
        /// <summary>
        /// Args must be LoadingStateArgs with a loader; otherwise DoComplete is told false. When
        /// base.DoEnter refuses, it has already reported the failure, so no second DoComplete is
        /// made here.
        /// </summary>
        public override bool DoEnter(VState preState, VStateArgs stateArgs)
        {
            bool result_ = true;
            LoadingStateArgs loadingState_ = stateArgs as LoadingStateArgs;
            if (null == loadingState_ || null == loadingState_.loader)
            {
                Debug.LogError("Loading状态参数异常，无法进入Loading!");
                result_ = false;
            }

            if(result_)
            {
                if (base.DoEnter(preState, stateArgs))
                {
                    _loadingStateArgs = loadingState_;
                    Resources.UnloadUnusedAssets();
                    // Reset so that DoUpdate starts the loader on the first running frame.
                    _startloader = false;
                    return true;
                }
                return false;
            }
            DoComplete(stateArgs, false);
            return false;
        }
        public override void DoUpdate()
        {
            base.DoUpdate();
            if(_phase == EStatePhase.Doing)
            {
                // The flag makes the start happen once. A failed start ends the state without
                // entering a scene.
                if(!_startloader)
                {
                    _startloader = true;
                    
                    if(!V.SceneLoaderModule().EnterLoading(_loadingStateArgs.loader, _loadingStateArgs.sceneBundlePath, _loadingStateArgs.scene, _loadingStateArgs.args))
                    {
                        Debug.LogError("进入 " + _loadingStateArgs.loader.GetType()+" 失败……");
                        _phase = EStatePhase.Complete;
                    }
                }
                else if (_loadingStateArgs.loader.progress == 1)
                {
                    // Completion requires the loader progress to equal exactly 1, compared as a
                    // float.
                    _phase = EStatePhase.Complete;
                    if(null != _loadingStateArgs.scene)
                    {
                        // Only a VSceneLoader can be passed to EnterScene; any other loader logs
                        // an error and the scene is skipped.
                        if(_loadingStateArgs.loader is VSceneLoader)
                        {
                            V.SceneMudule<VSceneModule>().EnterScene(_loadingStateArgs.scene, _loadingStateArgs.loader as VSceneLoader, _loadingStateArgs.args);
                        }
                        else
                        {
                            Debug.LogError("只有使用WSceneLoader加载的资源才可以进入VScene……");
                        }
                    }
                    V.LoadModule().ClearDependBundleList();
                }
            }
        }
        /// <summary>
        /// Leaving is refused only while args are set, the phase is not Complete and the loader is
        /// not at 1. If any one of those fails, the base decides.
        /// </summary>
        public override bool DoLeave(VState nextState)
        {
            if (null != _loadingStateArgs && _phase != EStatePhase.Complete && _loadingStateArgs.loader.progress != 1)
            {
                return false;
            }

            if (base.DoLeave(nextState))
            {
                _startloader = false;
                Resources.UnloadUnusedAssets();
                return true;
            }
            return false;
        }
    }
}
