/*
 * Unity's event system calls OnPointerDown when this object is pressed. It also declares a
 * clickEvent field.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InvisibleBGCtrl : MonoBehaviour ,IPointerDownHandler
{

	clickEvent _parentCtrl;

	public void setParentCtrl(clickEvent ctrl)
	{
	}

	public void OnPointerDown (PointerEventData eventData)
	{
	}
}
