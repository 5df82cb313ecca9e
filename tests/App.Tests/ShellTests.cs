/*
 * Tests of the app shell: boot order, first-launch tracking, project title, menus, message boxes,
 * notices, native callbacks and window settings. The tests reach the app through Play scripts
 * ("call", "click", "send", "frames") and read values back with Play.Print as strings. Statics
 * such as Application.version, Application.isQuitting and Save_Load.saved are shared across tests,
 * so a test that changes one sets it back.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ShellTests
{
    [Fact]
    public void BootWaitsForStorageThenLoadsMainWithOneSphere()
    {
        Play play = new Play(false);
        Directory.CreateDirectory(Path.Combine(play.data, "Sculpt+", "Matcaps"));
        File.WriteAllBytes(Path.Combine(play.data, "Sculpt+", "Matcaps", "red.png"), new Texture2D(4, 4).EncodeToPNG());
        // Without a storage answer the app stays in the Loader scene, even after 200 frames.
        play.Run("frames 200");
        Assert.Equal("Loader", SceneManager.GetActiveScene().name);
        play.Run("send Main requestComplete 1", "frames 120");
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        // The single PNG placed in the Matcaps folder is the one matcap loaded.
        Assert.Equal("1", play.Print("AssetsLoader AssetsLoader.matcapsLoaded.Count"));
        Assert.Equal("100", play.Print("brushSelection brushSelection.loadingState"));
        Assert.Equal("True", play.Print("Save_Load Save_Load.welcome.activeSelf"));
        Assert.Equal("1", play.Print("ObjectsManager ObjectsManager.objects.Count"));
        Assert.Equal("642", play.Print("Manager Manager.vertsCountText.text"));
    }

    [Fact]
    public void FirstLaunchIsTiedToTheVersion()
    {
        Play play = new Play();
        // The first Play on a new data folder is a first launch. A restart at the same version is
        // not, but a changed version counts as first again.
        Assert.True(Manager.firstTime);
        new Play(true, play.data);
        Assert.False(Manager.firstTime);
        Application.version = "2.0";
        new Play(true, play.data);
        // The version is put back before asserting, so a failing assert cannot leave "2.0" for
        // other tests.
        Application.version = "1.0";
        Assert.True(Manager.firstTime);
    }

    [Fact]
    public void NewProjectAsksFirstWhenUnsaved()
    {
        Play play = new Play();
        play.Run("call ObjectsManager ObjectsManager.CreateNewObject 2");
        Assert.Equal("2", play.Print("ObjectsManager ObjectsManager.objects.Count"));
        // Marking the project unsaved makes a new session ask before discarding it.
        Save_Load.saved = false;
        play.Run("call Manager Manager.newSession");
        Assert.Equal("Unsaved changes", play.Print("Message(Clone)/Bg/Title Text.text"));
        // This answer keeps the project: both objects remain. The other answer below starts over
        // with one object and the title Untitled.
        play.Run("click Message(Clone)/Buttons/No", "frames 1");
        Assert.Equal("2", play.Print("ObjectsManager ObjectsManager.objects.Count"));
        play.Run("call Manager Manager.newSession", "click Message(Clone)/Buttons/Yes", "frames 1");
        Assert.Equal("1", play.Print("ObjectsManager ObjectsManager.objects.Count"));
        Assert.Equal("1", play.Print("ObjectsManager ObjectsManager.globalMeshData.Count"));
        Assert.Equal("Untitled", play.Print("Manager Manager.projectName.text"));
    }

    [Fact]
    public void MenusSwitchAndCloseAgain()
    {
        Play play = new Play();
        play.Run("call Manager Manager.showMenu 1");
        Assert.Equal("<b>Mesh</b>", play.Print("Manager Manager.currentMenuTitle.text"));
        // Opening another menu hides the current one; opening the same menu again closes the
        // holder.
        play.Run("call Manager Manager.showMenu 2");
        Assert.Equal("False", play.Print("MenusViewport/Mesh GameObject.activeSelf"));
        Assert.Equal("True", play.Print("MenusViewport/Materials GameObject.activeSelf"));
        play.Run("call Manager Manager.showMenu 2");
        Assert.Equal("False", play.Print("Manager Manager.menusHolder.activeSelf"));
        play.Run("call Manager Manager.ShowMenu false");
        Assert.Equal("True", play.Print("Manager Manager.menu.activeSelf"));
        // Choosing an entry in the menu row also closes the menu.
        play.Run("click Menu/Row/Save");
        Assert.Equal("False", play.Print("Manager Manager.menu.activeSelf"));
    }

    [Fact]
    public void TitleIsCutAfter15AndMarkedWhenUnsaved()
    {
        Play play = new Play();
        Save_Load.dis.currentProject = Path.Combine(play.data, "MyVeryLongProjectName.sculpt");
        Save_Load.saved = false;
        play.Run("call Manager Manager.updateProjectTitle");
        // The name is cut to its first 15 characters: "MyVeryLongProje" plus "...", and "*" marks
        // unsaved changes.
        Assert.Equal("MyVeryLongProje...*", play.Print("Manager Manager.projectName.text"));
    }

    [Fact]
    public void ExitAndRestartAskFirst()
    {
        Play play = new Play();
        play.Run("call Manager Manager.restartApp");
        Assert.Equal("Restart", play.Print("Message(Clone)/Bg/Title Text.text"));
        // The rename shows whether the scene was reloaded: after the answer a newly made manager
        // carries the default name again.
        Object.FindObjectOfType<ObjectsManager>().name = "old";
        play.Run("click Message(Clone)/Buttons/No");
        Assert.False(Application.isQuitting);
        Assert.Equal("ObjectsManager", Object.FindObjectOfType<ObjectsManager>().name);
        // Exit logs "Quit". isQuitting is reset afterwards because it is shared by later tests.
        Assert.Contains("Quit", play.Run("call Manager Manager.exit", "click Message(Clone)/Buttons/No"));
        Application.isQuitting = false;
    }

    [Fact]
    public void LinksOpenTheirUrls()
    {
        Play play = new Play();
        // Each link action writes "OpenURL" and its address to the Play log, which the asserts
        // search.
        string opened = play.Run("call Manager Manager.sendFeedback 0", "call Manager Manager.privacypolicy", "call Manager Manager.Reddit", "call LoadWork LoadWork.site");
        Assert.Contains("OpenURL mailto:contact@vendor.example?subject=[sculpt+][bug]", opened);
        Assert.Contains("OpenURL https://vendor.example/privacy-policy.html", opened);
        Assert.Contains("OpenURL https://www.reddit.com/r/", opened);
    }

    [Fact]
    public void MessageButtonsRunTheirCallbacksAndClose()
    {
        Play play = new Play();
        int yes = 0, cancel = 0;
        // A message with three buttons: only the cancel callback must run, once, and the message
        // must be destroyed.
        new Message("Q", "?", Message.type.yes_no_cancel, "Y", "N", Message.icon.warning, () => yes++, null, "C", () => cancel++);
        play.Run("frames 20");
        // After 20 frames the message has fully faded in.
        Assert.Equal("1", play.Print("Message(Clone) CanvasGroup.alpha"));
        Assert.Equal("C", play.Print("Message(Clone)/Buttons/Cancel/Text Text.text"));
        play.Run("click Message(Clone)/Buttons/Cancel", "frames 1");
        Assert.Equal(0, yes);
        Assert.Equal(1, cancel);
        Assert.Null(GameObject.Find("Message(Clone)"));
        // An OK-only message hides its No button.
        new Message("Done", "!", Message.type.ok);
        Assert.Equal("False", play.Print("Message(Clone)/Buttons/No GameObject.activeSelf"));
    }

    [Fact]
    public void NoticesStackReplaceAndTakeTheirTypesColour()
    {
        Play play = new Play();
        popMessage.pms.Clear();
        popMessage.show("one", popMessage.type.error);
        popMessage.show("two", popMessage.type.normal);
        // A repeated text replaces its earlier notice, so three shows leave two notices, with
        // "two" first at y -215.
        popMessage.show("one", popMessage.type.alert);
        Assert.Equal(2, popMessage.pms.Count);
        Assert.Equal("two", popMessage.pms[0].GetComponent<popMessageInstance>().message);
        Assert.Equal(new Vector2(0, -215), popMessage.pms[0].GetComponent<RectTransform>().anchoredPosition);
        // The alert type tints the notice's second child image with this colour.
        Assert.Equal("RGBA(130, 130, 24, 255)", ((Color32)popMessage.pms[1].transform.GetChild(1).GetComponent<UnityEngine.UI.Image>().color).ToString());
        // A logged error adds a general error notice of its own.
        Debug.LogError("broken");
        Assert.Equal("Error, something went wrong.", popMessage.pms[2].GetComponent<popMessageInstance>().message);
        play.Run("frames 400");
        // After 400 frames the oldest notice is destroyed, and its list entry compares equal to
        // null.
        Assert.True(popMessage.pms[0] == null);
    }

    [Fact]
    public void StorageAccessFollowsTheNativeAnswer()
    {
        Play play = new Play(false);
        Main.hasStorageAcess = false;
        // A native answer of 0 shows the access panel; a later answer of 1 hides it and records
        // that access was granted.
        play.Run("frames 2", "send Main requestComplete 0");
        Assert.True(GameObject.Find("Main").GetComponent<Main>().needAccessPanel.activeSelf);
        play.Run("send Main requestComplete 1");
        Assert.False(GameObject.Find("Main").GetComponent<Main>().needAccessPanel.activeSelf);
        Assert.True(Main.hasStorageAcess);
    }

    [Fact]
    public void NativePickersShowWhatWasPicked()
    {
        Play play = new Play();
        string picked = null;
        play.Run("call Native Native.SelectFile obj");
        Native.dis.SelectImage(p => picked = p);
        // The native callback passes the picked path unchanged to the waiting delegate.
        play.Run("send Native SelectedImage /sdcard/a.png");
        Assert.Equal("/sdcard/a.png", picked);
        play.Run("click Message(Clone)/Buttons/Yes", "frames 1");
        // A file answer of "null" produces the wrong-format message.
        play.Run("send Native SelectedFile null");
        Assert.Equal("Wrong file format", play.Print("Message(Clone)/Bg/Body Text.text"));
    }

    [Fact]
    public void WindowedPreferenceTurnsFullscreenOff()
    {
        Play play = new Play(false);
        // The preference file is written before the next Play starts, because it is read when the
        // app starts up.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "prefs.txt"), "fullscreen 0\n");
        Screen.fullScreen = true;
        new Play(false, play.data);
        Assert.False(Screen.fullScreen);
    }
}
