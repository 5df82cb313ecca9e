/*
 * Holds inspector-assigned events for down, up and drag. As an IPointerUpHandler, only the up
 * handler invokes one, upEvent.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class PointerEvents : MonoBehaviour, IPointerUpHandler
{

    public MyEvent downEvent;
    public MyEvent upEvent;
    public MyEvent dragEvent;
    [System.Serializable]
    public class MyEvent : UnityEvent { }

    public void OnPointerUp(PointerEventData data)
    {
        if (upEvent != null)
        {
            upEvent.Invoke();
        }
    }
}
