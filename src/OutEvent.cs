/*
 * Watches left clicks and invokes myEvent when the pointer lands outside the configured region. It
 * also undoes a re-enable that follows a disable within 0.2 seconds, and turns on
 * enableWhenDisable whenever it is disabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class OutEvent : MonoBehaviour
{
    public bool hideOnClickOutside;
    public RectTransform containerRect;
    public RectTransform[] containerRects;
    public GameObject disableWithMe;
    public GameObject enableWhenDisable;
    float disableTime;
    public MyEvent myEvent;

    /// <summary>
    /// realtimeSinceStartup ignores timeScale. disableTime starts at 0, so an enable within the
    /// first 0.2 seconds after startup is also undone.
    /// </summary>
    void OnEnable()
    {
        if (Mathf.Abs(Time.realtimeSinceStartup - disableTime) < 0.2f)
        {
            gameObject.SetActive(false);
        }
    }

    void OnDisable()
    {
        disableTime = Time.realtimeSinceStartup;

        if (enableWhenDisable)
        {
            enableWhenDisable.SetActive(true);
        }
    }

    void LateUpdate()
    {
        if (Input.GetMouseButtonDown(0) && hideOnClickOutside)
        {
            bool hideMe = false;
            // containerRect wins when set; the array is checked only when it is null, and inactive
            // rects in it are skipped. hideMe ends true when the pointer is inside.
            if (containerRect != null)
            {
                hideMe = RectTransformUtility.RectangleContainsScreenPoint(containerRect, Input.mousePosition);
            }
            else
            {
                for (int i = 0; i < containerRects.Length; i++)
                {
                    hideMe |= containerRects[i].gameObject.activeInHierarchy &&
                        RectTransformUtility.RectangleContainsScreenPoint(containerRects[i], Input.mousePosition);
                }
            }
            if (!hideMe && myEvent != null)
            {
                myEvent.Invoke();
            }
        }
    }


    /// <summary>
    /// Serializable so listeners can be assigned in the inspector.
    /// </summary>
    [System.Serializable]
    public class MyEvent : UnityEvent
    {
    }
}
