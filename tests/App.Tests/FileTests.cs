/*
 * Drives the app end to end through Play scripts to check project files, the recent list, imports,
 * exports, the file view and reference images. Each test starts a session and feeds commands
 * through Play.Run in order: calls, clicks, typed text and waits of a set number of frames. It
 * then reads the live objects, PlayerPrefs or the files under play.data to check the result. The
 * tests share static state such as Play.Objects, Save_Load.dis and popMessage.pms. Each command
 * sequence must therefore reach the screen that holds a control before a later click names that
 * control.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class FileTests
{


    /// <summary>
    /// Project files live in play.data/Sculpt+/Projects; the broken-file test creates this folder
    /// itself before writing into it.
    /// </summary>
    static string Projects(Play play) => Path.Combine(play.data, "Sculpt+", "Projects");

    /// <summary>
    /// Saves the scene under a new name the way a user would: open the save menu, type into its
    /// input field, ask for a new project, then let 10 frames pass before the caller checks
    /// anything.
    /// </summary>
    static void SaveAs(Play play, string name)
    {
        play.Run("call Save_Load Save_Load.showSaveProjectMenu true", "type SaveProjectMenu/Menu/InputField " + name, "call Save_Load Save_Load.saveNewProject", "frames 10");
    }

    /// <summary>
    /// Reads the text of the newest pop-up message. The null filter skips entries whose objects are
    /// gone, through Unity's overloaded null check for destroyed objects.
    /// </summary>
    static string LastNotice => popMessage.pms.Last(p => p != null).GetComponent<popMessageInstance>().message;

    [Fact]
    public void ASavedProjectOpensAsItWas()
    {
        Play play = Play.Working();
        // On a device whose locale writes decimals with a comma (the next start sets it back).
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        // CreateNewObject 2 adds a Cube after the Sphere that is already in the scene, as
        // objects[1] below shows.
        play.Run("call ObjectsManager ObjectsManager.CreateNewObject 2");
        GameObject cube = Play.Objects.currentSculpter;
        // A fractional coordinate, 1.5, is what shows whether numbers survive the comma-decimal
        // culture set above.
        cube.transform.position = new Vector3(1.5f, 2, 3);
        cube.transform.localScale = new Vector3(2, 2, 2);
        Mesh mesh = cube.GetComponent<MeshFilter>().mesh;
        // Every vertex gets r 0.5, g 0.25, b 0 and an alpha that alternates 0, 1, 0, 1 by index,
        // so the round trip shows which channels are kept.
        mesh.colors = mesh.colors.Select((c, i) => new Color(0.5f, 0.25f, 0, i % 2)).ToArray();
        // The mirror argument 2 is read back below as mirrorAxes 1, material 2 is selected, and
        // object 0, the Sphere, is hidden.
        play.Run("call Mirror Mirror.mirrorObject 2", "call MatSelection MatSelection.selectMat 2", "call ObjectsManager ObjectsManager.showHide 0");
        Play.Objects.objects[1].color = new Color(1, 0, 0, 1);
        // The vertices and colours are copied out only after every change, so they are what the
        // reloaded mesh must match.
        Vector3[] vertices = mesh.vertices;
        Color[] colors = mesh.colors;
        // A blank 4x4 PNG is enough for a reference image; only its stored path is checked after
        // the reload.
        File.WriteAllBytes(Path.Combine(play.data, "Sculpt+", "ref.png"), new Texture2D(4, 4).EncodeToPNG());
        play.Run("call References References.LoadRef 0", "click ref.png", "click SelectButton");
        SaveAs(play, "first");
        Assert.True(File.Exists(Path.Combine(Projects(play), "first.sculpt+")));
        Assert.Equal("first", play.Print("Manager Manager.projectName.text"));

        // A new session clears the scene. The project is then reopened from the first row of the
        // welcome screen's recent list, with 30 frames allowed for loading.
        play.Run("call Manager Manager.newSession", "call Save_Load Save_Load.showWelcome true", "click RecentProjects/ProjectTemplate(Clone)", "frames 30");
        ObjectsManager.Objects loaded = Play.Objects.objects[1];
        Assert.Equal("Cube", loaded.go.name);
        Assert.Equal(vertices, loaded.mesh.vertices);
        // 36 indices are the cube's 12 triangles.
        Assert.Equal(36, loaded.mesh.triangles.Length);
        // Alpha is not kept: a vertex saved as (0.5, 0.25, 0, 0) comes back as (0.5, 0.25, 0, 1).
        Assert.Equal(colors.Select(c => new Color(c.r, c.g, c.b, 1)), loaded.mesh.colors);
        // Position and scale go through Play.Near, so they are compared within a tolerance rather
        // than exactly.
        Play.Near(new Vector3(1.5f, 2, 3), loaded.go.transform.position);
        Play.Near(new Vector3(2, 2, 2), loaded.go.transform.localScale);
        Assert.Equal(1, loaded.mirrorAxes);
        Assert.Equal(2, loaded.matIndex);
        Assert.Equal(new Color(1, 0, 0, 1), loaded.color);
        // The Sphere hidden before saving must still be hidden after loading.
        Assert.False(Play.Objects.objects[0].go.activeSelf);
        Assert.Equal(Path.Combine(play.data, "Sculpt+", "ref.png"), Object.FindObjectOfType<References>().refs[0].path);
    }

    [Fact]
    public void BadEmptyAndTakenNamesAreRefused()
    {
        Play play = Play.Working();
        // Each refused save leaves a new pop-up, and LastNotice reads the newest one.
        SaveAs(play, "");
        Assert.Equal("Enter a name for this project.", LastNotice);
        SaveAs(play, "a/b");
        Assert.Equal("Enter a valid name. \"/\" is an invalid character.", LastNotice);
        // The first "taken" save succeeds and becomes the open project. Clearing currentProject
        // makes the second attempt a new save whose name collides with the file now on disk.
        SaveAs(play, "taken");
        Save_Load.dis.currentProject = "";
        SaveAs(play, "taken");
        Assert.Equal("a project with this name already exist!", LastNotice);

        // An empty scene saves nothing and leaves no progress panel up.
        play.Run("call ObjectsManager ObjectsManager.clearALl false");
        SaveAs(play, "empty");
        Assert.False(Save_Load.dis.slp_panel.activeSelf);
    }

    [Fact]
    public void RecentProjectsKeepTheNewestFirstAndAtMostEight()
    {
        Play play = Play.Working();
        // p0 to p9 are added in turn, each going to the front, and then p3 is added again.
        for (int i = 0; i < 10; i++)
            Save_Load.dis.updateRecentProjects("p" + i);
        Save_Load.dis.updateRecentProjects("p3");
        // The list is one PlayerPrefs string split on '|', with empty pieces dropped.
        string[] recent = PlayerPrefs.GetString("recentProjects").Split('|').Where(p => p != "").ToArray();
        // p3 moves to the front without a second copy, the rest keep newest-first order, and the
        // list is cut to eight, so p1 and p0 fall off.
        Assert.Equal(new[] { "p3", "p9", "p8", "p7", "p6", "p5", "p4", "p2" }, recent);
    }

    [Fact]
    public void ABrokenFileGivesADialogAndLoadsNothing()
    {
        Play play = Play.Working();
        Directory.CreateDirectory(Projects(play));
        // The text is malformed for the project reader, and the test expects the load to fail.
        File.WriteAllText(Path.Combine(Projects(play), "broken.sculpt+"), "2 0\nSphere 3 x\n");
        play.Run("call Save_Load Save_Load.openFile", "click broken.sculpt+", "click SelectButton", "frames 10");
        // The failure shows a message whose title is read from the Message(Clone) object.
        Assert.Equal("failed to load project", play.Print("Message(Clone)/Bg/Title Text.text"));
        // No live object other than the Sphere may remain, so nothing half-read from the file is
        // left in the scene.
        Assert.DoesNotContain(Play.Objects.objects, o => !o.deleted && o.go.name != "Sphere");
    }

    [Fact]
    public void ProjectsAreImportedIntoTheSceneAndDeletedButNotWhenOpen()
    {
        Play play = Play.Working();
        SaveAs(play, "one");
        play.Run("call ObjectsManager ObjectsManager.CreateNewObject 2");
        play.Run("call Save_Load Save_Load.importMesh 0", "click Projects", "click one.sculpt+", "click SelectButton", "frames 10");
        // Three live objects: the Sphere and Cube already there, plus what one.sculpt+ brought in.
        Assert.Equal(3, Play.Objects.objects.Count(o => !o.deleted));

        // projectPopUp 0 acts on the first listed project, and the message's No button carries out
        // the delete. While "one" is still open, the delete is refused with the notice below.
        play.Run("call Save_Load Save_Load.showLoadProjectMenu true", "call Save_Load Save_Load.projectPopUp 0", "click Message(Clone)/Buttons/No");
        Assert.Equal("Close \"" + Save_Load.dis.projects[0] + "\" before deleting it.", LastNotice);
        // Clearing currentProject means no project is open, so the same steps now remove the file.
        Save_Load.dis.currentProject = "";
        play.Run("call Save_Load Save_Load.projectPopUp 0", "click Message(Clone)/Buttons/No");
        Assert.False(File.Exists(Path.Combine(Projects(play), "one.sculpt+")));

        // After a delete each row still deletes its own project, and a row selected before it is let go.
        foreach (string n in new[] { "a", "b", "c" })
            File.WriteAllText(Path.Combine(Projects(play), n + ".sculpt+"), "");
        // With sort order 1, row 0, and then row 1 of the two rows left, are the two end rows of
        // a, b and c in either order, which leaves b.
        Save_Load.dis.orderDrop.value = 1;
        // Row 2 is selected first; deleting row 0 must drop that selection, so the open button
        // hides.
        play.Run("call Save_Load Save_Load.showLoadProjectMenu true", "click ProjectTemplate(Clone)#2", "click ProjectTemplate(Clone)#0/More", "click Message(Clone)/Buttons/No");
        Assert.False(Save_Load.dis.openProjectBtn.activeSelf);
        play.Run("click ProjectTemplate(Clone)#1/More", "click Message(Clone)/Buttons/No");
        Assert.Equal(new[] { "b.sculpt+" }, Directory.GetFiles(Projects(play)).Select(Path.GetFileName));

        // A broken file imports nothing and leaves the scene as it was.
        File.WriteAllText(Path.Combine(Projects(play), "broken.sculpt+"), "x\n");
        // The file view opens in the folder it was last in.
        play.Run("call Save_Load Save_Load.importMesh 0", "click broken.sculpt+", "click SelectButton", "frames 10");
        // The failed import leaves the live count at the 3 from before.
        Assert.Equal(3, Play.Objects.objects.Count(o => !o.deleted));
    }

    [Fact]
    public void ObjFilesComeInOneObjectAGroupAndGoOutWithStl()
    {
        Play play = Play.Working();
        string obj = Path.Combine(play.data, "Sculpt+", "two.obj");
        // Group "first" is a quad with v//vn faces. Group "second" is a triangle given with
        // negative, relative indices: -3 -2 -1 are the last three vertices read.
        File.WriteAllText(obj, "g first\nv 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nvn 0 0 1\nf 1//1 2//1 3//1 4//1\ng second\nv 0 0 1\nv 1 0 1\nv 0 1 1\nf -3 -2 -1\n");
        play.Run("call Save_Load Save_Load.importMesh 1", "click two.obj", "click SelectButton", "frames 10");
        // Each g line becomes its own object, named after the group and listed after the Sphere.
        Assert.Equal(new[] { "Sphere", "first", "second" }, Play.Objects.objects.Select(o => o.go.name));
        // The quad face is split into 2 triangles, which is 6 indices.
        Assert.Equal(6, Play.Objects.objects[1].mesh.triangles.Length);
        Assert.Equal(3, Play.Objects.objects[2].mesh.vertexCount);

        play.Run("call Save_Load Save_Load.showExportMenu 0", "type savingFileInput all", "click SelectButton", "frames 5");
        string exported = Path.Combine(play.data, "Sculpt+", "all.obj");
        // Reading the OBJ export back gives 642 vertices from the Sphere, 4 from the quad and 3
        // from the triangle: 649 in all.
        Assert.Equal(642 + 4 + 3, MeshMethodes.objImport.FileToMesh(exported, 1, Vector3.zero).Sum(o => o.mesh.vertexCount));
        play.Run("call Save_Load Save_Load.showExportMenu 1", "type savingFileInput all", "click SelectButton", "frames 5");
        byte[] stl = File.ReadAllBytes(Path.Combine(play.data, "Sculpt+", "all.stl"));
        // Binary STL keeps the triangle count as a 32-bit integer at byte 80, just after the
        // 80-byte header: 1280 from the Sphere, 2 from the quad and 1 from the triangle.
        Assert.Equal(1280 + 2 + 1, System.BitConverter.ToInt32(stl, 80));
        // The length is 84 bytes of header and count, plus 50 bytes per triangle: 84 + 50 × 1283 =
        // 64234.
        Assert.Equal(84 + 50 * 1283, stl.Length);

        // The export panel writes the typed name into the export folder.
        play.Run("set Save_Load Save_Load.exportNameText.text panel", "call Save_Load Save_Load.ExportMesh", "frames 5");
        // The panel path must write byte-for-byte the same STL as the menu export above.
        Assert.Equal(stl, File.ReadAllBytes(Path.Combine(play.data, "Sculpt+", "Exports", "panel.stl")));
    }
}

/// <summary>
/// Works on a new Play directly, closing the welcome screen where needed, rather than starting from
/// Play.Working.
/// </summary>
public class FileManagerTests
{
    [Fact]
    public void TheFileViewBrowsesFiltersKeepsFavouritesAndChecksNames()
    {
        Play play = new Play();
        string root = Path.Combine(play.data, "Sculpt+") + "/";
        Directory.CreateDirectory(Path.Combine(root, "Models"));
        File.WriteAllText(Path.Combine(root, "Models", "a.obj"), "v 0 0 0\n");
        File.WriteAllText(Path.Combine(root, "Models", "b.txt"), "");
        File.WriteAllBytes(Path.Combine(root, "Models", "pic.png"), new Texture2D(8, 4).EncodeToPNG());
        string picked = null;
        // Opens the picker at root with ".obj,.png" as a comma-separated filter; the callback
        // stores the chosen path in picked.
        FileManager.instance.getPath("Pick", p => picked = p, root, false, ".obj,.png");
        play.Run("frames 1", "click Models");
        // currentPath keeps a trailing slash, so the expected paths below are built by plain
        // concatenation.
        Assert.Equal(root + "Models/", play.Print("FileManager FileManager.currentPath"));
        // Only a.obj and pic.png get rows, because b.txt is filtered out. The names are sorted
        // because the on-screen order is not checked.
        Assert.Equal(new[] { "a.obj", "pic.png" }, Object.FindObjectsOfType<UnityEngine.UI.Button>()
            .Where(b => b.name == "FileTemplate(Clone)").Select(b => b.GetComponentInChildren<UnityEngine.UI.Text>().text).OrderBy(n => n));
        play.Run("click pic.png");
        // Picking a PNG opens the preview, which shows the file's 8-pixel width.
        Assert.True(FileManager.instance.imageDisplay.activeSelf);
        Assert.Equal(8, FileManager.instance.imageDisplay.GetComponentInChildren<UnityEngine.UI.RawImage>().texture.width);
        // Picked again, the earlier preview is released.
        Texture first = FileManager.instance.imageDisplay.GetComponentInChildren<UnityEngine.UI.RawImage>().texture;
        play.Run("click pic.png", "frames 1");
        // Unity's overloaded == reports the destroyed texture as null.
        Assert.True(first == null);
        // The favourite saved is the Models folder; Back then goes up to root.
        play.Run("call FileManager FileManager.addToFavs", "call FileManager FileManager.Back");
        Assert.Equal(root, play.Print("FileManager FileManager.currentPath"));
        play.Run("call FileManager FileManager.showFavsMenu", "click FavTemplate(Clone)");
        Assert.Equal(root + "Models/", play.Print("FileManager FileManager.currentPath"));
        play.Run("click a.obj", "click SelectButton");
        Assert.Equal(root + "Models/a.obj", picked);
        // Selecting a file hands its full path to the callback and closes the view.
        Assert.False(FileManager.isON);

        // With the two extra arguments, the view takes a typed name in savingFileInput, and only
        // ".obj" applies.
        FileManager.instance.getPath("Save", p => picked = p, root + "Models/", false, ".obj", false, true);
        play.Run("type savingFileInput a");
        // "a" would collide with the existing a.obj, so select is disabled and the warning text is
        // shown.
        Assert.False(FileManager.instance.selectBtn.GetComponent<UnityEngine.UI.Button>().interactable);
        Assert.Equal("File with the same name exist.", FileManager.instance.warningText.GetComponentInChildren<UnityEngine.UI.Text>().text);
        // A slash in the name also keeps select disabled.
        play.Run("type savingFileInput a/b");
        Assert.False(FileManager.instance.selectBtn.GetComponent<UnityEngine.UI.Button>().interactable);
        play.Run("type savingFileInput c", "click SelectButton");
        // The ".obj" extension is added to the typed name c.
        Assert.Equal(root + "Models/c.obj", picked);
    }

    [Fact]
    public void ReferenceImagesSitOnTheirPlanesAndAreClearedByANewProject()
    {
        Play play = new Play();
        play.Run("call Save_Load Save_Load.showWelcome false");
        References references = Object.FindObjectOfType<References>();
        // A 6-pixel-wide image lets the width checks below tell this texture apart.
        File.WriteAllBytes(Path.Combine(play.data, "Sculpt+", "front.png"), new Texture2D(6, 3).EncodeToPNG());
        play.Run("call References References.showRefsMenu", "call References References.LoadRef 0", "click front.png", "click SelectButton");
        Assert.Equal(6, references.refs[0].mat.mainTexture.width);
        Assert.Equal(6, references.refDisplay.GetComponent<UnityEngine.UI.RawImage>().texture.width);
        Vector3 place = references.referencePlanes[0].transform.position;
        // Width 2 and height 3 set the plane's localScale to (-2, 1, -3): x and z take the negated
        // sizes and y stays 1. The offsets (1, 0.5) shift the plane from where it was.
        play.Run("type widthField 2", "type heightField 3", "type offsetXField 1", "type offsetYField 0.5");
        Assert.Equal(new Vector3(-2, 1, -3), references.referencePlanes[0].transform.localScale);
        Play.Near(place + new Vector3(1, 0.5f, 0), references.referencePlanes[0].transform.position);
        // Turning the toggle off hides the plane. Opacity 0.5 goes to the _opacityValue shader
        // property, checked here on refs[2].
        play.Run("call References References.enableRefTog false", "call References References.chnageOpacity 0.5");
        Assert.False(references.referencePlanes[0].activeSelf);
        Assert.Equal(0.5f, references.refs[2].mat2.GetFloat("_opacityValue"));
        play.Run("call References References.setRefOn true");
        Assert.True(references.ReferencesHolder.activeSelf);
        // remove 0 empties slot 0's path.
        play.Run("call References References.remove 0");
        Assert.Equal("", references.refs[0].path);
        // newSession must clear path2 at once. The texture and the _hasRef flag on mat2 are
        // checked only after one more frame.
        play.Run("call References References.LoadRef 1", "click front.png", "click SelectButton", "call Manager Manager.newSession");
        Assert.Equal("", references.refs[0].path2);
        play.Run("frames 1");
        Assert.True(references.refs[0].mat2.mainTexture == null);
        Assert.Equal(0, references.refs[0].mat2.GetFloat("_hasRef"));
        // The empty slots' shared placeholder stays.
        Assert.True(references.noRef != null);
        // Assert.Same checks that the empty slot holds the very noRef object, not a copy of it.
        Assert.Same(references.noRef, references.refs[1].image);
    }
}
