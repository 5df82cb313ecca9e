using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The colour picker of the ColorPicker prefab: red, green and blue sliders; done writes the colour
/// into colorDisplay and calls delgate.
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
        if (preview != null)
            preview.color = color;
    }

    public void done()
    {
        Color color = Color.white;
        for (int i = 0; i < channels.Length; i++)
            color[i] = channels[i].value;
        if (colorDisplay != null)
            colorDisplay.color = color;
        if (delgate != null)
            delgate();
        gameObject.SetActive(false);
    }
}
