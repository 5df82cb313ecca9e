using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The colour picker of the ColorPicker prefab: red, green and blue sliders. A colour it is given or
/// that is picked (done) is written into colorDisplay and reported through delgate.
/// </summary>
public class CustomColorPicker : MonoBehaviour
{
    public delegate void Delegate();
    public Color startingColor = Color.white;
    public Image colorDisplay;
    public Delegate delgate;
    public Text headerText;
    public Slider[] channels = new Slider[0];
    public Image preview;

    void Start()
    {
        setColor(startingColor);
    }

    public void setColor(Color color)
    {
        for (int i = 0; i < channels.Length; i++)
            channels[i].value = color[i];
        show(color);
    }

    /// <summary>
    /// The picked colour from the sliders; the picker closes.
    /// </summary>
    public void done()
    {
        Color color = Color.white;
        for (int i = 0; i < channels.Length; i++)
            color[i] = channels[i].value;
        show(color);
        gameObject.SetActive(false);
    }

    void show(Color color)
    {
        if (preview != null)
            preview.color = color;
        if (colorDisplay != null)
            colorDisplay.color = color;
        if (delgate != null)
            delgate();
    }
}
