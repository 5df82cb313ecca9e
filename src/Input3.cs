/*
 * Field for three numbers, with one tap box per value. Tapping a box registers this as
 * currentInput3 and opens a native dialogue with all three values and the tapped index. gotRes
 * parses the three results, rounds them to two decimals, applies the same optional bounds to each,
 * and raises a single event with all three. setValues only updates the shown text.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static NativeNative;

public class Input3 : MonoBehaviour
{
    public string title;
    public float value1, value2, value3;

    public Text titleText;
    public UnityEngine.UI.Button[] boxes;
    public Text[] valueText;

    [SerializeField]
    public Event Onchange;

    public bool hasRange;
    public bool hasMaxRange, hasMinRange;
    public float minRange;
    public float maxRange;
    // Start is called before the first frame update
    void Start()
    {
        titleText.text = title;
        applyValues();

        for (int i = 0; i < boxes.Length; i++)
        {
            int idx = i;
            boxes[i].onClick.AddListener(() =>
            {
                currentInput3 = this;
                // idx tells the dialogue which of the three values was tapped.
                instance.showDialogue3(title, value1.ToString(), value2.ToString(), value3.ToString(), idx.ToString());
            });
        }


    }


    public void setValues(float v1, float v2, float v3)
    {
        value1 = v1; value2 = v2; value3 = v3;
        applyValues();
    }
    public void gotRes(string v1, string v2, string v3)
    {
        // float.Parse throws a FormatException on text that isn't a number.
        value1 = roundTo2Dicimal(float.Parse(v1));
        value2 = roundTo2Dicimal(float.Parse(v2));
        value3 = roundTo2Dicimal(float.Parse(v3));

        // Bounds apply only when hasRange is set, and each bound also needs its own flag.
        if (hasRange)
        {
            if (hasMinRange)
            {
                value1 = Mathf.Max(minRange, value1);
                value2 = Mathf.Max(minRange, value2);
                value3 = Mathf.Max(minRange, value3);
            }
            if (hasMaxRange)
            {
                value1 = Mathf.Min(maxRange, value1);
                value2 = Mathf.Min(maxRange, value2);
                value3 = Mathf.Min(maxRange, value3);
            }
        }
        applyValues();
        if (Onchange != null)
            Onchange.Invoke(value1, value2, value3);
    }
    public static float roundTo2Dicimal(float f)
    {
        // Math.Round on a double rounds halves to even by default; 2.718 becomes 2.72.
        return System.Convert.ToSingle(System.Math.Round(f, 2));

    }
    void applyValues()
    {
        valueText[0].text = value1.ToString();
        valueText[1].text = value2.ToString();
        valueText[2].text = value3.ToString();
    }




    [System.Serializable]
    public class Event : UnityEvent<float, float, float> { }
}
