using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A round brush outline drawn on the UI: size is its diameter in canvas pixels.
/// </summary>
public class Shape : MonoBehaviour
{
    public float size;
    public Color color = Color.white;

    public void Update_()
    {
        ((RectTransform)transform).sizeDelta = new Vector2(size, size);
        Graphic graphic = GetComponent<Graphic>();
        if (graphic != null)
            graphic.color = color;
    }
}
