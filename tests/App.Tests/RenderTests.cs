/*
 * Tests of what the camera and materials produce: matcap and shading choice, colour, numbered and
 * watermarked render files, GIF frame count, preferences that persist across a restart, and the
 * viewer's pan and zoom. Screen.width and Screen.height are static test settings, so any test that
 * changes them restores them in a finally block; other tests depend on the 720-wide default.
 * Renders go to the "Sculpt+/Renders" folder under the Play data folder, which is what the name
 * numbering counts in.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class RenderTests
{
    static Cam Cam => Object.FindObjectOfType<Cam>();


    /// <summary>
    /// One matcap is added to the folder before loading, and a later step selects entry 4 and uses
    /// its 5-pixel width to tell it apart.
    /// </summary>
    [Fact]
    public void MatcapsShadingAndTheColourPickerDressTheObject()
    {
        Play play = new Play(false);
        Directory.CreateDirectory(Path.Combine(play.data, "Sculpt+", "Matcaps"));
        File.WriteAllBytes(Path.Combine(play.data, "Sculpt+", "Matcaps", "mine.png"), new Texture2D(5, 5).EncodeToPNG());
        // Play(false) skips the normal start, so the test must grant storage, wait for loading and
        // close the welcome screen itself.
        play.Run("frames 1", "send Main requestComplete 1", "frames 120", "call Save_Load Save_Load.showWelcome false");
        MatSelection mats = Object.FindObjectOfType<MatSelection>();
        // Five matcaps are listed, one of them the 5x5 image added above.
        Assert.Equal(5, mats.mats.Length);
        play.Run("click MatTemplate(Clone)#4/Button");
        Assert.Equal(5, Play.Objects.objects[0].mat.GetTexture("_MatCap").width);
        Assert.Equal(4, Play.Objects.objects[0].matIndex);

        play.Run("call ObjectsManager ObjectsManager.changeShading 1");
        Assert.Equal(Play.Objects.flatShader, Play.Objects.objects[0].mat.shader);

        // Only the green slider moves, to 0.5, so a white-based colour becomes (1, 0.5, 1, 1) on
        // both the object and its material.
        play.Run("click ObjectColor", "set ColorPicker(Clone)/G Slider.value 0.5", "click ColorPicker(Clone)/Done");
        Assert.Equal(new Color(1, 0.5f, 1, 1), Play.Objects.objects[0].color);
        Assert.Equal(new Color(1, 0.5f, 1, 1), Play.Objects.objects[0].mat.GetColor("_Color"));

        play.Run("call MainCamera Cam.colorsInSculptMode true");
        Assert.Equal(1, Play.Objects.objects[0].mat.GetFloat("_vertColors"));

        // Wireframe set before an object is created must also apply to the new object, so every
        // object is checked.
        play.Run("set wireframToggle Toggle.isOn true", "call ObjectsManager ObjectsManager.CreateNewObject 2");
        Assert.All(Play.Objects.objects, o => Assert.True(o.go.GetComponent<wireframe>().enabled));
    }

    /// <summary>
    /// The render file name counts past files already there, uses PNG when transparent, and follows
    /// the current screen width.
    /// </summary>
    [Fact]
    public void RendersAreNumberedWatermarkedAndPngWhenTransparent()
    {
        Play play = Play.Working();
        string renders = Path.Combine(play.data, "Sculpt+", "Renders");
        Directory.CreateDirectory(renders);
        // With 00001 already taken, the next render must be named 00002.
        File.WriteAllText(Path.Combine(renders, "untitled_Render_00001.jpg"), "taken");
        play.Run("call MainCamera Cam.render");
        // Cam.render switches the render look on in the material; the last call in this test
        // switches it off again.
        Assert.Equal(1, Play.Objects.objects[0].mat.GetFloat("_render"));
        play.Run("call MainCamera Cam.saveRenderNow", "frames 30");
        string second = Path.Combine(renders, "untitled_Render_00002.jpg");
        Assert.True(File.Exists(second));
        Texture2D image = new Texture2D(2, 2);
        image.LoadImage(File.ReadAllBytes(second));
        Assert.Equal(Screen.width, image.width);
        // GetPixel rows start at the bottom, so "corner" lies near the bottom-right and "top" near
        // the top-right; the watermark makes the corner redder.
        Color corner = image.GetPixel(image.width - 40, 10), top = image.GetPixel(image.width - 40, image.height - 10);
        Assert.True(corner.r > top.r + 0.1f);

        // The first click turns transparency on, so the render is saved as PNG with the next
        // number, 00003.
        play.Run("click transparentTog", "call MainCamera Cam.saveRenderNow", "frames 30");
        Assert.True(File.Exists(Path.Combine(renders, "untitled_Render_00003.png")));

        play.Run("click transparentTog", "frames 10");
        // The temporary render is written inside the app's own folder.
        Assert.Contains("Android sendRenderToDev " + Application.persistentDataPath + "/untitled_temp_Render_.jpg", play.Run("call Native Native.sendRenderToDev", "frames 30"));

        // A window that grows in one direction only renders at its new size.
        Screen.width = 800;
        try
        {
            // The first render call leaves render mode and the second enters it again at the new
            // width, which the saved file must then have.
            play.Run("call MainCamera Cam.render", "call MainCamera Cam.render", "call MainCamera Cam.saveRenderNow", "frames 30");
        }
        finally
        {
            // Restores the 720 default so later tests are not affected.
            Screen.width = 720;
        }
        image.LoadImage(File.ReadAllBytes(Path.Combine(renders, "untitled_Render_00004.jpg")));
        Assert.Equal(800, image.width);
        play.Run("call MainCamera Cam.render");
        Assert.Equal(0, Play.Objects.objects[0].mat.GetFloat("_render"));
    }

    [Fact]
    public void ATurntableGifHas73Frames()
    {
        int width = Screen.width, height = Screen.height;
        // A small screen keeps the recording light. Both sizes are restored in finally.
        Screen.width = 72;
        Screen.height = 128;
        try
        {
            Play play = Play.Working();
            play.Run("call GifRecorder GifRecorder.startRecording", "type savingFileInput turn", "click SelectButton", "frames 300");
            string gif = Path.Combine(play.data, "Sculpt+", "turn.gif");
            using (SixLabors.ImageSharp.Image image = SixLabors.ImageSharp.Image.Load(gif))
                Assert.Equal(73, image.Frames.Count);
        }
        finally
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    [Fact]
    public void PreferencesApplyPersistAndRevert()
    {
        Play play = Play.Working();
        Preferences preferences = Object.FindObjectOfType<Preferences>();
        play.Run("call Preferences Preferences.showPrefs");
        // Changes made with set show on the form but take effect only after applyPrefs.
        preferences.RenderWatermarkTog.set(false, true);
        preferences.undoLimit_Listbox.set(0);
        // Moving a mesh after apply creates an undo step, so the stack length shows the new limit,
        // lengths[0].
        play.Run("call Preferences Preferences.applyPrefs", "call MeshManager MeshManager.updatePos 1 0 0");
        Assert.False(Preferences.renderWatermark);
        Assert.Equal(undoStack.instance.lengths[0], undoStack.instance.stackLength);

        play.Run("call Preferences Preferences.showPrefs");
        preferences.RenderWatermarkTog.set(true, true);
        // Escape leaves the preferences without applying, so the toggle goes back to its last
        // applied value, off.
        play.Run("key Escape");
        Assert.False(preferences.RenderWatermarkTog.isOn);

        // A restart on the same data folder must read back the applied values, not the cancelled
        // one.
        Play again = new Play(true, play.data);
        Assert.False(Preferences.renderWatermark);
        Assert.Equal(0, Preferences.undoLimit);
    }

    [Fact]
    public void LandscapeAsksFirstOnAPhoneSizedScreen()
    {
        Play play = Play.Working();
        // Choosing landscape asks for confirmation first, and answering No keeps orientation index
        // 0.
        play.Run("call Preferences Preferences.showPrefs", "click orientation1");
        Assert.Equal("Change orientation", play.Print("Message(Clone)/Bg/Title Text.text"));
        play.Run("click Message(Clone)/Buttons/No");
        Assert.Equal(0, Object.FindObjectOfType<Preferences>().orientation.selctedIndex);
    }
}

public class ImageViewerTests
{
    [Fact]
    public void TheViewerPansOnlyWhenZoomedAndZoomsBetweenOneAndTwo()
    {
        // Only the viewer's own behaviour is tested, so a bare RawImage with a 40x20 texture is
        // enough as the source.
        Play play = new Play();
        UnityEngine.UI.RawImage source = new GameObject("Shot", typeof(UnityEngine.UI.RawImage)).GetComponent<UnityEngine.UI.RawImage>();
        source.texture = new Texture2D(40, 20);
        ImageViewer.showImage(source);
        RectTransform image = ImageViewer.dis.imageDisplayRect;
        Assert.True(ImageViewer.dis.gameObject.activeSelf);
        play.Run("drag 300 600 400 700 4");
        // Unzoomed, a drag does not move the image.
        Assert.Equal(Vector2.zero, image.anchoredPosition);

        // The two fingers start 120 apart and spread 40 pixels each per step over 20 steps. That
        // is far more than double, so the zoom reaches its upper limit of 2.
        play.Run("touch 0 begin 300 640", "touch 1 begin 420 640");
        for (int i = 1; i <= 20; i++)
            play.Run("touch 0 move " + (300 - 40 * i) + " 640", "touch 1 move " + (420 + 40 * i) + " 640");
        play.Run("touch 0 end 0 640", "touch 1 end 720 640");
        Assert.Equal(new Vector2(1440, 2560), image.sizeDelta);
        image.anchoredPosition = Vector2.zero;
        play.Run("drag 300 600 400 700 4");
        // Once zoomed, the same drag of (+100, +100) moves the image by exactly that much.
        Assert.Equal(new Vector2(100, 100), image.anchoredPosition);

        play.Run("call ImageViewer ImageViewer.close");
        Assert.False(ImageViewer.dis.gameObject.activeSelf);
    }
}
