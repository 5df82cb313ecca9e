/*
 * Gives an InputField keyboard focus and makes it the EventSystem's current selection.
 */
using UnityEngine;
using UnityEngine.UI;

public static class uiMeth
{
    public static void FocusOn(this InputField inf)
    {
        inf.ActivateInputField();
        inf.Select();
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(inf.gameObject);
    }
}
