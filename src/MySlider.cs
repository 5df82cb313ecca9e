using UnityEngine;
using UnityEngine.UI;

public class MySlider : MonoBehaviour {

    public float min;
    public float max;
    public float value;

    public Slider Slider;
    public InputField InputField;

    [System.Serializable]
    public class Event : UnityEngine.Events.UnityEvent<float>
    { }

    [SerializeField]
    public Event Onchange;
	// Use this for initialization
	void Start () {
        Slider.maxValue = max;
        Slider.minValue = min;
        Slider.value = value;
        // Uses the current culture for the text, the same one float.Parse reads it back with.
        InputField.text = value.ToString();

        Slider.onValueChanged.AddListener((a) => {
            value = Slider.value;
        InputField.text = value.ToString();
            if (Onchange != null) {
                Onchange.Invoke(value);
            }
        });

        InputField.onEndEdit.AddListener((a) => {
            // Text that is not a number keeps the current value; input is clamped to min and max.
            float f;
            if (!float.TryParse(InputField.text, out f))
                f = value;
            f = Mathf.Clamp(f,min,max);
            InputField.text = f.ToString();
            value = f;
            // Set without the slider's listener, so Onchange runs once. Unlike the slider
            // listener, this call has no null check.
            Slider.SetValueWithoutNotify(value);
            Onchange.Invoke(value);
        });
    }


    public void setOn(bool state) {

        Slider.interactable = state;
        InputField.interactable = state;
    }
}
