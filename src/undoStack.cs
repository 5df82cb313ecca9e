using UnityEngine;

/// <summary>
/// The undo history's length, taken from the undo-limit preference.
/// </summary>
public class undoStack : MonoBehaviour
{
    public static undoStack instance;
    public int[] lengths = { 10, 20, 40, 80 };
    public int stackLength = 20;

    void Awake()
    {
        instance = this;
    }

    public void Update_()
    {
        stackLength = lengths[Mathf.Clamp(Preferences.undoLimit, 0, lengths.Length - 1)];
    }
}
