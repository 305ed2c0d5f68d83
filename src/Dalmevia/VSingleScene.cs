/*
 * Scene that accepts only a VSingleSceneLoader or a subclass of it, and otherwise refuses entry
 * without logging.
 */
using UnityEngine;
namespace Dalmevia
{
    public class VSingleScene : VScene
    {
        public VSingleScene()
        {
        }

        public override bool Enter(VSceneLoader loader, params object[] args_)
        {
            if (loader is VSingleSceneLoader)
            {
                return base.Enter(loader, args_);
            }
            return false;
        }
    }
}
