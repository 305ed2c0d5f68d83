/*
 * A UI component whose GameObject comes from the component pool by prefab name, is placed under a
 * parent, and goes back to that pool on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dalmevia {
    public class VPoolUIComponent : VUIComponent {
        private string _prefabName;

        /// <summary>
        /// The pooled instance is fetched inside the base-constructor argument, so `gameobject` is
        /// already set when this body runs.
        /// </summary>
        public VPoolUIComponent(string prefabName, Transform parent) : base(V.Pool<VComponentPool>().GetInstance(V.UIModule<VUIModule>().GetUIAssetShortPath(prefabName, EUIAsset.Component))) {
            this._prefabName = prefabName;
            if(gameobject != null) {
                if(parent != null) {
                    // The instance takes the parent's layer, so the parent's camera draws it.
                    VTools.SetLayer(gameobject, parent.gameObject.layer, true);
                }
                if(gameobject.transform.parent != parent) {
                    gameobject.transform.SetParent(parent);
                }
            }
            // The transform is reset and the object activated only when the root is a
            // `RectTransform`.
            if(recttransform != null) {
                recttransform.anchoredPosition3D = Vector3.zero;
                recttransform.localScale = Vector3.one;
                recttransform.localEulerAngles = Vector3.zero;
                gameobject.SetActive(true);
            }
        }

        public string prefabName {
            get { return _prefabName; }
        }

        public virtual bool destroyInstance {
            get {
                // False asks the pool to keep the instance for reuse; a subclass can return true
                // instead.
                return false;
            }
        }

        public override void DoDestroy() {
            V.Pool<VComponentPool>().RetrieveInstance(gameobject, destroyInstance);
            base.DoDestroy();
        }

    }
}
