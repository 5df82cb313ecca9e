/*
 * Keeps one selected child index for the Button children and passes each button's selected and
 * disabled state to SetButton.State whenever the selection changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A row of item buttons (the children) of which one is selected; disabledItems can't be picked.
/// </summary>
public class UI_ListBox : MonoBehaviour
{
    public int selctedIndex;
    public List<int> disabledItems = new List<int>();
    [System.Serializable] public class Event : UnityEvent<int> { }
    [SerializeField] public Event Onchange;

    void Start()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            // The loop variable is copied so each listener keeps its own index. Indices are child
            // positions, so children without a Button still count.
            int index = i;
            Button b = transform.GetChild(i).GetComponent<Button>();
            if (b != null)
                b.onClick.AddListener(() => set(index));
        }
        updateVisual();
    }

    public void set(int index)
    {
        // A disabled index changes nothing and fires no event; any other index updates the visuals
        // before Onchange receives it.
        if (disabledItems.Contains(index))
            return;
        SetWIthoutTrigger(index);
        if (Onchange != null)
            Onchange.Invoke(selctedIndex);
    }

    public void SetWIthoutTrigger(int index)
    {
        selctedIndex = index;
        updateVisual();
    }

    public void updateVisual()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Button b = transform.GetChild(i).GetComponent<Button>();
            if (b != null)
                SetButton.State(b, i == selctedIndex, disabledItems.Contains(i));
        }
    }
}
