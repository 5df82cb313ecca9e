/*
 * Stores app settings in PlayerPrefs (fullscreen in LocalPrefs) and mirrors them in the settings
 * menu widgets and in static fields that other code reads. Start counts launches and calls
 * LoadApplyPrefs, which reads each stored value back and applies orientation, background texture
 * and tint, brush color, folder paths and input options. The menu changes only widgets and path
 * fields. applyPrefs writes them to storage and then reloads through LoadApplyPrefs, while cancel
 * and Escape reload without writing, which discards the edits.
 */
using System.Collections;using System.Collections.Generic;
using System.IO;using System.Linq;
using System.Text.RegularExpressions;using System;
using UnityEngine;
using UnityEngine.UI;

public class Preferences : MonoBehaviour {

	/// <summary>
	/// Set in Start to this component, so it stays null until Start has run.
	/// </summary>
	public static Preferences dis;
	public GameObject hideUiBtn;

	string suffix;

	/// <summary>
	/// Launch count, incremented and saved once per Start, so it is 1 on the first launch.
	/// </summary>
	public static int openTime;
	public GameObject customBackPanel;
	public IAPmanager IAPmanager;
	public GameObject spenSupported;

	public GameObject PrefsMenu;
	public GameObject disableAdsBtn;
    public GameObject backgroundCanvas;
    public static bool checkUpdates;

    public RawImage backgroundImage; //real background

    //Prefs settings
    public UI_ListBox orientation;
    public UI_ListBox background;
    public Sprite backgroundGrad;
    public GameObject brushTracksHolder;
    public static bool showRecentProjectsAtStart;
    public static bool renderWatermark;
	public static bool startWithEmptyScene;

    public myToggle showRecent; //show projects on open
    public Toggle stayLoggedIn;
    public myToggle RenderWatermarkTog; //r watermark
	public myToggle startWithEmptySceneTog; //empty scene on load
	public myToggle checkUpdatesTog; //check updates

	public myToggle stylusOnlyModeTog; //stylus support
	public myToggle blocktouchTog; //blocktouch activity
	public myToggle hideUITog; //hide ui on touch

	public myToggle showBrushTog; //show brush height
	public myToggle stylusUsePressureTog; //use pen pressure (android only)
	public myToggle fullscreenTog; //fullscreen

    public GetColorPicker backgroundColorPicker; //background color
	public GetColorPicker brushColorPicker; //brush color


	//PATHS
	public static string rendersPath;
	public static string backgroundPath;
	public static string matcapsPath;
	public static string alphasPath;

    public Text rendersPathText;
    public Text backgroundPathText;
    public Text matcapsPathText;
    public Text alphasPathText;

	public static bool stylusOnlyMode; //should we only accept Stylus events, halting touch events?
	public static bool stylusUsePressure; //for Android only, should the Stylus affect brush size?
	public static bool fullscreen;
	public static bool showBrush;
	public static int undoLimit;
    public UI_ListBox undoLimit_Listbox;
    public GameObject blocktouchBtn;
	public GameObject hideUITogBtn;
	public UIline lazyLine;
	public user user;

    public Texture2D[] backgrounds;  //back1, back2, gradient, custom
	Texture2D backgroundTex;

	// Use this for initialization
	void Start () {

        dis = GetComponent<Preferences>();

		//update open count
		openTime = PlayerPrefs.GetInt("openTime",0) + 1;
		PlayerPrefs.SetInt("openTime",openTime);

		// The prefix must be set before LoadApplyPrefs, because the orientation, background and
		// show-recent keys are read as "Prefs_" plus a name, while the other keys have no prefix.
		suffix = "Prefs_";

		//load & apply
		LoadApplyPrefs(true);
	}


    public void orientationChanged(int index) {
        //if in landscape mode and we're not tablet, show warning
        if (index > 0 && !IsTablet()) {
            new Message("Change orientation", "landscape mode is meant for devices with big screens, are you sure you want to change to landscape mode?", Message.type.yes_no,
                "Yes", "No", Message.icon.confirm, null, new Message.Delegate(()=> { orientation.set(0); }), "cancel",null);
        }
    }
    public void backgroundChanged(int index) {
        // Index 3 is the custom image, so its path panel is shown only for that choice.
        customBackPanel.SetActive(index == 3);
    }



