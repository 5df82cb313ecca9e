/*
 * Makes a switch-style toggle. A click flips isOn, raises Onchange with the new value, and slides
 * the handle between minus and plus a quarter of the track width. set changes the state from code
 * without raising Onchange. While a slide runs, the switching flag blocks clicks and any
 * non-immediate set call. With executeATstart, the toggle adds itself to
 * Inputs.instance.mytoggles, skipping the add if it is already listed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

public class myToggle : MonoBehaviour
{
    /// <summary>
    /// Read at Awake, once the serialized values are applied.
    /// </summary>
    public bool executeATstart = false;//add mytoggle to Inputs instance mytoggles list
    /// <summary>
    /// The serializable subclass lets bool listeners be bound in the inspector.
    /// </summary>
    [System.Serializable] public class Event : UnityEvent<bool> { }//generate public Event Onchange public var
    [SerializeField] public Event Onchange;

    void Awake()
    {
        // Fails if Inputs.instance is null when the component wakes.
        if (executeATstart == true && !Inputs.instance.mytoggles.Contains(this))
        {
            Inputs.instance.mytoggles.Add(this);
        }
    }

    public bool isOn;
    public Sprite toggleOn;
    public Sprite toggleOff;

    bool switching;
    public RectTransform handle;
    public RectTransform thisRect;
 
    void Start()
    {
        // Clicks made mid-slide are dropped. Onchange fires before the visual update starts.
        GetComponent<Button>().onClick.AddListener(delegate {
            if (switching)
                return;
            isOn = !isOn;
            Onchange.Invoke(isOn);
            updateVisual();
            
        });

        // The stored state is drawn instantly at Start, with no animation.
        updateVisual(true);
        
    }

    public void set(bool state, bool now = false)
    {
        // Passing now forces the change through even mid-slide, and updateVisual then stops the
        // running slide.
        if (now == true)
            switching = false;
        if (switching)
            return;
        isOn = state;
        updateVisual(now);
    }

    void updateVisual(bool now = false)
    {
        // An inactive object cannot run coroutines, so in that case the handle snaps into place.
        if (now || !gameObject.activeInHierarchy)
        {
            if (slide != null) StopCoroutine(slide);
            // For a width of 80, the handle sits at +20 when on and -20 when off.
            float xPos = isOn ? (thisRect.sizeDelta.x / 4) : -(thisRect.sizeDelta.x / 4);
            handle.anchoredPosition = new Vector2(xPos, handle.anchoredPosition.y);
            GetComponent<Image>().color = isOn ? new Color32(24, 150, 24, 255) : new Color32(105, 105, 105, 255);
            handle.GetComponent<Image>().color = isOn ? new Color32(255, 255, 255, 255) : new Color32( 180, 180, 180, 255);
            switching = false;
        }
        else
        {
            // The coroutine is kept so that an immediate update can stop it.
            slide = StartCoroutine(slideHandle());

        }
       
    }

    private Coroutine slide;

    IEnumerator slideHandle()
    {
        switching = true;
        float size = thisRect.sizeDelta.x / 4;
        // The slide starts at the opposite end. Turning on with size 20 moves the handle from -20
        // to +20.
        float xPos = isOn ? -size : size;
        handle.anchoredPosition = new Vector2(xPos, handle.anchoredPosition.y);
       
        // Seven steps cover 0 to 6/6 of the track, ending at the far end, and the colours only
        // change once it is done.
        if (isOn)
            for (int i = 0; i <= 6; i++)
            {
                handle.anchoredPosition = new Vector2((xPos + ((size * 2) * ((float)i / 6))), handle.anchoredPosition.y);
                yield return new WaitForSecondsRealtime(0.01f);
            }
        else
            for (int i = 0; i <= 6; i++)
            {
                handle.anchoredPosition = new Vector2((xPos - ((size * 2) * ((float)i / 6))), handle.anchoredPosition.y);
                yield return new WaitForSecondsRealtime(0.01f);
            }

        GetComponent<Image>().color = isOn ? new Color32(24, 150, 24, 255) : new Color32(105, 105, 105, 255);
        handle.GetComponent<Image>().color = isOn ? new Color32(255, 255, 255, 255) : new Color32(180, 180, 180, 255);
        switching = false;

        
    }
}
