/*
 * Turns the button it sits on into a color swatch that opens its own color picker panel, which
 * Start builds from a prefab under the shared canvas. The picker writes into the button's image
 * and calls back changeColor, which copies that color into Color and raises Onchange. setColor and
 * updateColor push Color the other way, to the button and the picker.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;


public class GetColorPicker : MonoBehaviour
{
    [HideInInspector] public Button colorSource;
    public GameObject myColorPicker;
    public Color Color;
    public string title;
    public Color startingColor = Color.white;
    private CustomColorPicker ccp;

    public int side = 1;
    public bool centerPosition = true;
    [SerializeField] public Event_ Onchange;

    private void Start()
    {

        // colorSource is filled only here, so before Start runs, setColor just stores the color
        // and updateColor does nothing.
        colorSource = GetComponent<Button>();
        colorSource.image.color = Color;
        colorSource.onClick.AddListener(() =>
        {
            showPicker();
        });


        var go = Resources.Load("Prefabs/UI/ColorPicker", typeof(GameObject)) as GameObject;
        myColorPicker = Instantiate(go, MyPrefabs.dis.Canvas.transform);
        myColorPicker.SetActive(false);
        ccp = myColorPicker.GetComponent<CustomColorPicker>();
        ccp.startingColor = Color;
        // The picker shows its choice on the button's own image, which is why changeColor can read
        // the chosen color back from that image.
        ccp.colorDisplay = colorSource.image;
        ccp.delgate = () =>
        {
            changeColor();
        };


        if (title != "")
        {
            ccp.headerText.text = title;
        }

    }

    public void setColor(Color color)
    {
        Color = color;

        if (colorSource != null)
            colorSource.image.color = Color;

        if (myColorPicker != null)
            ccp.setColor(Color);
    }

    public void updateColor()
    {

        if (colorSource != null)
            colorSource.image.color = Color;

        if (myColorPicker != null)
            ccp.setColor(Color);

    }

    private void showPicker()
    {

        myColorPicker.SetActive(true);

    }

    // The picker sits under the shared canvas, so it goes with its button.
    void OnDestroy()
    {
        if (myColorPicker != null)
            Destroy(myColorPicker);
    }

    public void changeColor()
    {


        Color = colorSource.image.color;
        if (Onchange != null)
        {
            Onchange.Invoke();

        }

    }

    [Serializable]
    public class Event_ : UnityEvent { }
}
