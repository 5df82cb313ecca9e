/*
 * Whenever the object is enabled, its RectTransform's anchored y is set back to zero and x is
 * kept.
 */
using UnityEngine;

public class resetScroll : MonoBehaviour
{

    RectTransform rectTransform;
    void OnEnable()
    {
        if (!rectTransform) rectTransform = gameObject.GetComponent<RectTransform>();
        Vector2 p = rectTransform.anchoredPosition;
        p.y = 0f;
        rectTransform.GetComponent<RectTransform>().anchoredPosition = p;
    }
}
