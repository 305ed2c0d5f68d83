/*
 * Holds the current VScene, drives it while it is active, and raises events when a scene is
 * entered or left.
 */
using UnityEngine;
using System;

namespace Dalmevia
{
    public class VSceneModule : VModule
    {

        #region member fields
        VScene _currentScene;
        #endregion
        #region constructor
        public VSceneModule()
        {
        }
        #endregion

        public event Action<VScene> onEnterScene;
        public event Action<VScene> onLeaveScene;

        #region properties
        public VScene currentScene { get { return _currentScene; } }
        #endregion

        #region Methods of VSceneModule
        public bool EnterScene(VScene nextScene, VSceneLoader nextLoader, params object[] args_)
        {
            if (nextScene == null)
                return false;

            // Assigned before Enter is tried, so a refused scene still becomes currentScene but is
            // not driven and raises no event.
            _currentScene = nextScene;

            if (nextScene.Enter(nextLoader, args_))
            {
                AddToDirveList(_currentScene);
                if (onEnterScene != null)
                {
                    onEnterScene(_currentScene);
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        public void LeaveCurrent()
        {
            // The scene is captured before the field is cleared, so onLeaveScene receives the
            // scene that was left; with no current scene, no event is raised.
            VScene scene = _currentScene;
            if (_currentScene != null)
            {
                RemoveFromDirveList(new VLogic[] { _currentScene }, false, true);
            }
            _currentScene = null;

            if (scene != null && onLeaveScene != null)
            {
                onLeaveScene(scene);
            }
        }

        #endregion
    }
}
