/*
 * Sets a button's normal and highlighted alpha: 1 when on, 0.4 when off, and 0.2 when off with
 * totaly.
 */
using UnityEngine;
using UnityEngine.UI;

public static class SetButton
{
    public static void State(Button btn,bool on, bool totaly = false)
    {
        ColorBlock clrblk = btn.colors;
        clrblk.normalColor = new Color(1, 1, 1, (0.4f / ((!on&&totaly)?2:1)) + (on ? 0.6f : 0f));
        clrblk.highlightedColor = clrblk.normalColor;
        btn.colors = clrblk;
    }
}
