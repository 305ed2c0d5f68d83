/*
 * Drives one VMultBatchLoader at a time and drops it once its progress reaches 1. EnterLoading
 * leaves the current scene, enters the new loader and swaps it into the drive list. DoLateUpdate
 * removes the loader after it completes.
 */
using UnityEngine;

namespace Dalmevia
{
    public class VSceneLoadModule : VModule
    {
        VLaunchLoader _launchLoader;
        VMultBatchLoader _currentLoader;

        public VSceneLoadModule()
        {
            _launchLoader = new VLaunchLoader();
        }

        public VSceneLoadModule(VLaunchLoader launchLoader_ = null)
        {
            _launchLoader = launchLoader_;
            if (_launchLoader == null)
            {
                _launchLoader = new VLaunchLoader();
            }
        }

        public VLaunchLoader launchLoader { get { return _launchLoader; } }
        public VMultBatchLoader currentLoader { get { return _currentLoader; } }

        public bool EnterLoading(VMultBatchLoader loader, string sceneBundlePath_ = "", VScene enterScene_ = null, params object[] args_)
        {
            if (loader == null)
                return false;

            // Calling again with the loader that is still running returns true without restarting
            // it; a finished or different loader starts a new run.
            if (loader != _currentLoader || loader.progress == 1)
            {
                // The current scene is left before Enter, even if Enter then fails.
                V.SceneMudule().LeaveCurrent();
                if (loader.Enter(sceneBundlePath_, enterScene_, args_))
                {
                    if (_currentLoader != null)
                        RemoveFromDirveList(new VLogic[] { _currentLoader }, false, true);
                    _currentLoader = loader;
                    AddToDirveList(_currentLoader);
                    return true;
                }
            }
            else
            {
                return true;
            }
            return false;
        }

        public override void DoLateUpdate()
        {
            base.DoLateUpdate();
            // Exactly 1 is set only in the loader's Complete pass, so removal follows the frame
            // that called LoadComplete.
            if (_currentLoader != null && _currentLoader.progress == 1)
            {
                RemoveFromDirveList(new VLogic[] { _currentLoader }, false, false);
                _currentLoader = null;
            }
        }
    }
}
