/*
 * Wraps an existing GameObject and caches its `VUIView` and `RectTransform` at construction.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dalmevia {
    /// <summary>
    /// 对象池不会关心该类回收
    /// </summary>
    public class VUIComponent : VLogic {
        private GameObject _gameobject;
        private RectTransform _recttransform;
        private VUIView _view;

        public VUIComponent(GameObject gb) {
            _gameobject = gb;
            if(_gameobject != null) {
                // Only the object itself is searched for the view, unlike `VBasePanel`, which also
                // searches ancestors.
                _view = _gameobject.GetComponent<VUIView>();
                _recttransform = _gameobject.transform as RectTransform;
            }
        }

        public GameObject gameobject {
            get { return _gameobject; }
        }

        public RectTransform recttransform {
            get { return _recttransform; }
        }

        public Transform transform {
            // This returns the cached `RectTransform`, so it is null when the root has a plain
            // `Transform`.
            get { return _recttransform; }
        }

        public T GetView<T>() where T : VUIView {
            return _view as T;
        }

    }
}
