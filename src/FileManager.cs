/*
 * Runs a folder browser panel for opening files, choosing a folder or saving a file, and hands the
 * chosen full path to a callback. getPath stores the mode, extension filter and callback, then
 * calls setCurrentPath, which saves the folder as the next default and calls setUp to rebuild the
 * button list. Clicks on folders call setCurrentPath again; clicks on files go to setSelectedFile,
 * which highlights the file and previews images; selectFile builds the final path for the active
 * mode. Favourite folders are kept in PlayerPrefs as one newline-separated string.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.UI;

public class FileManager : MonoBehaviour {

    public delegate void FileDelg(string path);

    public GameObject container, warningText, favsMenu, favsContainer, selectBtn, savingFilePanel, background, optionsSection, imageDisplay, backButton;

    public Text fullPath, titleText, savingFileExtText;

    public Sprite DirectorySpr;
    /// <summary>
    /// Callback set by getPath and called once by selectFile with the chosen path.
    /// </summary>
    private FileDelg fileDelg;
    public static FileManager instance;
    /// <summary>
    /// Both are set in getPath before setCurrentPath runs, because setUp and setCurrentPath branch
    /// on them.
    /// </summary>
    private bool onlyDirectory, savingAFile;
    /// <summary>
    /// The filter from getPath split on commas, so "png,jpg" gives two suffixes for setUp to test.
    /// </summary>
    private string[] extensions;
    /// <summary>
    /// Lowercase suffixes that setSelectedFile previews; the file's suffix is lowercased before the
    /// lookup.
    /// </summary>
    private List<string> imageExt = new List<string>{ "png","jpg","jpeg" };

    public InputField savingFileInput;
    public Button favButtons;
    /// <summary>
    /// Paths built here end with splitChar, and the code joins names straight onto currentPath with
    /// no separator of its own.
    /// </summary>
    private string currentPath, savingFileExt, extension;
    private string selectedFile = "";

    /// <summary>
    /// Only file buttons, in listing order, so a button's position here equals the index passed to
    /// setSelectedFile.
    /// </summary>
    private List<Button> filesBtn = new List<Button>();

    /// <summary>
    /// Kept so the previous preview texture can be destroyed before a new one is loaded.
    /// </summary>
    private Texture2D imageTex;

    /// <summary>
    /// Static because OnEnable reads it to show or hide the saving options when the panel turns on.
    /// </summary>
    public static bool hasOptions;

    public static char splitChar = '\\'; //also can be '/'

    /// <summary>
    /// Mirrors whether the panel is visible; OnEnable and OnDisable keep it in step.
    /// </summary>
    public static bool isON = false;

    public FileManager() {
        // The constructor overrides the '\\' initializer, so paths here split and join on '/'.
        splitChar = '/';
        instance = this;
    }

    void Start() {
        savingFileInput.onValueChanged.AddListener(delegate {
            checkSavingName();
        });
    }

    //warn if the saving file name is invalid or a file with that name already exists
    void checkSavingName() {
        // The warning is cleared first, so a name that was fixed drops the old message.
        warningText.SetActive(false);
        string warningMsg = Save_Load.checkName(savingFileInput.text);
        // Save_Load.checkName returns an empty string for a valid name, and only then is the
        // button enabled.
        selectBtn.GetComponent<Button>().interactable = warningMsg == "";
        // The checks run only for non-empty names. An empty name can leave the button enabled, and
        // selectFile rejects it there.
        if (savingFileInput.text != "") {
            // The same-name test runs first, so a name that is both taken and invalid shows the
            // "exist" message.
            if (File.Exists(currentPath + savingFileInput.text + savingFileExt)) {
                warningText.transform.GetChild(0).GetComponent<Text>().text = "File with the same name exist.";
                selectBtn.GetComponent<Button>().interactable = false;
                warningText.SetActive(true);
            } else if (warningMsg != "") {
                warningText.transform.GetChild(0).GetComponent<Text>().text = "Invalid file name";
                selectBtn.GetComponent<Button>().interactable = false;
                warningText.SetActive(true);
            }
        }
    }
    /// <summary>
    /// get the path set by the user as default, if path doesnt exits return app default path
    /// </summary>
    /// <returns>returns the default path</returns>
    private string GetDP() {
        string defaultPath = getDefaultPath();
        // The stored folder wins only if it still exists; otherwise the app folder from
        // getDefaultPath is used.
        string path = PlayerPrefs.GetString("defaultPath", defaultPath);
        if (!Directory.Exists(path)) {
            path = defaultPath;
        }
        return path;
    }
    /// <summary>
    /// get the default app path (doesnt get the path set by the user)
    /// </summary>
    /// <returns>the default app path</returns>
    public static string getDefaultPath() {
        // Drops the last four '/' segments of the persistent data path and appends the app folder.
        // Example: "/a/b/c/d/e/f" splits into 7 parts, so parts 0 to 2 give "/a/b/".
        string[] pathParts = Application.persistentDataPath.Split('/');
        string path = "";
        for (int p = 0; p < pathParts.Length - 4; p++) {
            path += pathParts[p] + "/";
        }
        path += "Sculpt+/";
        // Creates the folder on first use, so callers always get an existing directory.
        if (!Directory.Exists(path)) {
            Directory.CreateDirectory(path);
        }
        return path;
    }
    /// <summary>
    /// updates the list that shows the files and folders
    /// </summary>
    private void setUp() {
        // Child 0 is the template: it stays hidden, and every other child is destroyed before the
        // new list is built.
        GameObject buttonSample = container.transform.GetChild(0).gameObject;
        buttonSample.SetActive(false);
        string[] directories = Directory.GetDirectories(currentPath);
        string[] files = Directory.GetFiles(currentPath);
        int dl = directories.Length, fl = files.Length;
        filesBtn = new List<Button>();
        for (int i = 1; i < container.transform.childCount; i++) {
            Destroy(container.transform.GetChild(i).gameObject);
        }
        int bCount = 0;
        // Folders take indices 0 to dl-1 and files dl onward, so folders are listed first.
        for (int f = 0; f < dl + fl; f++) {
            // In folder-only mode the loop stops at the first file.
            if (onlyDirectory && f >= dl) break;
            string name = (f < dl ? directories[f] : files[f - dl]);
            name = getLastName(name);
            // An extension of "*" shows every file; otherwise a file is kept only if its name ends
            // with one of the listed suffixes.
            if (f >= dl && extension != "*") {
                bool hasRightExt = false;
                for (int e = 0; e < extensions.Length; e++) {
                    if (name.EndsWith(extensions[e])) {
                        hasRightExt = true;
                        break;
                    }
                }
                if (!hasRightExt) {
                    continue;
                }
            }
            GameObject obj = Instantiate(buttonSample);
            string nameText = name;
            // Names over 28 characters are cut to the first 10, "..." and the last 10, so 23
            // characters are shown.
            if (nameText.Length > 28) {
                nameText = nameText.Substring(0, 10) + "..." + nameText.Substring(nameText.Length - 10, 10);
            }
            obj.transform.GetChild(0).GetComponent<Text>().text = nameText;
            obj.transform.SetParent(container.transform, false);
            obj.transform.GetChild(1).gameObject.SetActive(f < dl);
            if (f < dl) {
                obj.transform.GetChild(1).GetComponent<Image>().sprite = DirectorySpr;
            }
            if (f < dl) {
                string n = name;
                obj.GetComponent<Button>().onClick.AddListener(delegate {
                    // setCurrentPath changes currentPath before setUp lists the folder, so if
                    // listing throws, the old path is restored through a second setCurrentPath.
                    string b4 = currentPath;
                    try {
                        setCurrentPath(currentPath + n + splitChar);
                    }
                    catch {
                        popMessage.show("access denied", popMessage.type.error);
                        setCurrentPath(b4);
                    }
                });
            } else {
                string n = name;
                // bCount counts only files that pass the filter, so it matches the button's
                // position in filesBtn.
                int index = bCount;
                bCount++;
                filesBtn.Add(obj.GetComponent<Button>());
                // In save mode file buttons are shown but do nothing, since the name comes from
                // the input field.
                if (!savingAFile) {
                    obj.GetComponent<Button>().onClick.AddListener(delegate {
                        setSelectedFile(n, index);
                    });
                }
            }
            obj.SetActive(true);
        }
    }
    /// <summary>
    /// shows the saved fav paths
    /// </summary>
    public void showFavsMenu() {
        // A second press closes the menu instead of rebuilding it.
        if (favsMenu.activeInHierarchy) {
            favsMenu.SetActive(false);
            return;
        }
        GameObject buttonSample = favsContainer.transform.GetChild(0).gameObject;
        buttonSample.SetActive(false);
        // The stored string ends with "\n", so the split gives a trailing empty entry that the
        // loop skips.
        string[] paths = PlayerPrefs.GetString("favFolders", "").Split(new char[] { '\n' });
        for (int i = 1; i < favsContainer.transform.childCount; i++) {
            Destroy(favsContainer.transform.GetChild(i).gameObject);
        }
        for (int p = 0; p < paths.Length; p++) {
            if (paths[p] == "") {
                continue;
            }
            string lastPath = getLastName(paths[p]);
            GameObject obj = Instantiate(buttonSample);
            obj.transform.GetChild(0).GetComponent<Text>().text = lastPath;
            obj.transform.SetParent(favsContainer.transform, false);
            string path = paths[p];
            obj.GetComponent<Button>().onClick.AddListener(delegate {
                string b4 = currentPath;
                try {
                    setCurrentPath(path);
                } catch {
                    popMessage.show("access denied", popMessage.type.error);
                    setCurrentPath(b4);
                }
                favsMenu.SetActive(false);
            });
            obj.SetActive(true);
        }
        favsMenu.SetActive(true);
    }
    /// <summary>
    /// Toggles the current folder: removes it if stored, otherwise appends it with a newline, then
    /// recolors the favourite button.
    /// </summary>
    public void addToFavs() {
        string paths = PlayerPrefs.GetString("favFolders", "");
        string[] eachPath = paths.Split(new char[] { '\n' });
        bool pathAlreadyStored = false;
        foreach (string path in eachPath) {
            if (path == currentPath) {
                pathAlreadyStored = true;
            }
        }
        string updatedPath = "";
        if (pathAlreadyStored) {
            foreach (string path in eachPath) {
                // The stored string is rebuilt without the current folder, and empty entries are
                // dropped along the way.
                if (path != currentPath && path != "") {
                    updatedPath += path + "\n";
                }
            }
        } else {
            updatedPath = paths + currentPath + "\n";
        }
        PlayerPrefs.SetString("favFolders", updatedPath);
        PlayerPrefs.Save();
        checkFav();
    }

    private void checkFav() {
        string paths = PlayerPrefs.GetString("favFolders", "");
        string[] eachPath = paths.Split(new char[] { '\n' });
        bool pathAlreadyStored = false;
        foreach (string path in eachPath) {
            if (path == currentPath) {
                pathAlreadyStored = true;
                break;
            }
        }
        // The button turns yellow if the folder is a favourite and dark grey if not.
        favButtons.GetComponent<Image>().color = (pathAlreadyStored ? new Color32(200,200,120,255) : new Color32(50,50,50,255));
    }

    //get file path operation
    /// <summary>
    /// shows the file/folder select page
    /// </summary>
    /// <param name="title">the title of the select file page</param>
    /// <param name="fileDelg_">the function that will be called after the select is confirmed</param>
    /// <param name="path">the path that the page is going to set to while is opened</param>
    /// <param name="onlyDirectory_">if only folders should be shown</param>
    /// <param name="ext">the extension of files that should be shown</param>
    /// <param name="savingFile">if you are saving a file</param>
    /// <param name="savingButtonText">the select file button text</param>
    /// <param name="defaultFileName">the file name to be set by default, if is "untitled" a free numbered name is used</param>
    /// <param name="hasOptions_">if needs to show the saving options</param>
    public void getPath(string title, FileDelg fileDelg_ = null, string path = "", bool onlyDirectory_ = false, string ext = "*",
        bool returnIfExit_ = false, bool savingFile = false, string savingButtonText = "Save", string defaultFileName = "", bool hasOptions_ = false) {
        // Without storage access, the panel stays closed and a message with a help link is shown.
        if (!Save_Load.dis.hasStorageAccess()) {
            new Message("Storage access needed", "It looks like you denied storage access to your device, you need to grant access in order to be able to save/open files." +
                "\n\nYou can grant storage access permission in Settings>Apps>Sculpt+>Permissions", Message.type.yes_no, "Ok", "Help", Message.icon.warning, () => { }, delegate {
                    Application.OpenURL("https://support.google.com/googleplay/answer/6270602");
                }, "cancel", null);
            return;
        }
        try {
            warningText.SetActive(false);
            // Set before the panel is turned on, because OnEnable reads it.
            hasOptions = hasOptions_;
            if (path == "" || !Directory.Exists(path)) {
                path = GetDP();
            }
            savingFilePanel.SetActive(savingFile);
            savingAFile = savingFile;
            if (savingAFile) {
                savingFileExt = ext;
                savingFileExtText.text = ext;
                // "untitled" is kept if free; otherwise the first free number is used. If
                // "untitled" and "untitled (1)" exist, the name becomes "untitled (2)".
                if (defaultFileName == "untitled") {
                    int incI = 1;
                    if (File.Exists(path + "untitled" + ext)) {
                        while (File.Exists(path + "untitled (" + incI + ")" + ext)) {
                            incI++;
                        }
                        defaultFileName = "untitled (" + incI + ")";
                    }
                }
                savingFileInput.text = defaultFileName;
                // This check still runs against the previous folder; setCurrentPath below checks
                // again against the new one.
                checkSavingName();
            }
            titleText.text = title;
            fileDelg = fileDelg_;
            onlyDirectory = onlyDirectory_;
            extension = ext;
            // Must be set before setCurrentPath, because setUp filters files with it.
            extensions = extension.Split(',');

            setCurrentPath(path);

            if (!savingFile) {
                selectBtn.transform.GetChild(0).GetComponent<Text>().text = "Select " + (onlyDirectory ? "Directory" : "File (" + ext + ")");
            } else {
                selectBtn.transform.GetChild(0).GetComponent<Text>().text = savingButtonText;
            }
            if (!onlyDirectory && !savingAFile) {
                // In open-file mode the select button stays off until a file is clicked.
                selectBtn.GetComponent<Button>().interactable = false;
            }
            // Turning the panel on triggers OnEnable, which shows the background and the options
            // section.
            gameObject.SetActive(true);
            isON = true;
            favsMenu.SetActive(false);
            imageDisplay.SetActive(false);
            // Focus moves to the name field only when no default name was given.
            if (savingAFile && defaultFileName == "") {
                savingFileInput.ActivateInputField();
                savingFileInput.Select();
            }
        } catch {
            new Message("Storage access needed", "Looks like Sculpt+ does not have storage access to your device, you need to grant access in order to be able to save/open files." +
                "\n\nYou can grant storage access permission in Settings>Apps>Sculpt+>Permissions", Message.type.yes_no, "Ok", "Help", Message.icon.warning, () => { }, delegate {
                    Application.OpenURL("https://support.google.com/googleplay/answer/6270602");
                }, "cancel", null);
        }

    }

    public void selectFile() {
        if (onlyDirectory) {
            // Folder mode returns the current folder, with its trailing separator.
            fileDelg(currentPath);
        }
        else if (!savingAFile) {
            fileDelg(currentPath + selectedFile);
        }
        else {
            // A name made only of spaces is rejected here, since checkSavingName skips empty
            // names.
            if (savingFileInput.text.Replace(" ", "") == "") {
                popMessage.show("Enter a file name", popMessage.type.alert);
                return;
            }
            // The extension is joined as given, with no separator added.
            fileDelg(currentPath + savingFileInput.text + savingFileExt);
        }
        gameObject.SetActive(false);
        isON = false;
    }

    public void hide() {
        gameObject.SetActive(false);
    }
    private void OnDisable() {
        isON = false;
        background.SetActive(false);
    }
    private void OnEnable() {
        optionsSection.SetActive(hasOptions);
        isON = true;
        background.SetActive(true);
    }

    private void setSelectedFile(string name, int index) {
        selectedFile = name;
        string fullPathText = currentPath + selectedFile;
        // Over 44 characters, the path is cut to the first 22, "..." and the last 22, so 47
        // characters are shown.
        if (fullPathText.Length > 44) {
            fullPathText = fullPathText.Substring(0, 22) + "..." + fullPathText.Substring(fullPathText.Length - 22, 22);
        }
        fullPath.text = fullPathText;
        for (int i = 0; i < filesBtn.Count; i++) {
            // Green marks the clicked file, and every other file button goes back to dark grey.
            filesBtn[i].GetComponent<Image>().color = (i == index ? new Color32(38, 100, 38, 255) : new Color32(38, 38, 38, 255));
        }
        selectBtn.GetComponent<Button>().interactable = true;
        imageDisplay.SetActive(false);
        string[] fileParts = selectedFile.Split('.');
        // Previews a file only if it has a suffix in imageExt and still exists on disk.
        if (fileParts.Length > 1 && imageExt.Contains(fileParts[fileParts.Length - 1].ToLower()) && File.Exists(currentPath + selectedFile)) {
            var bytes = File.ReadAllBytes(currentPath + selectedFile);
            // The 2x2 size is only a placeholder, because LoadImage resizes the texture to the
            // decoded image. The previous preview is released first.
            if (imageTex != null)
                Destroy(imageTex);
            imageTex = new Texture2D(2, 2);
            // If decoding fails, the preview stays hidden.
            if (imageTex.LoadImage(bytes)) {
                imageDisplay.transform.GetChild(0).GetComponent<RawImage>().texture = imageTex;
                float wr = imageTex.width, hr = imageTex.height;
                Vector2 sizeLim = imageDisplay.transform.GetComponent<RectTransform>().sizeDelta * 0.8f;
                // Fits the image inside 80% of the display, keeping its shape. A 400x200 image in
                // a 500x500 display gives 400x400 scaled by (1, 0.5), so 400x200.
                if (wr > hr) {
                    sizeLim = Vector2.Scale(sizeLim, new Vector2(1, hr / wr));
                }
                else {
                    sizeLim = Vector2.Scale(sizeLim, new Vector2(wr / hr, 1));
                }
                imageDisplay.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = sizeLim;
                imageDisplay.SetActive(true);
            }
        }
    }

    public void setCurrentPath(string path) {
        currentPath = path;
        string fullPathText = path;
        if (fullPathText.Length > 44) {
            fullPathText = fullPathText.Substring(0, 22) + "..." + fullPathText.Substring(fullPathText.Length - 22, 22);
        }
        fullPath.text = fullPathText;
        // Back is allowed only above the root. "/" splits into 2 parts and turns Back off; "/a/"
        // gives 3 and turns it on.
        backButton.GetComponent<Button>().interactable = calculateSub(path) > 2;
        // Every visited folder becomes the stored default, so the next getPath opens where the
        // user left off.
        PlayerPrefs.SetString("defaultPath", path);
        PlayerPrefs.Save();
        setUp();
        // A new listing has no highlighted file, so opening must wait for a new click.
        if (!onlyDirectory && !savingAFile) {
            selectBtn.GetComponent<Button>().interactable = false;
        }
        if (savingAFile) {
            // Rechecked because the same-name test depends on the folder.
            checkSavingName();
        }
        checkFav();
        imageDisplay.SetActive(false);
    }

    public void Back() {
        string[] splitted = splitPath(currentPath);
        // The trailing separator adds an empty last part, so Back skips the last two parts.
        // Example: "/a/b/" gives 4 parts; parts 0 and 1 rebuild "/a/".
        if (calculateSub(currentPath) <= 2) {
            return;
        }
        string newPath = "";
        for (int i = 0; i < splitted.Length - 2; i++) {
            newPath += splitted[i] + splitChar;
        }
        setCurrentPath(newPath);
    }

    private string getLastName(string path) {
        string[] pathSplit = path.Split(splitChar);
        // A path ending in the separator has an empty last part, so the part before it is
        // returned.
        if (pathSplit[pathSplit.Length - 1] != "") {
            return pathSplit[pathSplit.Length - 1];
        }
        return pathSplit[pathSplit.Length - 2];
    }

    private string[] splitPath(string path) {
        return path.Split(splitChar);
    }

    private int calculateSub(string path) {
        // Counts split parts, including the empty ones at the start and end, which is why the root
        // gives 2.
        return path.Split(splitChar).Length;
    }
}
