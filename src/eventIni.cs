/*
 * Sets the drag threshold to 30 canvas units at start, so a scale factor of 2 gives 60 pixels.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class eventIni : MonoBehaviour {
    public EventSystem myEventSystem;
    public Canvas canvas;
	void Start () {
        myEventSystem.pixelDragThreshold = Mathf.FloorToInt(30*canvas.scaleFactor);
	}
}
