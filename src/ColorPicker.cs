/*
 * Connects the picker widget to the selected object's colour. Awake pushes startingColor into
 * GetColorPicker, and updateColor copies the picker's colour into the selected object's record and
 * its material's _Color; with no current object nothing changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorPicker : MonoBehaviour {
    public Color startingColor;
    public ObjectsManager objectsManager;
    public float startingSmoothness, startingMetal;
    public GetColorPicker GetColorPicker;
    public Color col;
	void Awake() {
        setColor(startingColor);
        updateColor();
	}

    public void updateColor(){
        if(objectsManager.currentSculpter!= null)
        {
            objectsManager.objects[objectsManager.currentSculpterIndex].color = GetColorPicker.Color;
            objectsManager.objects[objectsManager.currentSculpterIndex].mat.SetColor("_Color",GetColorPicker.Color);
        }
    }

    public void setColor(Color col_){
        GetColorPicker.Color = col_;
        col = col_;
        GetColorPicker.updateColor();
        updateColor();
    }
}
