/*
 * Lets code react to presses on any GameObject: Get returns that object's single listener, and
 * each pointer-down calls onDown with the listener's own object when a handler is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Dalmevia
{
    /// <summary>
    /// Hands a press on its object to onDown, with that object.
    /// </summary>
    public class VEventTriggerListener : EventTrigger
    {
        public delegate void VoidDelegate(GameObject go);
        public VoidDelegate onDown;

        public static VEventTriggerListener Get(GameObject go)
        {
            VEventTriggerListener listener = go.GetComponent<VEventTriggerListener>();
            // Reusing the existing component keeps the handlers set by earlier Get calls.
            if (listener == null) listener = go.AddComponent<VEventTriggerListener>();
            return listener;
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (onDown != null)
            {
                onDown(gameObject);
            }
        }
    }
}
