using UnityEngine;

namespace Dalmevia
{
    /// <summary>
    /// Base of every panel and component view; it only marks the view on a UI prefab's root, where
    /// VBasePanel finds it.
    /// </summary>
    public class VUIView : MonoBehaviour
    {
    }
}
