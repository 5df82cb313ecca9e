/*
 * Two xUnit tests drive the scene's UI through a Play helper that runs text commands (frames,
 * pointer, type, click, key, call, mouse) and reads state back with Of and Print. The first covers
 * toggle events and handle motion, slider clamping and text sync, panel dragging and reset, and a
 * submenu arrow flip. The second covers closing the menu and blocking a quick reopen.
 */
using UnityEngine;
using Xunit;

public class WidgetTests
{
    [Fact]
    public void TogglesSlidersPanelsAndSectionsRespond()
    {
        Play play = new Play();
        myToggle toggle = Object.FindObjectOfType<Mode>().colorsTog;
        bool? raised = null;
        toggle.Onchange.AddListener(on => raised = on);
        toggle.GetComponent<UnityEngine.UI.Button>().Press();
        Assert.True(raised);
        // The handle is sampled after one frame and again after ten; it must have moved further,
        // so it slides over several frames instead of jumping.
        play.Run("frames 1");
        float mid = toggle.handle.anchoredPosition.x;
        play.Run("frames 10");
        Assert.True(toggle.handle.anchoredPosition.x > mid);

        MySlider slider = Object.FindObjectOfType<Cam>().FieldOfViewSlider;
        // Both the wrapper's max and the Slider's maxValue are set, so typed input is limited to
        // 100.
        slider.max = slider.Slider.maxValue = 100;
        // Typing 250 must be clamped to 100.
        play.Run("type FieldOfViewSlider/InputField 250");
        Assert.Equal(100, slider.Slider.value);
        slider.Slider.value = 30;
        Assert.Equal("30", slider.InputField.text);

        play.Run("pointer down Header 360 640", "pointer drag Header 300 500", "pointer up Header", "frames 1");
        // The pointer moves from (360, 640) to (300, 500), a delta of (-60, -140), and the panel
        // must follow by exactly that.
        Assert.Equal(new Vector2(-60, -140), play.Of<RectTransform>("FloatingPanel").anchoredPosition);
        play.Run("click resetBtn");
        Assert.Equal(Vector2.zero, play.Of<RectTransform>("FloatingPanel").anchoredPosition);
        // A header with no reset button keeps the panel's click-outside handler on while dragged.
        play.Of<DragHeader>("Header").hasCloseButton = false;
        play.Run("pointer down Header 360 640", "pointer drag Header 300 500", "pointer up Header", "frames 1");
        Assert.True(play.Of<clickEvent>("FloatingPanel").enabled);

        play.Run("click MeshMenuContent/SubMirror/Button");
        // Clicking must flip only the arrow's y scale.
        Assert.Equal("(1, -1, 1)", play.Print("SubMirror/Button/Arrow Transform.localScale"));
    }

    [Fact]
    public void PanelsHideOnEscapeOrAClickOutsideAndDoNotReopenAtOnce()
    {
        Play play = new Play();
        GameObject linked = new GameObject("linked");
        // The linked object lets the test check that it is hidden along with the menu.
        Object.FindObjectOfType<Manager>().menu.GetComponent<events>().disableWithMe = linked;
        play.Run("call Manager Manager.ShowMenu false", "key Escape");
        Assert.Equal("False", play.Print("Manager Manager.menu.activeSelf"));
        // Opened again within 0.2 s of closing, the panel closes itself, and what goes with it.
        play.Run("call Manager Manager.ShowMenu false");
        Assert.Equal("False", play.Print("Manager Manager.menu.activeSelf"));
        Assert.False(linked.activeSelf);
        // After 15 frames the reopen guard has lapsed, so the same call now shows the menu.
        play.Run("frames 15", "call Manager Manager.ShowMenu false");
        Assert.Equal("True", play.Print("Manager Manager.menu.activeSelf"));
        // A click at (5, 5) must hide the menu.
        play.Run("mouse 5 5", "down", "up");
        Assert.Equal("False", play.Print("Manager Manager.menu.activeSelf"));
    }
}
