/*
 * Startup scene that applies the saved screen orientation, then loads the main scene in the
 * background. It switches to that scene only once storage access is settled and the shared assets
 * are ready.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Loader : MonoBehaviour
{
    public Image panel;
    public TextAsset tipsText;
    public Text tipText;
    public Image backgroundImage;
    public Slider progressBar;
    public Image logo;
    public GameObject loadWheel;

    private void Start()
    {

        // A saved value of 0, 1 or 2 picks portrait, landscape left or landscape right.
        int ori = PlayerPrefs.GetInt("Prefs_" + "orientation", 0);
        ScreenOrientation[] oris = new ScreenOrientation[] { ScreenOrientation.Portrait, ScreenOrientation.LandscapeLeft, ScreenOrientation.LandscapeRight };
        if (Screen.orientation != oris[ori])
            Screen.orientation = oris[ori];
        StartCoroutine(LoadMain());
    }
    IEnumerator LoadMain()
    {
        while (Main.hasStorageAcess == false)
        {
            yield return 0;
        }

        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("Main");
        // Activation is held back, so the scene loads but does not replace this one until the
        // assets are done.
        asyncLoad.allowSceneActivation = false;
        while (AssetsLoader.done == false)
        {
            yield return 0;
        }
        float prog = 0;
        // Unity stops reporting progress at 0.9 while activation is held, so 0.85 means the load
        // has gone as far as it can.
        while (prog < .85f)
        {
            prog = asyncLoad.progress;
            yield return 0;
        }

        asyncLoad.allowSceneActivation = true;
        yield return 0;
    }
}
