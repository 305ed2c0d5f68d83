/*
 * Base scene that records the VSceneLoader it was entered with; subclasses limit which loaders
 * they accept by overriding Enter.
 */
using UnityEngine;

namespace Dalmevia
{
    public class VScene : VLogic
    {
        VSceneLoader _sceneLoader;

        public VScene()
        {
        }

        public VSceneLoader sceneLoader { get { return _sceneLoader; } }

        #region Methods of VSceneModule
        public virtual bool Enter(VSceneLoader loader, params object[] args_)
        {
            // A null loader refuses entry and leaves any earlier loader in place.
            if (loader != null)
            {
                _sceneLoader = loader;
                if (V.logEnable) Debug.Log("成功进入 " + GetType());
                return true;
            }
            else
            {
                Debug.LogError("缺少SceneLoader,无法进入场景……");
            }
            return false;
        }
        #endregion
    }
}
