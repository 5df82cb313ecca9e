/*
 * Central controller for the app's UI. At startup it applies the stored fullscreen setting, caps
 * the frame rate, wires the main menu's buttons to close it, and shows a progress bar while brush
 * alphas load; meanwhile the scene is reset to an empty project. It refreshes vertex and triangle
 * counts and the project title from ObjectsManager and Save_Load. Exit, restart and new project
 * ask for confirmation whenever Save_Load reports unsaved work. The static instance lets static
 * setMenu reach the UI fields that switch side menu panels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Manager : MonoBehaviour
{
    public static Manager instance;

    public GameObject splash;
    public ObjectsManager objectsManager;
    public GameObject axesRenderCam;
    public GameObject MainCam;

    public GameObject[] objectsToRefrech;

    public Save_Load Save_Load;
    public static string appVersion;
    public Text welcomeVersion;
    public Bezier Bezier;
    public brushSelection brushSelection;
    public GameObject loading;
    public Text loadingText;
    public Slider loadingSlider;
    /// <summary>
    /// Static, so it keeps its value across the scene reload in restartNow. checkFirstLunch sets it
    /// only after the alphas finish loading; it is false until then.
    /// </summary>
    public static bool firstTime = false;
    private bool shownGuide;
    public GameObject quickGuide;
    public GetColorPicker colorPicker;
    private List<GameObject> subs = new List<GameObject>();
    public GameObject castBlocker;
    public GameObject menu;
    public GameObject sculpttoolsMenu;
    public GameObject logo;
    private bool wasPaused = false;
    public Text batntime;
    public Text projectName;
    public Text polyCount;
    public Text camPos;
    public Text vertsCountText;
    public Text trisCountText;
    public Text objectNameText;
    public Image fps;
    int faceCount;
    /// <summary>
    /// Ceiling that SetFps clamps to and divides by, so the fps bar reaches full height at 30 fps.
    /// </summary>
    int frate = 30;
    float fpsCount = 30;
    public GameObject grid;
    public Button gridBtn;
    public References references;


    /// <summary>
    /// -1 means no side menu panel is open; otherwise it is the index of the open child of
    /// MenusViewport.
    /// </summary>
    private static int currentMenu = -1;
    public GameObject currentMenuHigh;
    public GameObject[] menuButtons;
    public GameObject MenusViewport;
    public GameObject menusHolder;
    public Text currentMenuTitle;
    public ScrollRect menusScrollRect;
    public Sculpter Sculpter;
    public GameObject about;
    public Text aboutText, versionText;
    public TextAsset AboutText;
    public GameObject donateButton;
    public GameObject donationMenu;

    public Manager()
    {
        // Set in the constructor, so the static reference exists before Awake or Start run.
        instance = this;
    }

    void Awake()
    {

        // A missing key counts as 1. A value above -1 means fullscreen only when it is exactly 1,
        // and negative values also count as fullscreen: 0 gives windowed, while 1 or -1 gives
        // fullscreen.
        int fullscreenSetting = LocalPrefs.GetInt("fullscreen", 1);
        bool fullscreen = (fullscreenSetting > -1) ? fullscreenSetting == 1 : true;

        // This only ever switches fullscreen off; when the setting asks for fullscreen, the
        // current mode is left alone.
        if (!fullscreen) {
            Screen.fullScreen = false;
        }

        Application.targetFrameRate = 60;

        splash.SetActive(true);
    }

    void Start() {
        appVersion = Application.version;
        welcomeVersion.text = Application.version;

        // Every Button that is a child of menu, or a grandchild through one of those children,
        // gets a listener that closes menu. The lambdas capture only the menu field, not the loop
        // counters.
        for (int i = 0; i < menu.transform.childCount; i++) {
            if (menu.transform.GetChild(i).GetComponent<Button>() != null) {
                menu.transform.GetChild(i).GetComponent<Button>().onClick.AddListener(() => {
                    menu.SetActive(false);
                });
            }
            Transform trans = menu.transform.GetChild(i);
            for (int t = 0; t < trans.transform.childCount; t++) {
                if (trans.transform.GetChild(t).GetComponent<Button>() != null) {
                    trans.transform.GetChild(t).GetComponent<Button>().onClick.AddListener(() => {
                        menu.SetActive(false);
                    });
                }
            }
        }
        menu.SetActive(false);
        objectsManager.objectsListobj.gameObject.SetActive(false);
        // The coroutine runs here up to its first yield. newS then clears the scene for an empty
        // project while the alphas keep loading over later frames.
        StartCoroutine(loadEverything());
        newS();
    }

    void hideSubs()
    {
        for (int i = 0; i < subs.Count; i++)
        {
            subs[i].SetActive(false);
        }
    }

    IEnumerator loadEverything()
    {
        // The alpha coroutine is started on brushSelection, so that component owns it; this loop
        // only polls loadingState, which must reach 100 before the welcome step runs.
        brushSelection.StartCoroutine(brushSelection.setupAlphas());
        while (brushSelection.loadingState < 100)
        {
            loadingText.text = "Loading: Alphas";
            loadingSlider.value = brushSelection.loadingState;
            yield return 0;
        }
        // First-launch status is settled before the recent-projects welcome is offered.
        checkFirstLunch();
        showWelcome();
    }

    public void facebookGroup()
    {
        Application.OpenURL("https://www.facebook.com/groups/example-group/");
    }
    public void Reddit()
    {
        Application.OpenURL("https://www.reddit.com/r/example/");
    }

    void showWelcome()
    {
        if (Preferences.showRecentProjectsAtStart) {
            Save_Load.showWelcome(true);
        }
    }

    void checkFirstLunch()
    {
        // True when no VERSION is stored or the stored one differs from appVersion. The current
        // version is written back at once, so a second launch of the same build reports false. The
        // local shadows the static field, which is why the assignment names Manager.firstTime.
        bool firstTime = PlayerPrefs.HasKey("VERSION") ? !(PlayerPrefs.GetString("VERSION") == appVersion) : true;
        PlayerPrefs.SetString("VERSION", appVersion);
        PlayerPrefs.Save();
        Manager.firstTime = firstTime;

        if (Manager.firstTime)
        {
            Debug.Log("first time");
        }
        else
        {
            Debug.Log("NOT first time");
        }
    }

    public void showGuide() {
        hf();
    }

    void hf() {
        showGuideNow(true);
    }

    public void showGuideNow(bool state)
    {
        quickGuide.SetActive(state);        
    }

    /// <summary>
    /// Always hides, because it passes true to ShowMenu.
    /// </summary>
    public void hideMenus(bool show = false)
    {
        ShowMenu(true);
    }
    public void ShowMenu(bool hide = false)
    {
        hideSubs();
        // With hide true, the menu is forced closed; otherwise it flips between shown and hidden.
        // The objects in subs are hidden in both cases.
        menu.SetActive(!hide ? !menu.activeInHierarchy : false); 
    }
    public void ShowsculpttoolsMenu(bool hide = false)
    {
        sculpttoolsMenu.SetActive(!sculpttoolsMenu.activeInHierarchy);
    }
    
    private void OnApplicationPause() {
        wasPaused = true;
    }

    private void LateUpdate() {
       
    }

   public void updateInfo() {

        // With no current sculpter nothing changes, so the counts, name and title keep their last
        // values.
        if (objectsManager.currentSculpter)
        {
            Mesh sculpterMesh = objectsManager.currentSculpter.GetComponent<MeshFilter>().mesh;
            int vC = sculpterMesh.vertexCount;
            // triangles holds three indices per triangle: 36 entries give 12.
            int tC = Mathf.FloorToInt(sculpterMesh.triangles.Length / 3f);
            vertsCountText.text = vC + "";
            trisCountText.text = tC + "";
            objectNameText.text = objectsManager.currentSculpter.name;
            updateProjectTitle();
        }
    }

    public void updateProjectTitle()
    {
        string projectString = Save_Load.currentProject;
        string projectName = "";
        if (projectString != "")
        {
            projectName = Save_Load.getProjectName(Save_Load.currentProject);
        }

        // Names over 15 characters keep their first 15 plus "...". An empty name, as when no
        // project is open, becomes "Untitled".
        if (projectName.Length > 15)
        {
            projectName = projectName.Substring(0, 15) + "...";
        }
        else if (projectName.Length == 0)
        {
            projectName = "Untitled";
        }
        // A trailing "*" marks unsaved work.
        this.projectName.text = (projectName == "" ? "new_project" : projectName) + (Save_Load.saved ? "" : "*");
    }

    private void SetFps()
    {
        // Instant frame rate, clamped to 0..frate. Example: a deltaTime of 0.05 gives 20 fps, so
        // the bar sits at 20/30 ≈ 0.67 of its height.
        fpsCount = Mathf.Clamp(1f/Time.deltaTime, 0, frate);
        fps.transform.localScale = new Vector2(1, fpsCount / frate);
    }

    public void showHideGrid(bool on) {
        grid.SetActive(on);
    }

    public void exit() {
        // In each dialog the quit callback occupies the slot matching the position of the "Yes"
        // label: first when unsaved, second when saved, where the labels read "No","Yes".
        if (!Save_Load.saved) {
            new Message("Unsaved changes", "You have unsaved changes, are you sure you want to exit?", Message.type.yes_no, "Yes", "Cancel", Message.icon.warning, delegate {
                exitNow();
            }, null, "cancel", null);
            return;
        }
        new Message("Exit", "Are you sure you want to exit?", Message.type.yes_no, "No", "Yes", Message.icon.confirm, null, delegate {
            exitNow();
        }, "cancel", null);
    }

    public void restartApp() {
        
        // Same confirmation pattern as exit, with restartNow as the callback.
        if (!Save_Load.saved) {
            new Message("Unsaved changes", "You have unsaved changes, are you sure you want to restart now?", Message.type.yes_no, "Yes", "Cancel", Message.icon.warning, delegate {
                restartNow();
            }, null, "cancel", null);
            return;
        }
        new Message("Restart", "Are you sure you want to restart?", Message.type.yes_no, "No", "Yes", Message.icon.confirm, null, delegate {
            restartNow();
        }, "cancel", null);
    }

    void exitNow() {
        Application.Quit();
    }

    void restartNow() {
        // Loads the scene at build index 1; static fields such as firstTime and currentMenu keep
        // their values.
        SceneManager.LoadScene(1);
    }

    public void newSession() {
        if (!Save_Load.saved)
        {
            new Message("Unsaved changes", "You have unsaved changes, are you sure you want to start a new project?", Message.type.yes_no, "Yes", "Cancel", Message.icon.warning, delegate
            {
                newS();
            }, null, "cancel", null);
        }
        else
        {
            newS();
        }
    }
    

    void newS() {
        Save_Load.currentProject = "";
        Save_Load.saved = true;
        objectsManager.clearALl(true, 0);
        references.allClear();
        // saved is set again after both clears, so the title drawn by updateInfo has no "*".
        Save_Load.saved = true;
        updateInfo();
        a_d.showAnAd();
    }

    public void showMenu(int index)
    {
        setMenu(index);
    }
    
    /// <summary>
    /// Works as a toggle: asking for the open index closes the panel and resets currentMenu to -1,
    /// so setMenu(2) twice opens panel 2 and then closes it. index must be valid for both
    /// MenusViewport's children and menuButtons.
    /// </summary>
    public static void setMenu(int index)
    {
        if (index == currentMenu) //need to hide it
        {
            instance.menusHolder.SetActive(false);
            instance.currentMenuHigh.SetActive(false);
            currentMenu = -1;
            return;
        }
        for (int i = 0; i < instance.MenusViewport.transform.childCount; i++)
        {
            instance.MenusViewport.transform.GetChild(i).gameObject.SetActive(i == index);
        }
        instance.currentMenuHigh.SetActive(true);
        // The highlight moves onto the chosen button. The title shows the panel's GameObject name
        // in rich-text bold, and the scroll view then scrolls that panel.
        instance.currentMenuHigh.GetComponent<RectTransform>().anchoredPosition = instance.menuButtons[index].GetComponent<RectTransform>().anchoredPosition;
        instance.currentMenuTitle.text = "<b>" + instance.MenusViewport.transform.GetChild(index).gameObject.name + "</b>";
        instance.menusScrollRect.content = instance.MenusViewport.transform.GetChild(index).GetComponent<RectTransform>();
        currentMenu = index;
        instance.menusHolder.SetActive(true);
    }

    public void showAbout()
    {
        versionText.text = "Current Version: " + appVersion;
        about.SetActive(!about.activeInHierarchy);
    }

    public void review() {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.sculptapp");
    }
    public void privacypolicy()
    {
        Application.OpenURL("https://vendor.example/privacy-policy.html");
    }
    public void sendMail() {
        Application.OpenURL("mailto:contact@vendor.example");
    }

    public void sendFeedback(int index) {

        string subject = "";
        // 0, 1 and 2 pick the bug, feature and improvement tags; any other index sends an empty
        // subject.
        if (index == 0) {
            subject = "[sculpt+][bug]";
        }
        else if(index == 1) {
            subject = "[sculpt+][Feature]";
        }
        else if (index == 2) {
            subject = "[sculpt+][Improvement]";
        }
        Application.OpenURL("mailto:contact@vendor.example?subject="+subject);
    }

    public void shareIt() {
        Native.dis.shareApp();
    }
    public void openFacebookPage() {
        Application.OpenURL("https://www.facebook.com/example.page");
    }

    public void showDonationMenu(bool show) {
        donationMenu.SetActive(show);
    }
}
