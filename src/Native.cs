/*
 * Bridges to an Android Java class: each request sets static fields on that class and calls its
 * initialize method with the current activity and an action code (0 share file, 1 file, 2 image, 3
 * folder, 4 share app). Results come back as path strings to the Selected methods, where the text
 * "null" means nothing was chosen.
 */
using UnityEngine;
using UnityEngine.UI;

public class Native : MonoBehaviour
{
    public static Native dis;
    private AndroidJavaObject Main;
    private AndroidJavaObject jo;

    public Vector2 canvasScale;

    public static bool debuging;
    public bool debugging_;
    void Start()
    {

        // Copies the inspector flag into the static so other code can read it without an instance.
        debuging = debugging_;

        dis = GetComponent<Native>();
        if (Application.platform == RuntimePlatform.Android)
        {
            try {
                AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                jo = unity.GetStatic<AndroidJavaObject>("currentActivity");
                this.Main = new AndroidJavaClass("com.cylemex.sculptplusnative.Main");
            }
            catch (System.Exception e) {
                // Shows the stack trace in a Message box if the Java classes cannot be loaded.
                new Message("error",e.StackTrace,Message.type.ok,"yes","no");
            }
        }
        // Screen size divided by the canvas reference resolution: a 1920x1080 screen with a
        // 1280x720 reference gives (1.5, 1.5).
        var w = Screen.width/MyPrefabs.dis.CanvasScaler.referenceResolution.x;
        var h = Screen.height / MyPrefabs.dis.CanvasScaler.referenceResolution.y;
        canvasScale = new Vector2(w,h);
    }

    public void SelectFile(string fileExtension="*")
    {
        // Off Android, Main is null, so the call throws and the exception is swallowed, which
        // leaves nothing shown.
        try
        {
            
            this.Main.SetStatic<string>("flieext", fileExtension);
            this.Main.SetStatic<string>("fileChooserMessage", "Select a file");
            this.Main.CallStatic("initialize", jo, 1);
        }
        catch (System.Exception)
        {

        }
    }

    public void SelectedFile(string path)
    {
        if (path != "null")
        {
            new Message("File selected","Path: "+path,Message.type.ok,"Ok","no");
        }
        else
        {
            new Message("File selected", "Wrong file format", Message.type.ok, "Ok", "no");
        }

    }

    public delegate void imagePath(string path);
    private static imagePath currentImagePath;

    public void SelectImage(imagePath ip) {
        try {
            // Stored statically so that SelectedImage can call it when the path arrives.
            currentImagePath = ip;
            this.Main.CallStatic("initialize", jo, 2);
        }
        catch (System.Exception) {

        }
    }
    public void SelectedImage(string path) {

        if (path != "null") {
            new Message("Image selected", "Path: " + path, Message.type.ok, "Ok", "no");
            // The callback runs only for a real path.
            currentImagePath(path);
        }
    }

    public void SelectFolder()
    {
        try
        {
            this.Main.CallStatic("initialize", jo, 3);
        }
        catch (System.Exception)
        {

        }
    }

    public void SelectedFolder(string path)
    {
        if (path != "null")
        {
            new Message("folder selected","Path: "+path,Message.type.ok,"Ok","no");
        }
    }

    public void shareApp() {
        // Unlike the selectors, shareApp and shareFile have no try block, so exceptions reach the
        // caller.
        this.Main.CallStatic("initialize", jo, 4);
    }

    public void shareFile(string filePath, string title, string description) {
        this.Main.SetStatic<string>("filePath", filePath);
        this.Main.SetStatic<string>("title", title);
        this.Main.SetStatic<string>("description", description);
        this.Main.CallStatic("initialize", jo, 0);
    }

    public void sendRenderToDev() {
        StartCoroutine(sendRenderToDevNow());
    }

    System.Collections.IEnumerator sendRenderToDevNow() {
        Cam.dis.deleteTempRend();
        // Waits until the render is saved before reading its path.
        yield return StartCoroutine(Cam.dis.saveRender(true,true));
        string path = Cam.currentTempRenderPath;
        // Sends only a file that exists and ends in .jpg.
        if (System.IO.File.Exists(path) &&  path.EndsWith(".jpg")) {
            this.Main.CallStatic("sendRenderToDev", jo, path);
        }
    }
}
