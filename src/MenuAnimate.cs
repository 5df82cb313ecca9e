/*
 * Slides a UI panel sideways by stepping its anchored x between minus and plus half its width.
 * Enabling it slides it in, disabling it parks it at the start, and animateOutIn slides it out and
 * then back in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// MenuAnimate
/// This simple script will animate a Unity UI when is enabled by Lerping anchoredPosition
/// </summary>
public class MenuAnimate : MonoBehaviour
{
    RectTransform rt;


    void OnEnable()
    {
        StartCoroutine(animate());

    }
    private void OnDisable()
    {
        if (rt == null)
            rt = GetComponent<RectTransform>();
        Vector2 p = rt.anchoredPosition;
        // Parking it at minus half the width means the next enable starts from that side.
        p.x = -rt.sizeDelta.x / 2;
        rt.anchoredPosition = p;
    }

    public void animateOutIn()
    {
        StartCoroutine(animateOutIn_());
    }
    IEnumerator animateOutIn_()
    {
        Vector2 p = rt.anchoredPosition;
        p.x = rt.sizeDelta.x / 2;
        rt.anchoredPosition = p;
        if (rt == null)
            rt = GetComponent<RectTransform>();

        p = rt.anchoredPosition;
        p.x = -rt.sizeDelta.x / 2;

        // Six steps from plus to minus half the width, then a snap and six steps back; with a
        // width of 400 each step moves 80. The waits use real time, so a zero time scale does not
        // stop it.
        for (int i = 0; i <= 5; i++)
        {
            p.x = Mathf.Lerp(rt.sizeDelta.x / 2, -rt.sizeDelta.x / 2, (i / 5f));
            rt.anchoredPosition = p;
            yield return new WaitForSecondsRealtime(.005f);
        }
        p.x = rt.sizeDelta.x / 2;
        rt.anchoredPosition = p;

        p.x = -rt.sizeDelta.x / 2;

        for (int i = 0; i <= 5; i++)
        {
            p.x = Mathf.Lerp(-rt.sizeDelta.x / 2, rt.sizeDelta.x / 2, (i / 5f));
            rt.anchoredPosition = p;
            yield return new WaitForSecondsRealtime(.005f);
        }

        yield return 0;
    }

    IEnumerator animate()
    {

        if (rt == null)
            rt = GetComponent<RectTransform>();

        Vector2 p = rt.anchoredPosition;
        p.x = -rt.sizeDelta.x / 2;

        // i runs from 0 to 5, so the last step lands exactly on plus half the width.
        for (int i = 0; i <= 5; i++)
        {
            p.x = Mathf.Lerp(-rt.sizeDelta.x / 2, rt.sizeDelta.x / 2, (i / 5f));
            rt.anchoredPosition = p;
            yield return new WaitForSecondsRealtime(.005f);
        }
        yield return 0;
    }
}