	// Update is called once per frame
	void LateUpdate () {
		// Escape discards unsaved edits by reloading the stored values while the menu is open, but
		// not while the file manager is open, so closing the file manager does not also close the
		// settings.
		if (Input.GetKeyDown (KeyCode.Escape) && !FileManager.isON && PrefsMenu.activeSelf) {
			cancel ();
		}
	}

	//is this a tablet?
	public static bool IsTablet()
	{
        float otherS;
        // otherS ends up as the longer screen side in pixels.
        if (Screen.width > Screen.height)  otherS = Screen.width;
        else otherS = Screen.height;
        
        // A screen whose longer side is under 800 pixels is never treated as a tablet, whatever
        // its density.
        if(otherS < 800)  return false;

        // Dividing pixels by dpi gives inches. For example, 1920×1200 at 320 dpi gives 6 × 3.75
        // in, a diagonal of about 7.1 in, which passes the 6.5 in threshold.
        float width = (float) Screen.width / Screen.dpi;
		float height = (float) Screen.height / Screen.dpi;
		float diagonal = Mathf.Sqrt(Mathf.Pow(width, 2) + Mathf.Pow(height, 2));
		if (diagonal >= 6.5f)
			return true;
		return false;
	}

	//load current Prefs and activate the Menu
	public void showPrefs() {
		LoadApplyPrefs ();
		spenSupported.SetActive (Inputs.penSupported);
        customBackPanel.SetActive(background.selctedIndex == 3);
        PrefsMenu.SetActive (true);
	}

	//save current menu values as Prefs & apply them
	public void applyPrefs() {
		// Values are stored as list indices or 0/1 flags, and LoadApplyPrefs reads the same keys
		// back with its own defaults.
		PlayerPrefs.SetInt (suffix + "background", background.selctedIndex);
		PlayerPrefs.SetInt (suffix + "orientation", orientation.selctedIndex);
        PlayerPrefs.SetInt(suffix + "showRecentProjectsAtStart", (showRecent.isOn) ? 1 : 0);
        PlayerPrefs.SetInt("RenderWatermark", (RenderWatermarkTog.isOn)? 1 : 0);
		PlayerPrefs.SetInt("startWithEmptyScene",(startWithEmptySceneTog.isOn)? 1 : 0);
        PlayerPrefs.SetInt("checkUpdates", (checkUpdatesTog.isOn) ? 1 : 0);        

        PlayerPrefs.SetString("backgroundColor", colorToString(backgroundColorPicker.Color));
        PlayerPrefs.SetString("brushColor", colorToString(brushColorPicker.Color));

        // The path fields already hold whatever the set*Path pickers chose, and they become
        // permanent only here.
        PlayerPrefs.SetString("rendersPath", rendersPath);
        PlayerPrefs.SetString("backgroundPath", backgroundPath);
        PlayerPrefs.SetString("matcapsPath", matcapsPath);
        PlayerPrefs.SetString("alphasPath", alphasPath);

        // The stored undo limit is the list box index, not a step count.
        PlayerPrefs.SetInt("undoLimit", undoLimit_Listbox.selctedIndex);

		PlayerPrefs.SetInt ("showBrush", (showBrushTog.isOn)? 1 : 0);
		PlayerPrefs.SetInt ("stylusOnlyMode", (stylusOnlyModeTog.isOn)? 1 : 0);
		PlayerPrefs.SetInt ("blocktouch",(blocktouchTog.isOn)? 1 : 0);
		PlayerPrefs.SetInt("hideUI",(hideUITog.isOn)? 1 : 0);
		PlayerPrefs.SetInt ("stylusUsePressure",(stylusUsePressureTog.isOn)? 1 : 0);
		// Fullscreen is the only setting kept in LocalPrefs, which is why the explicit save
		// follows.
		LocalPrefs.SetInt ("fullscreen", (fullscreenTog.isOn)? 1 : 0);

		LocalPrefs.save ();

		a_d.showAnAd ();

		// Reloading from storage makes the static fields and the scene match what was just
		// written.
		LoadApplyPrefs (false);

		hidePrefs ();
	}

    /// <summary>
    /// Each channel becomes three zero-padded digits, so a color is always 12 characters, e.g.
    /// (40,40,40,255) gives "040040040255".
    /// </summary>
    string colorToString(Color32 col) {
        return col.r.ToString("000") + col.g.ToString("000") + col.b.ToString("000") + col.a.ToString("000");
    }
    /// <summary>
    /// Reads the four three-digit groups back in order. A string shorter than 12 characters makes
    /// Substring throw, and a group above 255 makes byte.Parse throw.
    /// </summary>
    Color32 stringToColor(string color) {
        Color32 col = Color.white;
        col.r = byte.Parse(color.Substring(0, 3));
        col.g = byte.Parse(color.Substring(3, 3));
        col.b = byte.Parse(color.Substring(6, 3));
        col.a = byte.Parse(color.Substring(9, 3));
        return col;
    }


