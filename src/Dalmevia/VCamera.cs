/*
 * Wraps a Unity Camera. It uses the given camera and that camera's GameObject, or adds a Camera to
 * this.gameobject when none is given. On destroy it removes the component only when
 * specifyGameObject is null, then clears the reference and defers to the base class.
 */
using UnityEngine;

namespace Dalmevia
{
    public abstract class VCamera : VSyncGamObject
    {
        Camera _camera;
        public VCamera(Camera cam = null) : base(cam != null ? cam.gameObject : null)
        {
            if (cam != null)
            {
                _camera = cam;
            }
            else
            {
                _camera = this.gameobject.AddComponent<Camera>();
            }
        }
        public Camera camera
        {
            get
            {
                return _camera;
            }
        }

        public override void DoDestroy()
        {
            if (!isDestroyed)
            {
                if (specifyGameObject == null)
                {
                    GameObject.DestroyImmediate(_camera);
                }
                _camera = null;

            }
            base.DoDestroy();
        }
    }
}
