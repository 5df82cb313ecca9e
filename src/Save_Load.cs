/*
 * Saves, loads, imports and exports sculpt scenes, and keeps the project lists shown on the
 * welcome and load screens. A project is a plain-text ".sculpt+" file: a header line, then per
 * object a description line, an optional Mirror line and its v, n and t lines, then one Ref line
 * per reference image. Saving and loading run as coroutines that yield between objects so the
 * progress panel can redraw; each entry point opens that panel and the coroutine closes it. Recent
 * projects are kept as a '|'-joined string of full paths in the "recentProjects" preference, and
 * the lists rebuild their rows from the projects field, so row indices and list indices must stay
 * in step.
 */
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;

using System;
using System.Linq;
using System.Collections;
using System.Security;
using System.Globalization;

public class Save_Load : MonoBehaviour
{
    /// <summary>
    /// Static handle to the last constructed instance; loadRecentProjects reaches hasStorageAccess
    /// through it.
    /// </summary>
    public static Save_Load dis;

    /// <summary>
    /// False while the scene has unsaved changes; LoadProject and openFile ask for confirmation
    /// before discarding it.
    /// </summary>
    public static bool saved = false;

    public Manager Manager;
    public ObjectsManager ObjectsManager;
    public MatSelection MatSelection;
    public GetColorPicker ColorPicker;

    /// <summary>
    /// Full path of the open project file; empty means the scene has no file yet, so SaveProject
    /// opens a file picker instead of writing.
    /// </summary>
    public string currentProject = "";
    /// <summary>
    /// Assigned in Start, so loading, saving and the file pickers filter on the wrong extension if
    /// they run before Start.
    /// </summary>
    string saveExtension;
    AndroidJavaObject MainActivity;
    public GameObject welcome;
    bool shownGuide = false;
    public GameObject LoadProjectMenu;
    public GameObject subRecentProjectsMenu;
    public UI_ListBox_menu UI_ListBox_menu_Recent;
    public GameObject recentProjectsHolder;
    public GameObject loadProjectsHolder;
    /// <summary>
    /// Full paths behind the rows currently built; the indices captured by the row listeners,
    /// selectedProject and the rename and delete methods all index into this list.
    /// </summary>
    public List<string> projects = new List<string>();
    public GameObject noRecent;
    public Texture2D noThumb;
    public Dropdown orderDrop;
    public GameObject openProjectBtn;
    /// <summary>
    /// Index into projects of the highlighted row in the full list, or -1 when none is highlighted.
    /// </summary>
    int selectedProject = -1;
    /// <summary>
    /// Built in the same order as projects, so an index into one is an index into the other.
    /// </summary>
    public List<Button> projectButtons;
    public string savePath = "";

    public GameObject slp_panel;
    public Text State;
    public Slider Progress;

    public GameObject SaveProjectMenu;

    public References References;

    string openPath;

    public Material sculptMat;
    public Camera mainCam;

    public GameObject projectPopUpMenu;
    int currentProjectIndex = 0;
    public GameObject renameProjectObj;
    int currentnameindex = 0;

    int importIndex = 0;
    public string importPath = "";
    public float importScale = 1f;
    public Input1 importScale_input;
    public Vector3 importRot = Vector3.zero;

    public GameObject exportMenu;
    public Text exportPath;
    public Text extentionText;
    public Text exportNameText;
    int exportIndex = -1;
    string exportingPath;

    public Save_Load()
    {
        dis = this;
    }

    /// <summary>
    /// Changes the saved flag and refreshes the project title together, so the title never lags
    /// behind the flag.
    /// </summary>
    public static void setSave(bool on)
    {
        Save_Load.saved = on;
        Manager.instance.updateProjectTitle();
    }