	//load & apply saved Prefs on app open
	public void LoadApplyPrefs (bool once=false) {
		
		//apply orientation
		orientation.SetWIthoutTrigger(PlayerPrefs.GetInt (suffix + "orientation", 0));
		// The list box index maps to this array: 0 portrait, 1 landscape left, 2 landscape right.
		ScreenOrientation[] ori = new []{ ScreenOrientation.Portrait, ScreenOrientation.LandscapeLeft, ScreenOrientation.LandscapeRight };
		// Orientation is assigned only when it differs from the current one.
		if (Screen.orientation != ori [orientation.selctedIndex]) {
			Screen.orientation = ori [orientation.selctedIndex];
		}

        //apply undo limit
        undoLimit = PlayerPrefs.GetInt("undoLimit", 1);
        undoLimit_Listbox.set(undoLimit);

        //set background
        backgroundPath = PlayerPrefs.GetString("backgroundPath","");
        backgroundPathText.text = backgroundPath;

        
        // Background indices: 0 and 1 pick a built-in texture, 2 a plain color, 3 an image file,
        // and 4 hides the background canvas. The default is 2.
        background.set(PlayerPrefs.GetInt (suffix + "background", 2));
        

        if (background.selctedIndex == 2) { //if color
            backgroundImage.texture = null;
        } else if (background.selctedIndex<2) { //pick from a list
            // Indices 0 and 1 index straight into backgrounds.
            backgroundImage.texture = backgrounds[background.selctedIndex];
        } else if(background.selctedIndex == 3) { //custom background
            // A missing file, another extension or a failed decode leaves no texture, so only the
            // color tint shows.
            if (File.Exists(backgroundPath)) {
                //must be an image
                if (backgroundPath.EndsWith(".png") || backgroundPath.EndsWith(".jpg") || backgroundPath.EndsWith(".jpeg")) {
                    // The texture is created once and reused, and LoadImage resizes it from the
                    // 2×2 placeholder to the image's size.
                    if (backgroundTex == null) { backgroundTex = new Texture2D(2, 2); }
                    byte[] raw = File.ReadAllBytes(backgroundPath);
                    if (backgroundTex.LoadImage(raw)) {
                        backgroundImage.texture = backgroundTex;
                    } else {
                        backgroundImage.texture = null;
                    }
                } else {
                    backgroundImage.texture = null;
                }
            } else {
                backgroundImage.texture = null;
            }
        } 

        //SET BACKGROUND COLOR
        string def = "040040040"+255.ToString("000");
        backgroundColorPicker.Color = stringToColor( PlayerPrefs.GetString("backgroundColor", def) );
        backgroundImage.color = backgroundColorPicker.Color;

        if (backgroundColorPicker.colorSource) { backgroundColorPicker.updateColor(); }
        // The stored tint is applied first and then replaced by white for every choice except
        // plain color, so textures keep their own colors.
        if (background.selctedIndex != 2) { backgroundImage.color = Color.white; } //if not using fix color, set as white to bring out original colors

        //FIX BRUSH COLOR
        string def1 = "200200200" + 255.ToString("000");
        brushColorPicker.Color = stringToColor(PlayerPrefs.GetString("brushColor", def1));
        //set in tracks
        for (int i = 0; i < brushTracksHolder.transform.childCount - 1; i++) {
            brushTracksHolder.transform.GetChild(i).GetComponent<Shape>().color = brushColorPicker.Color;
        }
        //set lazy line color
        lazyLine.color = brushColorPicker.Color;

        if (brushColorPicker.colorSource) { brushColorPicker.colorSource.image.color = brushColorPicker.Color; }

        //SHOW RECENT PROJECTS
        showRecent.set(PlayerPrefs.GetInt(suffix + "showRecentProjectsAtStart", 1) == 1, false);
        showRecentProjectsAtStart = showRecent.isOn;

		//START WITH EMPTY SCENE
		startWithEmptySceneTog.set(PlayerPrefs.GetInt ("startWithEmptyScene", 0) == 1, false);
		startWithEmptyScene = startWithEmptySceneTog.isOn;

        //CHECK UPDATES
        checkUpdatesTog.set(PlayerPrefs.GetInt("checkUpdates", 1) == 1, false);
        checkUpdates = checkUpdatesTog.isOn;

        //R WATERMARK
        renderWatermark = PlayerPrefs.GetInt("RenderWatermark", 1)==1;
        RenderWatermarkTog.set(renderWatermark, false);


		//Paths
		string defPath = FileManager.getDefaultPath ();
		// A missing path defaults to a subfolder of FileManager's default path ending in its
		// separator, e.g. the default path + "Renders" + separator.
		rendersPath = PlayerPrefs.GetString ("rendersPath", defPath+"Renders"+FileManager.splitChar);
		rendersPathText.text = rendersPath;
		matcapsPath = PlayerPrefs.GetString ("matcapsPath", defPath+"Matcaps"+FileManager.splitChar);
		matcapsPathText.text = matcapsPath;
		alphasPath = PlayerPrefs.GetString ("alphasPath", defPath+"Alphas"+FileManager.splitChar);
		alphasPathText.text = alphasPath;





        // optional features
			
			//blocktouch
			bool blocktouch = PlayerPrefs.GetInt ("blocktouch", 0) == 1;
			blocktouchTog.set (blocktouch, false);
			// With touch blocking off, navigation is reset through navFalse, and the block-touch
			// button is visible only while blocking is on.
			if (!blocktouch) {
				Navigation.dis.navFalse ();
			}
			blocktouchBtn.SetActive (blocktouch);
			//stylus support
			stylusOnlyMode = PlayerPrefs.GetInt ("stylusOnlyMode", 0) == 1;
			stylusOnlyModeTog.set (stylusOnlyMode, false);
			//show brush
			showBrush = PlayerPrefs.GetInt ("showBrush", 1) == 1;
			showBrushTog.set (showBrush, false);
			//use tablet pressure
			stylusUsePressure = (PlayerPrefs.GetInt ("stylusUsePressure", 0) == 1);
			stylusUsePressureTog.set (stylusUsePressure, false);
			//fullscreen
			fullscreen = (LocalPrefs.GetInt ("fullscreen", 1) == 1);
			fullscreenTog.set (fullscreen, false);

        // Index 4 turns the whole background canvas off.
        backgroundCanvas.SetActive(background.selctedIndex != 4);
    }

