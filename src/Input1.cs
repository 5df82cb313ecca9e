/*
 * Field that shows a title and a value and, when tapped, registers itself as currentInput1 and
 * opens a native input dialogue through NativeNative. gotRes takes the entered text, cleans it up
 * for numeric fields and raises either the string or the float event. setValue only changes the
 * shown value and raises no events.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static NativeNative;

public class Input1 : MonoBehaviour
{
    public string title;
    public string value;
    public bool isNumber;

    public Text titleText;
    public UnityEngine.UI.Button inputBox;
    public Text valueText;

    [SerializeField]
    public Event Onchange;

    [SerializeField]
    public Event2 OnchangeNumber;

    public bool hasRange;
    public bool hasMaxRange, hasMinRange;
    public float minRange;
    public float maxRange;
    public bool isInt;
    // Start is called before the first frame update
    void Start()
    {
        titleText.text = title;
        applyValue();

        inputBox.onClick.AddListener(() =>
        {
            currentInput1 = this;

            string rangeText = "";

            if (isNumber)
            {
                if (hasRange)
                {
                    if (hasMinRange && hasMaxRange)
                    {
                        // The range hint only appears when both bounds are set, though in gotRes
                        // each bound clamps on its own.
                        rangeText = " " + " (" + minRange + " .. " + maxRange + ")";
                    }

                }
            }

            // The third argument is "1" for numeric input and "0" otherwise.
            instance.showDialogue1(title + rangeText, value.ToString(), isNumber == true ? "1" : "0");
        });



    }


    public void setValue(string v)
    {
        value = v;
        applyValue();
    }
    public void gotRes(string v)
    {
        value = v;

        float dVal = 0;
        if (isNumber)
        {
            float f;
            // Text that doesn't parse gives 0.
            float.TryParse(value, out f);
            // Example: "3.456" rounds to 3.46, isInt turns it into 3, and a max of 2 then gives 2.
            f = Input3.roundTo2Dicimal(f);
            if (isInt)
            {
                f = Mathf.RoundToInt(f);   
            }
            if (hasRange)
            {
                if (hasMinRange)
                {
                    f = Mathf.Max(minRange, f);
                }
                if (hasMaxRange)
                {
                    f = Mathf.Min(maxRange, f);
                }
            }
            value = f.ToString();
            dVal = f;
        }

        applyValue();

        // Text fields raise the string event; numeric fields raise the float event with the
        // cleaned number.
        if (isNumber == false)
        {
            if (Onchange != null)
            {
                Onchange.Invoke(value);
            }
        }
        else
        {
            if (OnchangeNumber != null)
            {
                OnchangeNumber.Invoke(dVal);
            }
        }

    }
    void applyValue()
    {
        valueText.text = value.ToString();
    }



    [System.Serializable]
    public class Event : UnityEvent<string> { }

    [System.Serializable]
    public class Event2 : UnityEvent<float> { }
}
