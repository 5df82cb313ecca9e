using UnityEngine;

/// <summary>
/// The main UI canvas: its scale factor and the size of the screen it covers.
/// </summary>
public class uiCanvas : MonoBehaviour
{
    public static uiCanvas dis;

    public float scaleFactor { get { return GetComponent<Canvas>().scaleFactor; } }

    void Awake()
    {
        dis = this;
    }

    public static Vector2 GetMainGameViewSize()
    {
        return new Vector2(Screen.width, Screen.height);
    }
}