    public void setRendersPath() {
        // Each picker updates the static path and its label at once, and an empty result leaves
        // both unchanged. Nothing reaches storage until applyPrefs, and cancel restores the stored
        // paths.
        FileManager.instance.getPath("Set Renders folder", new FileManager.FileDelg((string p) => {
            if (p != "") {
                rendersPath = p;
                rendersPathText.text = rendersPath;
            }
        }), rendersPath, true, "*", false, false, "Save", "", false);
    }
    public void setBackgroundPath() {
        // Unlike the other three pickers, this one passes false and a filter of .png, .jpeg and
        // .jpg.
        FileManager.instance.getPath("Select a Background image", new FileManager.FileDelg((string p) => {
            if (p != "") {
                backgroundPath = p;
                backgroundPathText.text = backgroundPath;
            }
        }), backgroundPath, false, ".png,.jpeg,.jpg", false, false, "Save", "", false);
    }
    public void setMatcapsPath() {
        FileManager.instance.getPath("Set where to load Matcaps from", new FileManager.FileDelg((string p) => {
            if (p != "") {
                matcapsPath = p;
                matcapsPathText.text = matcapsPath;
            }
        }), matcapsPath, true, "*", false, false, "Save", "", false);
    }
    public void setAlphasPath() {
        FileManager.instance.getPath("Set where to load Alphas from", new FileManager.FileDelg((string p) => {
            if (p != "") {
                alphasPath = p;
                alphasPathText.text = alphasPath;
            }
        }), alphasPath, true, "*", false, false, "Save", "", false);
    }

    IEnumerator log() {
        yield return new WaitForSeconds(0.2f);
        this.user.Login(false);
    }


	//load saved menu stuff & hide
	public void cancel () {
		// Reloading the stored values discards widget changes and picked paths made since the menu
		// opened.
		LoadApplyPrefs (false);
		hidePrefs ();
	}

	//hide menu
	void hidePrefs() {
		PrefsMenu.SetActive (false);
	}
}
