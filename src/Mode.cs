/*
 * Drives a mode picker: clicking this button opens a container of option buttons, each forwarding
 * its child index to ModeSelection.dis.setMode. setMode sets CurrentMode from the index, copies
 * the chosen option's label and icon here, passes the toggle state to cam and hides the container.
 */
using UnityEngine;
using UnityEngine.UI;

public class Mode : MonoBehaviour {
    public static Mode dis;

    public GameObject container;

    public myToggle colorsTog;
    public Cam cam;

    public GameObject smoothBrush;
    public GameObject flipStrength;

    private bool modeA;

    public enum modes { sculptmode, vertexpaint, transform };
    public static modes CurrentMode;

    public GameObject sculptToolsBtn;
    public GameObject sculptToolsPanel;
    public GameObject paintColorBtn;

    public Mode() {
        dis = this;
    }

    private void Start() {
        container.SetActive(false);

        GetComponent<Button>().onClick.AddListener(() => {
            container.SetActive(true);
        });
                    
        for (int i = 0; i < container.transform.childCount; i++) {
            // Copying i gives each listener its own index; capturing i directly would leave every
            // button reading childCount after the loop.
            int idx = i;
            container.transform.GetChild(i).GetComponent<Button>().onClick.AddListener(() => {
                ModeSelection.dis.setMode(idx);
            });
        }

        ModeSelection.dis.setMode(0);
    }

    public void setMode(int index) {
        
        // Container children must follow enum order: index 0 is sculptmode, 1 vertexpaint, 2
        // transform.
        CurrentMode = (modes)index;

        transform.GetChild(0).GetComponent<Text>().text = container.transform.GetChild(index).transform.GetChild(0).GetComponent<Text>().text;
        transform.GetChild(1).GetComponent<Image>().sprite = container.transform.GetChild(index).transform.GetChild(1).GetComponent<Image>().sprite;

        cam.colorsInSculptMode(colorsTog.isOn);

        container.SetActive(false);



        // Once setMode_ has run, modeA stays true, so this a_d call is skipped on every later
        // setMode.
        if (!modeA) {
            a_d.showAnAd();
        }
    }
    public void setMode_(int index) {
        modeA = true;
        ModeSelection.dis.setMode(index);
    }
}
