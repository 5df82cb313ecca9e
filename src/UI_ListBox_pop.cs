using UnityEngine;

/// <summary>
/// The pop-up list of a list box; isON is true while one is open.
/// </summary>
public class UI_ListBox_pop : MonoBehaviour
{
    public static bool isON;

    void OnEnable()
    {
        isON = true;
    }

    void OnDisable()
    {
        isON = false;
    }
}
