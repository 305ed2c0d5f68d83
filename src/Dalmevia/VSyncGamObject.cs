/*
 * Gives a logic object its GameObject at construction and, on destroy, returns it to the pool it
 * came from. One constructor takes an instance from a given pool by bundle path. The other wraps a
 * supplied GameObject or takes an empty one from VGameObjectPool. DoDestroy uses the stored pool,
 * path and supplied object to choose which pool, if any, gets the object back.
 */
using UnityEngine;

namespace Dalmevia
{
    public abstract class VSyncGamObject : VGameObject
    {
        private VMultInstancePool _syncPool;

        private string _syncBundlePath;

        private GameObject _specifyGameObject;

		public VSyncGamObject(string syncBundlePath_ = "", VMultInstancePool syncPool_ = null)
		{
			_syncPool = syncPool_;

			_syncBundlePath = syncBundlePath_;

            // A pool and a path are needed together. With neither, an empty object comes from
            // VGameObjectPool; with only one, an error is logged and no GameObject is assigned.
            if (_syncPool == null)
			{
				if (!string.IsNullOrEmpty(_syncBundlePath)) 
				{
					Debug.LogError(_syncBundlePath + " 需要指定获取对象的内存池……");
				} 
				else 
				{
					_gameobject = V.Pool<VGameObjectPool>().GetInstance(string.Empty);
				}
			} 
            else 
			{
				if (string.IsNullOrEmpty(_syncBundlePath)) 
				{
					Debug.LogError("需要指定从 " + _syncPool + " 内存池,获取资源的地址……");
				} 
                else 
				{
					_gameobject = _syncPool.GetInstance(_syncBundlePath);
				}
			}

			// Pooled objects are renamed and reset to the world origin with unit scale, so reuse
			// does not carry over an earlier placement.
			if (_gameobject != null)
            {
                _gameobject.name = name;
                _gameobject.transform.position = Vector3.zero;
                _gameobject.transform.eulerAngles = Vector3.zero;
                _gameobject.transform.localScale = Vector3.one;
                VTools.SetLayer(_gameobject);
            }
            else 
			{
				Debug.LogError("需要使用 " + _syncPool + " 预加载 " + _syncBundlePath);
			}
        }

        public VSyncGamObject(GameObject specifyGameObject = null) 
        {
            _specifyGameObject = specifyGameObject;

            // A supplied object is used as is: it is not renamed, moved or relayered.
            if (_specifyGameObject != null) 
            {
                _gameobject = _specifyGameObject;
            }
            else 
            {
                _gameobject = V.Pool<VGameObjectPool>().GetInstance(string.Empty);
                _gameobject.name = name;
                _gameobject.transform.position = Vector3.zero;
                _gameobject.transform.eulerAngles = Vector3.zero;
                _gameobject.transform.localScale = Vector3.one;
                VTools.SetLayer(_gameobject);
            }
        }

		public virtual VMultInstancePool pool
		{
			get { return _syncPool; }
		}

        public GameObject specifyGameObject
        {
            get { return _specifyGameObject; }
        }

        public override void DoDestroy()
        {
            if (!isDestroyed)
            {
                // Supplied objects are never returned. Otherwise the object goes back to the pool
                // it came from: the given pool when a path is set, or VGameObjectPool for an empty
                // object.
                if (_specifyGameObject == null) 
                {
					if (_syncPool == null)
					{
                        if (string.IsNullOrEmpty(_syncBundlePath))
						{
                            V.Pool<VGameObjectPool>().RetrieveInstance(_gameobject);
                        }
					} 
	                else 
					{
					    if (!string.IsNullOrEmpty(_syncBundlePath))
					    {
						    _syncPool.RetrieveInstance(_gameobject);
					    }
					}
				}

                _specifyGameObject = null;
			    _gameobject = null;
            }

			base.DoDestroy();
		}
	}
}
