using UnityEngine;

/// <summary>
/// One component of type T for the whole game: Instance finds the live one, or creates an object
/// named after T that carries it and survives scene loads.
/// </summary>
public class MagicSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
                if (_instance == null)
                {
                    _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    DontDestroyOnLoad(_instance.gameObject);
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// A destroyed instance is forgotten, so the next Instance finds or creates another.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