    // Use this for initialization
    void Start()
    {
        // The plugin activity is only looked up on Android, where the Java class exists.
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass activityClass = new AndroidJavaClass("com.cylemex.spenplugin.MainActivity"))
            {
                if (activityClass != null)
                {
                    MainActivity = activityClass.CallStatic<AndroidJavaObject>("instance");
                }
            }
        }

        // Switching between date and name order rebuilds the full project list.
        orderDrop.onValueChanged.AddListener((a) =>
        {
            loadRecentProjects(true);
        });

        saveExtension = ".sculpt+";
        setSavePath();
    }

    public bool hasStorageAccess()
    {
        try
        {
            var file = File.Exists("");
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Showing the welcome screen refreshes its recent list first; hiding it on a first run opens
    /// the guide, but only once per session because shownGuide is never reset.
    /// </summary>
    public void showWelcome(bool show)
    {
        if (show == true)
            loadRecentProjects(false);
        welcome.SetActive(show);
        if (show == false && shownGuide == false && Manager.firstTime == true)
        {
            shownGuide = true;
            Manager.showGuide();
        }
    }

    int roundUp(int numToRound, int multiple)
    {
        if (multiple == 0)
            return numToRound;

        int remainder = numToRound % multiple;
        if (remainder == 0)
            return numToRound;

        return numToRound - remainder;
    }

    #region load
    public void showLoadProjectMenu(bool show)
    {
        if (show == true)
        {
            loadRecentProjects(true);
            LoadProjectMenu.SetActive(true);
        }
        else
            LoadProjectMenu.SetActive(false);
    }

    /// <summary>
    /// Fills the recent-projects drop-down with names and loaders for the same recent entries used
    /// by the welcome screen; passing show=true makes loadRecentProjects fill projects without
    /// building any rows.
    /// </summary>
    public void recentProjectDropDown()
    {
        loadRecentProjects(false, true);
        if (projects.Count == 0)
            return;
        if (projects.Count != 0)
        {
            UI_ListBox_menu_Recent.Items = new string[projects.Count];
            UI_ListBox_menu_Recent.Events = new UI_ListBox_menu.MyEvent[projects.Count];
            for (int i = 0; i < projects.Count; i++)
            {
                UI_ListBox_menu_Recent.Items[i] = getProjectName(projects[i]);
                // Copies the loop variable so each listener loads its own entry rather than the
                // final value of i.
                int idx = i;
                UI_ListBox_menu_Recent.Events[i] = new UI_ListBox_menu.MyEvent();
                UI_ListBox_menu_Recent.Events[i].AddListener(() =>
                {
                    LoadProject(idx);
                });
            }
        }
    }
    /// <summary>
    /// With all=true lists every ".sculpt+" file in savePath, newest first when the order drop-down
    /// is 0 and by name otherwise; with all=false lists recent entries that still exist on disk.
    /// The first child of the holder is the row template and every other row is rebuilt from it.
    /// </summary>
    void loadRecentProjects(bool all = false, bool show = false)
    {
        string recent = "";

        FileInfo[] Files = new FileInfo[0];
        if (dis.hasStorageAccess())
        {
            DirectoryInfo dir = new DirectoryInfo(savePath);
            if (orderDrop.value == 0)
                Files = Enumerable.Reverse(dir.GetFiles().OrderBy(p => p.LastWriteTime)).ToArray();
            else
                Files = dir.GetFiles().OrderBy(p => p.Name).ToArray();
            // The recent string is only read when the storage check passes; otherwise it stays
            // empty and both lists come out empty.
            recent = PlayerPrefs.GetString("recentProjects", "");
        }

        projects = new List<string>();
        if (all == true)
        {
            for (int i = 0; i < Files.Length; i++)
                if (Files[i].Extension == saveExtension)
                    projects.Add(Files[i].FullName);
        }
        else
        {
            // The stored string ends with '|', so the last split is empty; File.Exists rejects it
            // along with any deleted files.
            string[] splits = recent.Split('|');
            int added = 0;
            if (splits.Length > 0)
            {
                for (int i = 0; i < splits.Length; i++)
                {
                    if (File.Exists(splits[i]))
                    {
                        projects.Add(splits[i]);
                        added += 1;
                        // added counts accepted entries, so breaking once it passes 5 keeps at
                        // most six; with eight stored paths of which the second is gone, entries
                        // one and three to seven are shown.
                        if (added > 5) //show first 6 items
                            break;
                    }
                }
            }
        }

        if (show == true)
            return;

        GameObject holder = (all == true) ? loadProjectsHolder : recentProjectsHolder;

        // Starts at 1 so the template stays; Destroy only takes effect at the end of the frame, so
        // childCount and the indices do not shift while the loop runs.
        for (int i = 1; i < holder.transform.childCount; i++)
            Destroy(holder.transform.GetChild(i).gameObject);
        if (all == false)
            noRecent.SetActive((projects.Count == 0));

        GameObject projectTemp = holder.transform.GetChild(0).gameObject;
        projectTemp.SetActive(false);
        // The selection pointed into the old rows, which are gone.
        selectedProject = -1;
        projectButtons = new List<Button>();
        if (all == true)
        {
            for (int i = 0; i < projects.Count; i++)
            {
                GameObject projectBtnI = Instantiate(projectTemp);
                projectBtnI.SetActive(true);
                projectBtnI.transform.SetParent(holder.transform, false);


                int idx = i;
                projectBtnI.transform.GetChild(0).gameObject.GetComponent<Text>().text = getProjectName(projects[i]);

                projectBtnI.GetComponent<Button>().onClick.AddListener(() => { setProject(idx); });
                // The second child of each row opens the per-project action, which currently goes
                // straight to the delete prompt.
                if (all == true) projectBtnI.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() => { projectPopUp(idx); });
                projectButtons.Add(projectBtnI.GetComponent<Button>());
            }
            // Clears the highlight and hides the open button until a row is picked.
            setProject(-1);
        }
        else
        {
            for (int i = 0; i < projects.Count; i++)
            {
                GameObject projectBtnI = Instantiate(projectTemp);
                projectBtnI.SetActive(true);
                projectBtnI.transform.SetParent(holder.transform, false);


                int idx = i;
                projectBtnI.transform.GetChild(0).gameObject.GetComponent<Text>().text = getProjectName(projects[i]);

                // Recent rows load immediately on click instead of selecting first.
                projectBtnI.transform.GetComponent<Button>().onClick.AddListener(() => { LoadProject(idx); });
                projectButtons.Add(projectBtnI.transform.GetChild(0).GetComponent<Button>());
            }
        }
    }

    /// <summary>
    /// Restores the grey of the previously highlighted row before tinting the new one green, so at
    /// most one row is highlighted; -1 only clears.
    /// </summary>
    void setProject(int index)
    {
        if (selectedProject > -1)
        {
            projectButtons[selectedProject].GetComponent<Image>().color = new Color32(38, 38, 38, 255);
            selectedProject = -1;
        }
        if (index > -1)
        {
            selectedProject = index;
            projectButtons[selectedProject].GetComponent<Image>().color = new Color32(38, 100, 38, 255);
        }
        openProjectBtn.SetActive(selectedProject > -1);
    }

    /// <summary>
    /// Loads the highlighted row; the open button is only active while selectedProject is a valid
    /// index.
    /// </summary>
    public void openProject()
    {
        LoadProject(selectedProject);
    }

    /// <summary>
    /// Keeps everything up to and including the last separator; "dir/sub/a.sculpt+" split on '/'
    /// gives "dir/sub/".
    /// </summary>
    public string getProjectPath(string projectPath)
    {
        string[] splits = projectPath.Split(FileManager.splitChar);

        string path = "";

        for (int i = 0; i < splits.Length - 1; i++)
            path += splits[i] + FileManager.splitChar;
        return path;
    }

    /// <summary>
    /// Takes the last path segment up to its first dot, so "dir/my.model.sculpt+" gives "my".
    /// </summary>
    public string getProjectName(string projectPath)
    {
        string[] splits = projectPath.Split(FileManager.splitChar);

        return splits[splits.Length - 1].Split('.')[0];
    }

    /// <summary>
    /// Moves projectPath to the front of the recent string and keeps at most seven of the other
    /// non-empty entries, so the list holds up to eight paths. With "a|b|" stored, adding "c" gives
    /// "c|a|b|" and adding "b" gives "b|a|". With delete=true, the entries equal to replace are
    /// dropped and projectPath is ignored.
    /// </summary>
    public void updateRecentProjects(string projectPath, string replace = "", bool delete = false)
    {
        string recentProjects = PlayerPrefs.GetString("recentProjects", "");
        if (delete == true)
        {
            string[] splits2 = recentProjects.Split('|');
            string newProjects = "";
            for (int i = 0; i < splits2.Length; i++)
                if (replace != splits2[i])
                    newProjects += splits2[i] + "|";

            PlayerPrefs.SetString("recentProjects", newProjects);
            return;
        }

        string replacement = projectPath + "|";

        string[] splits = recentProjects.Split('|');
        if (splits.Length > 0)
        {
            int existing = -1;
            for (int i = 0; i < splits.Length; i++)
            {
                if (splits[i] == projectPath)
                {
                    existing = i;
                    break;
                }
            }
            int added = 0;
            if (existing > -1)
            {
                for (int i = 0; i < splits.Length; i++)
                    if (i != existing && splits[i] != "" && added < 7)
                    {
                        replacement += splits[i] + "|";
                        added += 1;
                    }
            }
            else
            {
                // Stops one short because the final split after the trailing '|' is always empty
                // when projectPath is not already listed.
                for (int i = 0; i < splits.Length - 1; i++)
                    if (splits[i] != "" && added < 7)
                    {
                        replacement += splits[i] + "|";
                        added += 1;
                    }
            }
        }
        PlayerPrefs.SetString("recentProjects", replacement);
        PlayerPrefs.Save();
        Debug.Log(replacement);
    }

    /// <summary>
    /// Keeps all but the last four '/'-separated segments of persistentDataPath and adds
    /// "Sculpt+/Projects/". For "/a/b/c/d/e/f" the split has seven parts, the loop keeps three and
    /// the result is "/a/b/Sculpt+/Projects/".
    /// </summary>
    public string setSavePath()
    {

        string[] splitPath = Application.persistentDataPath.Split('/');
        string realPath = "";

        for (int i = 0; i < splitPath.Length - 4; i++)
            realPath += splitPath[i] + "/";

        realPath += "Sculpt+/Projects/";

        if (!Directory.Exists(realPath))
            Directory.CreateDirectory(realPath);


        savePath = realPath;

        if (!Directory.Exists(savePath))
            Directory.CreateDirectory(savePath);
        return savePath;
    }
    #endregion


    #region save

    /// <summary>
    /// Toggles rather than sets, so every call that opens the panel must be matched by exactly one
    /// call that closes it.
    /// </summary>
    void showSLPpanel()
    {
        slp_panel.SetActive(!slp_panel.activeInHierarchy);
    }

    /// <summary>
    /// Converts v out of f into a percentage for the slider; 3 of 12 gives 25.
    /// </summary>
    void setProgress(float v, float f, string state = "")
    {
        Progress.value = v / f * 100f;
        State.text = state;
    }
    /// <summary>
    /// Reads the name typed in the save menu and saves to savePath under that name only if it has
    /// no invalid file-name character and no file of that name exists yet.
    /// </summary>
    public void saveNewProject()
    {
        string name = SaveProjectMenu.transform.Find("Menu/InputField").GetComponent<InputField>().text;
        if (name.Length == 0)
        {
            popMessage.show("Enter a name for this project.", popMessage.type.alert);
            return;
        }

        string badChar = checkName(name);
        string newPath = savePath + name + saveExtension;
        bool nameExist = File.Exists(newPath);

        if (!nameExist && badChar == "")
        {
            showSaveProjectMenu(false);
            // Setting currentProject before SaveProject makes it write directly instead of opening
            // the file picker.
            currentProject = newPath;
            SaveProject(name);
        }
        else if (!nameExist)
            popMessage.show("Enter a valid name. \"" + badChar + "\" is an invalid character.", popMessage.type.error);
        else
            popMessage.show("a project with this name already exist!", popMessage.type.alert);
    }

    /// <summary>
    /// Returns the first character of name that the platform forbids in file names, or an empty
    /// string when there is none; "a/b" returns "/".
    /// </summary>
    public static string checkName(string name)
    {
        char[] invalid = System.IO.Path.GetInvalidFileNameChars();
        List<char> invalidChars = new List<char>(invalid);
        char[] nameChar = name.ToCharArray();
        for (int i = 0; i < nameChar.Length; i++)
            if (invalidChars.Contains(nameChar[i]))
                return nameChar[i].ToString();
        return "";
    }

    /// <summary>
    /// Compares exact file names in savePath with name plus the project extension.
    /// </summary>
    bool checkProjectNameExist(string name)
    {
        DirectoryInfo dir = new DirectoryInfo(savePath);
        FileInfo[] Files = dir.GetFiles();
        for (int i = 0; i < Files.Length; i++)
            if (Files[i].Name == name + saveExtension)
                return true;

        return false;
    }

    /// <summary>
    /// Always asks for a destination, even when a project file is already open; the chosen path
    /// becomes currentProject in saveProjectNow.
    /// </summary>
    public void SaveProjectAs()
    {
        string defaultPath = FileManager.getDefaultPath() + "Projects" + FileManager.splitChar;
        FileManager.instance.getPath("Save project", new FileManager.FileDelg(saveProjectNow), defaultPath, false, saveExtension, false, true, "Save As");
    }

    /// <summary>
    /// Writes straight to currentProject when one is set; otherwise the picker's result goes
    /// through saveProjectNow.
    /// </summary>
    public void SaveProject(string name = "")
    {
        if (currentProject == "")
        {
            string defaultPath = FileManager.getDefaultPath() + "Projects" + FileManager.splitChar;
            FileManager.instance.getPath("Save project", new FileManager.FileDelg(saveProjectNow), defaultPath, false, saveExtension, false, true);
            return;
        }
        showSLPpanel();
        StartCoroutine(SaveProject_());
    }

    /// <summary>
    /// An empty path means the picker was dismissed, so nothing is saved.
    /// </summary>
    void saveProjectNow(string path)
    {
        if (path != "")
        {
            currentProject = path;
            showSLPpanel();
            StartCoroutine(SaveProject_());
        }
    }

    /// <summary>
    /// index refers to the projects list as it is when the callback runs; with unsaved changes the
    /// load only starts from the confirmation's first button.
    /// </summary>
    public void LoadProject(int index)
    {
        if (saved == false)
            new Message("Unsaved changes", "You have unsaved changes, are you sure you want to open another project?", Message.type.yes_no, "Yes",  "Cancel", Message.icon.warning, () =>
            {
                showSLPpanel();
                StartCoroutine(LoadProject_(index, "", true));
            }, null,"cancel");
        else
        {
            showSLPpanel();
            StartCoroutine(LoadProject_(index, "", true));
        }
    }

    /// <summary>
    /// Clears the name field on opening so an earlier name is not offered again.
    /// </summary>
    public void showSaveProjectMenu(bool show)
    {
        if (show == true)
        {
            SaveProjectMenu.transform.Find("Menu/InputField").GetComponent<InputField>().text = "";
        }
        SaveProjectMenu.SetActive(show);
    }

    /// <summary>
    /// Builds the whole file in memory and writes it once at the end, yielding a frame per object
    /// so the progress bar moves.
    /// </summary>
    IEnumerator SaveProject_()
    {
        if (ObjectsManager.objects.Count == 0)
        {
            // The caller opened the panel; with nothing to save it closes again.
            showSLPpanel();
            yield break;
        }

        StringBuilder data = new StringBuilder();

        // Deleted objects stay in the list; oC counts only the ones written, and the header needs
        // that count because the loader reads exactly that many object blocks.
        int oCount = ObjectsManager.objects.Count;
        int oC = 0;
        for (int j = 0; j < oCount; j++)
            if (!ObjectsManager.objects[j].deleted)
                oC++;

        setProgress(0, oCount, "Saving Project...");
        yield return 0;

        // The header is the written object count and the current sculpter index, separated by a
        // space.
        data.Append(oC + " " + ObjectsManager.currentSculpterIndex + "\n");
        for (int j = 0; j < oCount; j++)
        {


            ObjectsManager.Objects wholeObj = ObjectsManager.objects[j];

            if (!ObjectsManager.objects[j].deleted)
            {

                Mesh mesh = wholeObj.mesh;

                Vector3[] v_ = mesh.vertices;
                Vector3[] n_ = mesh.normals;
                int[] tri_ = mesh.triangles;
                Color[] c_ = mesh.colors;
                int vCount = mesh.vertices.Length;
                int tCount = mesh.triangles.Length;

                // tCount is the length of the index array, so it is three times the number of
                // triangles. Spaces in the name become %20 because fields are separated by spaces.
                // Numbers are written with '.' whatever the device's locale, as commas join fields.
                data.Append(wholeObj.go.name.Replace(" ", "%20") + " " + vCount.ToString() + " " + tCount.ToString() + " ");
                Vector3 pos = wholeObj.go.transform.position;
                Vector3 rot = wholeObj.go.transform.eulerAngles;
                Vector3 scale = wholeObj.go.transform.localScale;

                data.Append(string.Format(CultureInfo.InvariantCulture, "{0},{1},{2} ", pos.x, pos.y, pos.z));
                data.Append(string.Format(CultureInfo.InvariantCulture, "{0},{1},{2} ", rot.x, rot.y, rot.z));
                data.Append(string.Format(CultureInfo.InvariantCulture, "{0},{1},{2} ", scale.x, scale.y, scale.z));
                // Material index, RGBA colour and a 1 or 0 active flag follow, giving nine
                // space-separated fields that the loader reads by position.
                data.Append(wholeObj.matIndex + " ");
                Color col = wholeObj.color;
                data.Append(string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", col.r, col.g, col.b, col.a) + " ");
                data.Append(wholeObj.active == true ? 1 : 0);
                data.Append("\n");

                // The Mirror line precedes the vertex and triangle lines, which matters because
                // the loader finishes an object as soon as its last triangle line is read.
                if (wholeObj.mirror != null)
                    data.Append("Mirror " + wholeObj.mirrorAxes + "\n");

                // Vertex and normal lines alternate; each vertex line carries position and RGB
                // colour, so mesh.colors must hold at least vCount entries.
                for (int i = 0; i < vCount; i++)
                {
                    data.Append(string.Format(CultureInfo.InvariantCulture, "v {0} {1} {2} {3} {4} {5}\n", v_[i].x, v_[i].y, v_[i].z, c_[i].r, c_[i].g, c_[i].b));
                    data.Append(string.Format(CultureInfo.InvariantCulture, "n {0} {1} {2}\n", n_[i].x, n_[i].y, n_[i].z));
                }
                // Steps through the index array three at a time; a tCount of 36 writes twelve t
                // lines.
                for (int i = 0; i < tCount; i = i + 3)
                {
                    int val1 = tri_[i];
                    int val2 = tri_[i + 1];
                    int val3 = tri_[i + 2];

                    data.Append(string.Format("t {0} {1} {2}\n", val1, val2, val3));
                }

                // j counts all objects, deleted ones included, to match the oCount used for the
                // bar's range.
                setProgress(j, oCount, "Saving Project...");
                yield return 0;
            }
        }

        for (int i = 0; i < References.refs.Length; i++)
        {
            // Each path is quoted and the pair is joined by '|' into a single space-separated
            // field, with spaces as %20. The loader splits on spaces, so this field's position
            // matters.
            string refStr = string.Format("Ref" + i + " {0}|{1}", ("\"" + References.refs[i].path + "\"").Replace(" ", "%20"), ("\"" + References.refs[i].path2 + "\"").Replace(" ", "%20"));
            string refActive = (References.refs[i].active == true) ? "1" : "0";
            string refActive2 = (References.refs[i].active2 == true) ? "1" : "0";
            data.Append(refStr + " " + References.refs[i].offset.x + " " + References.refs[i].offset.y + " " + References.refs[i].width + " " + References.refs[i].height + " " + refActive + " " + refActive2 + "\n");
        }

        // The file is only touched after the whole scene is serialised, so a failure while
        // building leaves the existing file unchanged.
        string path = currentProject;
        //Create or overwrite file at the path.
        File.Create(path).Dispose();
        //Write file data as string.
        File.WriteAllText(path, data.ToString());
        showSLPpanel();
        Manager.updateInfo();
        // The saved path goes to the front of the recent list.
        updateRecentProjects(path);

        yield return 0;
        // The flag is set a frame after the panel closes and info is refreshed again afterwards.
        Save_Load.setSave(true);
        Manager.updateInfo();
        yield return 0;
        a_d.showAnAd();
    }
    #endregion

    #region load
    /// <summary>
    /// Both branches open the same picker; the first only does so after the user confirms
    /// discarding unsaved changes.
    /// </summary>
    public void openFile()
    {
        if (saved == false)
            new Message("Unsaved changes", "You have unsaved changes, are you sure you want to open another project?", Message.type.yes_no, "Yes", "Cancel", Message.icon.warning, () =>
            {
                openPath = "";
                FileManager.instance.getPath("Open a project", new FileManager.FileDelg((p) =>
                {
                    if (p != "")
                    {
                        openPath = p;
                        showSLPpanel();
                        StartCoroutine(LoadProject_(-1, openPath, true));
                    }
                }), FileManager.getDefaultPath() + "Projects" + FileManager.splitChar, false, saveExtension, false);
            }, null, "cancel");
        else
        {
            openPath = "";
            FileManager.instance.getPath("Open a project", new FileManager.FileDelg((p) =>
            {
                if (p != "")
                {
                    openPath = p;
                    showSLPpanel();
                    StartCoroutine(LoadProject_(-1, openPath, true));
                }
            }), FileManager.getDefaultPath() + "Projects" + FileManager.splitChar, false, saveExtension);
        }
    }

    /// <summary>
    /// Loads another project file without clearing the scene, so its objects are added to the
    /// current ones and its Ref lines are ignored.
    /// </summary>
    public void importFile()
    {
        FileManager.instance.getPath("Import a project", new FileManager.FileDelg((p) =>
        {
            if (p != "")
            {
                showSLPpanel();
                StartCoroutine(LoadProject_(-1, p, false));
            }
        }), "", false, saveExtension);
    }

    /// <summary>
    /// Reads a project file line by line, from projects[index] when path is empty. With
    /// clearExisting it replaces the scene, references and current project; otherwise it appends
    /// objects and marks the scene unsaved.
    /// </summary>
    public IEnumerator LoadProject_(int index, string path = "", bool clearExisting = true)
    {
        bool done = false;
        int addedObject = 0;
        StreamReader reader = null;
        try
        {
            showLoadProjectMenu(false);
            showWelcome(false);
            // Clearing happens before the file is opened, so a missing or unreadable file still
            // leaves the scene empty.
            if (clearExisting == true)
                ObjectsManager.clearALl(false);
            string savePath_ = "";

            if (path == "")
                savePath_ = projects[index];
            else
                savePath_ = path;
            if (clearExisting == true)
                currentProject = savePath_;
            reader = new StreamReader(savePath_);
            string nextLine = reader.ReadLine();
            string[] headerSplit = nextLine.Split(' ');
            // Only the object count is read from the header; the sculpter index after it is
            // ignored.
            int objectCount = int.Parse(headerSplit[0]);
            nextLine = reader.ReadLine();
            int lineIndex = 0;
            GameObject newObj = null;
            Mesh mesh = null;
            int tCount = 0;
            Vector3[] vertices = new Vector3[0];
            Vector3[] normals = new Vector3[0];
            int[] triangles = new int[0];
            Color[] colors = new Color[0];
            int vIndex = 0;
            int nIndex = 0;
            int tIndex = 0;
            bool newObject = true;
            string[] info = new string[0];
            int loaded = 0;
            // Starts at the number of objects already present and grows by one per object header,
            // so LoadedOffset - 1 is the position of the latest object; with two objects present,
            // the first loaded one gives 2.
            int LoadedOffset = ObjectsManager.objects.Count;
            int mirrorAxes = -1;
            setProgress(loaded, objectCount, "Loading Project...");
            if (clearExisting == true)
                References.allClear();
            yield return 0;
            while (nextLine != null)
            {
                // Once objectCount objects are complete, remaining lines are only checked for Ref
                // entries.
                if (addedObject < objectCount)
                {
                    if (newObject == true)
                    {
                        // Fields are name, vertex count, index count, position, rotation, scale,
                        // material, colour and active flag, in the order SaveProject_ writes them.
                        info = nextLine.Split(' ');

                        newObj = new GameObject(info[0].Replace("%20", " "));
                        MeshRenderer rend = newObj.AddComponent<MeshRenderer>();
                        Material tempmat = new Material(sculptMat);
                        rend.material = tempmat;
                        MeshFilter msh = newObj.AddComponent<MeshFilter>();
                        mesh = msh.mesh;
                        mesh.setIndex();
                        mesh.Clear();
                        mesh.MarkDynamic();
                        newObj.transform.position = info[3].StringToVector3(',');
                        newObj.transform.eulerAngles = info[4].StringToVector3(',');
                        newObj.transform.localScale = info[5].StringToVector3(',');

                        // Arrays are sized from the header, so a file with more v, n or t lines
                        // than announced throws and the finally block reports a corrupted project.
                        int vCount = (int.Parse(info[1]));

                        tCount = int.Parse(info[2]);

                        vertices = new Vector3[vCount];
                        colors = new Color[vCount];
                        normals = new Vector3[vCount];
                        triangles = new int[tCount];
                        vIndex = 0;
                        nIndex = 0;
                        tIndex = 0;
                        newObject = false;
                        mirrorAxes = -1;
                        loaded += 1;
                        LoadedOffset += 1;
                        setProgress(loaded, objectCount, "Loading Project...");

                        yield return 0;
                    }
                    else
                    {
                        char char0 = nextLine[0];
                        if (char0 == 'v')
                        {
                            string str = nextLine.Substring(2);
                            string[] vsplits = str.Split(' ');
                            // Three fields means a vertex without colour, which loads as white;
                            // six fields carry RGB, and a colour part that fails to parse becomes
                            // 0.
                            if (vsplits.Length == 3)
                            {
                                vertices[vIndex] = str.StringToVector3(' ');
                                colors[vIndex] = Color.white;
                            }
                            else
                            {
                                vertices[vIndex] = (vsplits[0] + " " + vsplits[1] + " " + vsplits[2]).StringToVector3(' ');
                                float r;
                                float.TryParse(vsplits[3], NumberStyles.Float, CultureInfo.InvariantCulture, out r);
                                float g;
                                float.TryParse(vsplits[4], NumberStyles.Float, CultureInfo.InvariantCulture, out g);
                                float b;
                                float.TryParse(vsplits[5], NumberStyles.Float, CultureInfo.InvariantCulture, out b);
                                colors[vIndex] = new Color(r, g, b);
                            }
                            vIndex += 1;
                        }
                        else if (char0 == 'n')
                        {
                            normals[nIndex] = nextLine.Substring(2).StringToVector3(' ');
                            nIndex += 1;
                        }
                        else if (char0 == 't')
                        {
                            string[] tsplits = nextLine.Substring(2).Split(' ');
                            triangles[tIndex] = int.Parse(tsplits[0]);
                            triangles[tIndex + 1] = int.Parse(tsplits[1]);
                            triangles[tIndex + 2] = int.Parse(tsplits[2]);
                            tIndex = tIndex + 3;
                        }
                        else if (nextLine.StartsWith("Mirror"))
                        {
                            string[] splits = nextLine.Split(' ');
                            int.TryParse(splits[1], out mirrorAxes);
                        }
                    }
                }
                else if (clearExisting == true && nextLine.StartsWith("Ref"))
                {
                    int index2 = -1;
                    // Only the single character after "Ref" is read, so the index is a digit and
                    // only 0 to 5 are accepted.
                    int.TryParse(nextLine[3].ToString(), out index2);
                    if (index2 > -1 && index2 < 6)
                    {
                        References.currentRefIndex = index2;
                        string[] refsInfo = nextLine.Split(' ');
                        // The second field holds both quoted paths joined by '|', as SaveProject_
                        // writes them.
                        string[] refPaths = refsInfo[1].Split('|');
                        float offx;
                        float.TryParse(refsInfo[2], out offx);
                        float offy;
                        float.TryParse(refsInfo[3], out offy);
                        float width;
                        float.TryParse(refsInfo[4], out width);
                        float height;
                        float.TryParse(refsInfo[5], out height);
                        References.refs[index2].offset = new Vector2(offx, offy);
                        References.refs[index2].width = width;
                        References.refs[index2].height = height;
                        // The two active flags are optional; lines with only six fields keep the
                        // current flags.
                        if (refsInfo.Length > 6)
                        {
                            References.refs[index2].active = refsInfo[6] == "1" ? true : false;
                            References.refs[index2].active2 = refsInfo[7] == "1" ? true : false;
                        }

                        for (int i = 0; i < refPaths.Length; i++)
                        {
                            // References.index_ tells setRefImage which of the pair's two images
                            // is being set.
                            References.index_ = i;

                            // Each path is written wrapped in double quotes, with spaces as %20.
                            // This strips the first and last character.
                            refPaths[i] = refPaths[i].Substring(1, refPaths[i].Length - 2).Replace("%20", " ");
                            if (File.Exists(refPaths[i]))
                                References.setRefImage(refPaths[i]);
                        }
                    }

                    References.selection.value = 0;
                    References.setRef(0);
                }
                // An object is finished once its index array is full; this also runs on the header
                // line itself when tCount is 0.
                if (tIndex >= tCount && newObject == false)
                {
                    mesh.vertices = vertices;
                    mesh.normals = normals;
                    mesh.triangles = triangles;
                    // Mesh UVs are not stored in the file, so zero UVs are assigned to match the
                    // vertex count.
                    mesh.uv = new Vector2[vertices.Length];
                    mesh.colors = colors;
                    mesh.RecalculateBounds();
                    // The normals read from the file are replaced by recalculated ones.
                    mesh.RecalculateNormals();
                    newObj.AddComponent<MeshCollider>().sharedMesh = mesh;
                    ObjectsManager.CreateNewObject(-1, newObj, false);
                    // Material, colour and mirroring are applied through the selection tools after
                    // CreateNewObject registers the new object.
                    MatSelection.selectMat(int.Parse(info[6]));
                    ColorPicker.setColor(info[7].StringToColor(','));
                    if (mirrorAxes > -1 && mirrorAxes < 3)
                        ObjectsManager.MirrorManager.mirrorObject(mirrorAxes + 1);
                    // The saved active flag shows or hides the object at LoadedOffset - 1.
                    ObjectsManager.showHide(LoadedOffset - 1, int.Parse(info[8]));
                    ObjectsManager.updateMatColor();
                    addedObject += 1;
                    newObject = true;
                }

                nextLine = reader.ReadLine();
                lineIndex += 1;
            }
            reader.Dispose();

            Manager.updateInfo();
            if (clearExisting == true)
                updateRecentProjects(savePath_);
            // After a full load the first object is selected.
            if (clearExisting == true && ObjectsManager.objects.Count > 0)
                ObjectsManager.clickedObjBtn(0);
            // A full load matches its file, so it counts as saved; an import changes the scene
            // without a file behind it.
            if (clearExisting == true)
                Save_Load.setSave(true);
            else
                Save_Load.setSave(false);
            ObjectsManager.centerCamToBound();
            done = true;
        }
        finally
        {
            // Reaching here with done still false means an exception was thrown. The objects added
            // so far are removed (an import that added none leaves the scene alone) and the
            // exception keeps propagating, so the lines after this block do not run.
            if (done == false)
            {
                if (reader != null)
                    reader.Dispose();
                new Message("failed to load project", "the selected project file may be corrupted.", Message.type.ok, "ok", "", Message.icon.error);
                if (clearExisting || addedObject > 0)
                    ObjectsManager.clearALl(false, addedObject);
                showSLPpanel();
            }
        }
        // Setting the dropdown to 1 and back to 0 raises a value change even when it already
        // showed 0.
        References.selection.value = 1;
        References.selection.value = 0;
        References.setRef(0);
        showSLPpanel();

        a_d.showAnAd();
        // A full load resets globalMeshData and currentDataIndex before undoStack refreshes; an
        // import keeps them.
        if (clearExisting)
        {
            ObjectsManager.dis.globalMeshData.Clear();
            ObjectsManager.dis.currentDataIndex = -1;
        }
        undoStack.instance.Update_();
    }
    #endregion

    #region project pop up m
    public void projectPopUp(int index)
    {
        deleteProject(index);
    }

    /// <summary>
    /// Menu item 0 renames and 1 deletes the project stored in currentProjectIndex.
    /// </summary>
    public void opProject(int index)
    {
        projectPopUpMenu.SetActive(false);
        if (index == 0)
            renameProject(currentProjectIndex);
        else if (index == 1)
            deleteProject(currentProjectIndex);
    }

    /// <summary>
    /// Places the rename field over the project's row and fills it with the project's full path.
    /// </summary>
    void renameProject(int index)
    {
        renameProjectObj.transform.position = projectButtons[index].transform.position;
        currentnameindex = index;
        renameProjectObj.GetComponentInChildren<InputField>().text = projects[index];
        uiMeth.FocusOn(renameProjectObj.GetComponentInChildren<InputField>());
        renameProjectObj.SetActive(true);
    }

    /// <summary>
    /// The delete runs through the second callback of the Message.
    /// </summary>
    void deleteProject(int index)
    {
        new Message("Delete Project", "Are you sure you want to delete \"" + projects[index] + "\" ?", Message.type.yes_no, "No", "Yes", Message.icon.confirm, null, () =>
                            {
                                deleteProjectNow(index);
                            }, "cancel");
    }

    /// <summary>
    /// The open project cannot be deleted. Otherwise the file and its recent entry are removed, and
    /// the list is built again so each remaining row keeps its own project.
    /// </summary>
    void deleteProjectNow(int index)
    {
        if (currentProject == projects[index])
        {
            popMessage.show("Close \"" + projects[index] + "\" before deleting it.", popMessage.type.alert);
            return;
        }
        if (File.Exists(projects[index]))
        {
            File.Delete(projects[index]);
            popMessage.show("\"" + projects[index] + "\" has been deleted.", popMessage.type.normal);
            updateRecentProjects("", projects[index], true);
            loadRecentProjects(true);
        }
    }
    #endregion

    #region Import
    /// <summary>
    /// Entry 0 imports a ".sculpt+" project; later entries shift down by one into importIndex and
    /// open an ".obj" picker.
    /// </summary>
    public void importMesh(int index)
    {
        if (index == 0)
        {
            importFile();
            return;
        }
        index -= 1;
        importIndex = index;
        FileManager.instance.getPath("Select a file to import", new FileManager.FileDelg((p) =>
         {
             selectImportingFile(p);
         }), "", false, ".obj");

    }

    /// <summary>
    /// The panel is opened and the path stored for every choice, but only importIndex 0 starts an
    /// import.
    /// </summary>
    void selectImportingFile(string path)
    {
        showSLPpanel();
        importPath = path;
        setProgress(0, 1, "Importing...");
        if (importIndex == 0)
            StartCoroutine(importNow());
    }

    IEnumerator importNow()
    {
        yield return 0;
        string path = importPath;
        string file = path.Split('\\')[0].Split('.')[0];
        float s = 0;
        // An unparsable scale leaves s at 0, which the clamp raises to 0.01; 250 becomes 100.
        float.TryParse(importScale_input.value, out s);

        s = Mathf.Clamp(s, 0.01f, 100);
        // Scale and importRot are applied by the file reader, so every object below is placed at
        // the origin with no rotation and unit scale.
        List<MeshMethodes.objImport.objStruct> objects = MeshMethodes.objImport.FileToMesh(path, s, importRot);
        for (int i = 0; i < objects.Count; i++)
        {
            setProgress(i, objects.Count, "Importing...");
            yield return 0;
            GameObject newObj = new GameObject(objects[i].name);
            newObj.transform.position = Vector3.zero;
            newObj.transform.rotation = Quaternion.Euler(0, 0, 0);
            newObj.transform.localScale = Vector3.one;
            Mesh mesh = objects[i].mesh;
            // The imported data is copied into the mesh created by the new MeshFilter rather than
            // sharing the reader's mesh.
            Mesh newMesh = newObj.AddComponent<MeshFilter>().mesh;
            newMesh.setIndex();
            newMesh.Clear();
            newMesh.vertices = mesh.vertices;
            newMesh.normals = mesh.normals;
            newMesh.colors = mesh.colors;
            newMesh.triangles = mesh.triangles;

            newMesh.RecalculateNormals();
            newMesh.MarkDynamic();
            MeshRenderer rend = newObj.AddComponent<MeshRenderer>();
            Material tempmat = new Material(sculptMat);
            rend.material = tempmat;
            newObj.AddComponent<MeshCollider>().sharedMesh = newMesh;
            ObjectsManager.CreateNewObject(-1, newObj, false);
            // Each imported object gets material 0 and white.
            ObjectsManager.MatSelection.selectMat(0);
            ObjectsManager.colorPicker.setColor(Color.white);
        }
        yield return 0;
        setProgress(1, 1, "Importing...");
        yield return 0;
        showSLPpanel();
        yield return 0;
    }
    #endregion

    #region Export
    /// <summary>
    /// Index 0 exports ".obj" and 1 exports ".stl"; the picker opens in the export folder and
    /// passes the chosen path to ExportMeshNow.
    /// </summary>
    public void showExportMenu(int index)
    {
        exportIndex = index;
        string[] extentions = new string[] { ".obj", ".stl" };
        FileManager.instance.getPath("Export", new FileManager.FileDelg(ExportMeshNow), exportFolder(), false, extentions[index], false, true, "Export");
    }

    /// <summary>
    /// The "exportPath" preference, else the Exports folder in the app folder.
    /// </summary>
    string exportFolder()
    {
        return PlayerPrefs.GetString("exportPath", (FileManager.getDefaultPath() + "Exports" + FileManager.splitChar));
    }

    /// <summary>
    /// The chosen folder is shown in the menu and stored in the preference that exportFolder reads.
    /// </summary>
    public void setExportPath()
    {
        FileManager.instance.getPath("Set an export folder", new FileManager.FileDelg((p) =>
        {
            if (p != "")
            {
                exportPath.text = p;
                PlayerPrefs.SetString("exportPath", p);
            }
        }), exportPath.text, true, "*");
    }

    /// <summary>
    /// exportIndex, set by showExportMenu, decides which exporter runs.
    /// </summary>
    public void ExportMeshNow(string path)
    {
        exportingPath = path;
        showSLPpanel();
        setProgress(1, 1, "Exporting...");
        if (exportIndex == 0)
            StartCoroutine(exportNow());
        if (exportIndex == 1)
            StartCoroutine(exportNowStl());
    }

    /// <summary>
    /// Validates the typed name and exports into the export folder without a picker, using the
    /// extension chosen by exportIndex.
    /// </summary>
    public void ExportMesh()
    {
        if (exportNameText.text.Replace(" ", "") == "")
        {
            popMessage.show("Enter a name", popMessage.type.alert);
            return;
        }
        if (checkName(exportNameText.text) != "")
        {
            popMessage.show("Enter a valid name", popMessage.type.alert);
            return;
        }
        exportMenu.SetActive(false);
        // The typed name goes into the export folder that showExportMenu opens.
        string folder = exportFolder();
        Directory.CreateDirectory(folder);
        exportingPath = folder + exportNameText.text + (exportIndex == 0 ? ".obj" : ".stl");
        showSLPpanel();
        setProgress(1, 1, "Exporting...");
        if (exportIndex == 0)
            StartCoroutine(exportNow());
        if (exportIndex == 1)
            StartCoroutine(exportNowStl());
    }

    /// <summary>
    /// Waits a frame first so the panel is drawn before MeshToFile writes the file in one call.
    /// </summary>
    IEnumerator exportNow()
    {
        yield return 0;
        string path = exportingPath;
        MeshMethodes.ObjExporter.MeshToFile(ObjectsManager.objects, path);
        showSLPpanel();
        a_d.showAnAd();
        popMessage.show("Exported .obj", popMessage.type.normal);
    }

    /// <summary>
    /// Same sequence as exportNow but written by the STL exporter.
    /// </summary>
    IEnumerator exportNowStl()
    {
        yield return 0;
        string path = exportingPath;
        MeshMethodes.StlExporter.MeshToFile(ObjectsManager.objects, path);
        showSLPpanel();
        a_d.showAnAd();
        popMessage.show("Exported .stl", popMessage.type.normal);
    }
    #endregion

}
