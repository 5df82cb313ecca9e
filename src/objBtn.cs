/*
 * Detects a long press. While pressed it adds up the held time, copies it to
 * objectsManager.holdTime, and at 0.2 seconds shows the manager's popup for index, once per press.
 * A press hides the popup and resets the time, so a release before 0.2 s never shows it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class objBtn : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public int index;

    public ObjectsManager objectsManager;


    float holdTime_;
    bool down = false;

    public void OnPointerDown(PointerEventData eventData)
    {
        down = true;
        holdTime_ = 0;
        objectsManager.holdTime = 0;
        objectsManager.popUp.SetActive(false);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        down = false;
        holdTime_ = 0;
        Debug.Log("OnPointerUp " + index);
    }

    void LateUpdate()
    {

        // The timer stops counting at 2 seconds.
        if (holdTime_ < 2 && down)
        {
            holdTime_ += Time.deltaTime;
            objectsManager.holdTime = holdTime_;
        }

        if (holdTime_ >= 0.2f && down)
        {
            // Clearing down ends counting, so the popup is shown only once per press.
            down = false;
            objectsManager.showPopUp(index);
        }

    }
}
