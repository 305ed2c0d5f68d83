/*
 * Sits on a GameObject and passes the EventTrigger begin-drag, drag and end-drag callbacks on to
 * optional delegates. A delegate that is still null makes its event do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MDragEventTriggerListener : EventTrigger 
{
    public delegate	void VoidDelegate(PointerEventData	go);
    public VoidDelegate onBeginDrag;
    public VoidDelegate onDrag;
    public VoidDelegate onEndDrag;

    /// <summary>
    /// Reuses the component if one is already attached, so repeated calls never stack listeners on
    /// the same object.
    /// </summary>
    public static MDragEventTriggerListener Get(GameObject go)
    {
        MDragEventTriggerListener listener = go.GetComponent<MDragEventTriggerListener>();
        if (listener == null) listener = go.AddComponent<MDragEventTriggerListener>();
        return listener;
    }

    public override void OnBeginDrag(PointerEventData	eventData)
    {
        if( null != onBeginDrag )
        {
            onBeginDrag( eventData );
        }
    }

    public override void OnDrag( PointerEventData	eventData)
    {
        if( null != onDrag )
        {
            onDrag( eventData );
        }
    }

    public override void OnEndDrag(PointerEventData	eventData)
    {
        if( null != onEndDrag )
        {
            onEndDrag( eventData);
        }
    }

}
