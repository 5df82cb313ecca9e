/*
 * Builds the matcap picker from the built-in textures in the Matcaps resource folder followed by
 * those in AssetsLoader.matcapsLoaded. Each matcap gets a button cloned from the container's first
 * child. A click stores the choice and applies the texture to the material of the object being
 * sculpted. mats, matsBtns and the buttons share one index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// MatSelection
/// Handles the matcap display in the pie menu and load and set matcaps
/// </summary>
public class MatSelection : MonoBehaviour
{
    public ObjectsManager ObjectsManager;
    [System.Serializable]
    public class mat
    {
        public Texture2D sprite;
    }
    public mat[] mats;

    public GameObject container;
    public GameObject customBtn;
    public RawImage matDisplay;
    public List<Button> matsBtns;
    public int selectedMatIndex;
    public GameObject matsMenu;

    void Start()
    {
        setUpMats();


    }
    void setUpMats()
    {
        Object[] matsObjs = Resources.LoadAll("Matcaps/");
        Texture2D[] matsArray = new Texture2D[matsObjs.Length];
        // Copying into a Texture2D array requires each loaded resource to be a Texture2D.
        matsObjs.CopyTo(matsArray, 0);

        List<Texture2D> customMats = AssetsLoader.matcapsLoaded;
        mats = new mat[matsArray.Length + customMats.Count];

        GameObject myPanel = container.transform.GetChild(0).gameObject;
        myPanel.SetActive(false);
        int nr1 = matsArray.Length;
        int nr2 = customMats.Count;
        for (int i = 0; i < nr1 + nr2; i++)
        {
            GameObject myP = Instantiate(myPanel);
            myP.SetActive(true);
            myP.transform.SetParent(container.transform, false);
            // A fresh copy per iteration, so each button's handler selects its own index and not
            // the loop's final value.
            int idx = i;
            mats[i] = new mat();
            mats[i].sprite = i < nr1 ? matsArray[i] : customMats[i - nr1];


            myP.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<RawImage>().texture = mats[i].sprite;

            myP.transform.GetChild(0).gameObject.GetComponent<Button>().onClick.AddListener(() =>
            {
                selectMat(idx);
                Save_Load.setSave(false);
            });
            matsBtns.Add(myP.transform.GetChild(0).gameObject.GetComponent<Button>());
        }
        customBtn.SetActive(customMats.Count > 0);
        // Sibling 0 is the hidden template and 1 to nr1 are the built-in buttons, so the custom
        // button comes right after them and ahead of the custom matcaps.
        customBtn.transform.SetSiblingIndex(nr1 + 1);


        if (customMats.Count > 0)
        {
            // Spacers fill the built-in entries up to a multiple of four: 10 built-ins need 2 and
            // 12 need none. The custom button and three more spacers then take four slots, so the
            // custom matcaps start on a fresh multiple of four.
            int pad = (4 - nr1 % 4) % 4;
            for (int i = 0; i < pad; i++)
            {
                GameObject g = new GameObject("sap", typeof(RectTransform));
                g.transform.SetParent(container.transform, false);
                g.transform.SetSiblingIndex(nr1 + 1);
            }

            for (int i = 0; i < 3; i++)
            {
                GameObject g = new GameObject("sap", typeof(RectTransform));
                g.transform.SetParent(container.transform, false);
                g.transform.SetSiblingIndex(nr1 + 2 + pad);
            }
        }


        ObjectsMethodes.refrech(container.transform.parent.gameObject);
        selectMat(0);
    }
    /// <summary>
    /// Only an index below matsBtns.Count has any effect; the loop applies it when it reaches that
    /// index.
    /// </summary>
    public void selectMat(int index)
    {
        selectedMatIndex = index;
        for (int i = 0; i < matsBtns.Count; i++)
        {
            if (i == index)
            {
                matDisplay.texture = mats[i].sprite;
                // The texture is applied only when there is a current object, and the index is
                // recorded on that object too.
                if (this.ObjectsManager.currentSculpter != null
                    && this.ObjectsManager.currentSculpterIndex > -1)
                {
                    ObjectsManager.Objects ob = this.ObjectsManager.objects[this.ObjectsManager.currentSculpterIndex];
                    ob.go.GetComponent<MeshRenderer>().material.SetTexture("_MatCap", mats[i].sprite);
                    ob.matIndex = i;

                }
            }
        }
    }

    public void SetCurrentMat(int index)
    {
        // Updates only the preview and closes the menu; the object's material is left unchanged.
        matDisplay.texture = mats[index].sprite;
        matsMenu.SetActive(false);
    }
    /// <summary>
    /// Called by some button witch opens matcaps menu
    /// </summary>
    /// <param name="show"></param>
    public void ShowMatsMenu(bool show)
    {
        // The show argument is ignored; the menu toggles, and only while an object is being
        // sculpted.
        if (this.ObjectsManager.currentSculpter != null)
            matsMenu.SetActive(!matsMenu.activeInHierarchy);
    }
}
