/*
 * Sculpting tests: each test makes a Play, draws finger strokes across the sphere in screen
 * coordinates and compares vertex positions or colours before and after. Stroke in SculptTests is
 * the common gesture, which SculptRuleTests and RadialTests reuse. A vertex counts as moved when
 * it shifts by more than 1e-5. Because Sphere and Sculpter are found anew on each access, they
 * follow whichever Play was created last.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SculptTests
{
    /// <summary>
    /// Always the first object, the sphere the scene starts with.
    /// </summary>
    static ObjectsManager.Objects Sphere => Play.Objects.objects[0];

    /// <summary>A finger across the sphere, left of its centre to right.</summary>
    internal static void Stroke(Play play, float y = 660, float from = 330, float to = 390)
    {
        // With the defaults the finger goes down at x 330, moves to 340, 350 and so on up to 390
        // in six even steps at y 660, then lifts. The ten frames after it let the stroke finish.
        play.Run("touch 0 begin " + from + " " + y);
        for (int i = 1; i <= 6; i++)
            play.Run("touch 0 move " + (from + (to - from) * i / 6) + " " + y);
        play.Run("touch 0 end " + to + " " + y, "frames 10");
    }

    static int Changed(Vector3[] before, Vector3[] after)
    {
        // The two arrays must be the same length; vertices are compared by index.
        return before.Where((v, i) => (v - after[i]).magnitude > 1e-5f).Count();
    }

    /// <summary>
    /// Each of the ten tool buttons must move some vertex and add exactly one history entry per
    /// stroke.
    /// </summary>
    [Fact]
    public void EachToolChangesTheVerticesUnderTheStroke()
    {
        Play play = new Play();
        play.Run("call Save_Load Save_Load.showWelcome false", "call Manager Manager.ShowsculpttoolsMenu");
        for (int tool = 0; tool < 10; tool++)
        {
            play.Run("click SculptToolsMenu/Tool" + tool);
            Vector3[] before = Sphere.mesh.vertices;
            int history = Sphere.dataTrack.Count;
            Stroke(play);
            Assert.True(Changed(before, Sphere.mesh.vertices) > 0, "tool " + tool);
            Assert.Equal(history + 1, Sphere.dataTrack.Count);
        }

        // Each alpha has its button.
        play.Run("click AlphaTemplate(Clone)#3");
        Assert.Equal(3, Object.FindObjectOfType<brushSelection>().brusheIndex);
    }
}

public class SculptRuleTests
{
    static ObjectsManager.Objects Sphere => Play.Objects.objects[0];
    static Sculpter Sculpter => Object.FindObjectOfType<Sculpter>();
    static void Stroke(Play play, float y = 660, float from = 330, float to = 390) => SculptTests.Stroke(play, y, from, to);

    static int[] Moved(Vector3[] before)
    {
        // Reads the vertices again at call time, so the result reflects the mesh after the
        // preceding steps.
        Vector3[] after = Sphere.mesh.vertices;
        return Enumerable.Range(0, before.Length).Where(i => (before[i] - after[i]).magnitude > 1e-5f).ToArray();
    }

    [Fact]
    public void AStrokeRaisesTheSurfaceAndInvertLowersIt()
    {
        Play play = Play.Working();
        Vector3[] before = Sphere.mesh.vertices;
        Stroke(play);
        int[] moved = Moved(before);
        Assert.NotEmpty(moved);
        // A default stroke pushes every moved vertex away from the centre.
        Assert.All(moved, i => Assert.True(Sphere.mesh.vertices[i].magnitude > before[i].magnitude));

        play.Run("call Sculpter Sculpter.QuickInvert true");
        before = Sphere.mesh.vertices;
        // A different row, 700, is used, so the second stroke lands on a part of the surface the
        // first did not change.
        Stroke(play, 700);
        Assert.All(Moved(before), i => Assert.True(Sphere.mesh.vertices[i].magnitude < before[i].magnitude));
    }

    [Fact]
    public void MaskedVerticesResistSculptingAndPaintKeepsTheMask()
    {
        Play play = Play.Working();
        // With masking on, a stroke paints mask (alpha 0 in the vertex colours) and moves nothing.
        play.Run("call Sculpter Sculpter.maskingClick");
        Vector3[] before = Sphere.mesh.vertices;
        Stroke(play);
        Assert.Empty(Moved(before));
        int[] masked = Enumerable.Range(0, before.Length).Where(i => Sphere.mesh.colors[i].a == 0).ToArray();
        Assert.NotEmpty(masked);

        play.Run("call Sculpter Sculpter.maskingClick");
        Stroke(play);
        // After masking is turned off, a stroke over the same place still leaves the masked
        // vertices where they were.
        Assert.All(masked, i => Assert.Equal(before[i], Sphere.mesh.vertices[i]));

        play.Run("call ModeSelection ModeSelection.setMode 1");
        Sculpter.paintColor.setColor(Color.red);
        Stroke(play, 740);
        // Paint mode colours unmasked vertices red but leaves the masked vertices' alpha at 0.
        Assert.Contains(Sphere.mesh.colors, c => c.a == 1 && c.r > c.g);
        Assert.All(masked, i => Assert.Equal(0, Sphere.mesh.colors[i].a));
        play.Run("call MeshManager MeshManager.fillcolor");
        // Fill gives every vertex red's green value, 0.
        Assert.All(Sphere.mesh.colors, c => Assert.Equal(Color.red.g, c.g));
        play.Run("call MeshManager MeshManager.clearcolor");
        // Clear makes masked vertices white again and keeps their alpha at 0.
        Assert.All(masked, i => Assert.Equal(new Color(1, 1, 1, 0), Sphere.mesh.colors[i]));

        play.Run("call MeshManager MeshManager.createMeshFromMask");
        ObjectsManager objects = Object.FindObjectOfType<ObjectsManager>();
        Assert.Equal(2, objects.objects.Count);  // the sphere and the copy of its masked part
        // The copy holds at least one triangle's worth of vertices and no more than were masked.
        Assert.InRange(objects.objects[1].mesh.vertexCount, 3, masked.Length);
        Assert.Equal(1, objects.objects[1].mesh.colors[0].a);
        // The copy is now the current object: flipping its mask masks it all.
        play.Run("call MeshManager MeshManager.flipMask");
        Assert.Equal(0, objects.objects[1].mesh.colors[0].a);
    }

    [Fact]
    public void RepeatLazyTouchAndPressureShapeTheStroke()
    {
        Play play = Play.Working();
        Vector3[] before = Sphere.mesh.vertices;
        Stroke(play);
        // The history count is taken after the first stroke, so the repeat must add exactly one
        // entry.
        int history = Sphere.dataTrack.Count;
        before = Sphere.mesh.vertices;
        play.Run("call Sculpter Sculpter.repeatLastStroke", "frames 10");
        Assert.NotEmpty(Moved(before));
        Assert.Equal(history + 1, Sphere.dataTrack.Count);

        play.Run("call Sculpter Sculpter.setLazyTouch true");
        // The native dialog's answer of 5 becomes the lazy step count, and with it this short
        // stroke moves nothing.
        play.Run("click lazySteps/inputBox", "send NativeNative Dialogue1Result 5");
        before = Sphere.mesh.vertices;
        Stroke(play, 740);
        Assert.Empty(Moved(before));
        play.Run("call Sculpter Sculpter.setLazyTouch false");

        Sculpter.stylusUsePressure.isOn = true;
        // The last number of each touch is pressure: 1 here and 0.2 below, at nearly the same
        // spot. Lower pressure must reach fewer vertices.
        play.Run("touch 0 begin 330 600 1", "touch 0 move 335 600 1", "touch 0 end 335 600 1", "frames 10");
        int full = Sculpter.foundVertsCount;
        play.Run("touch 0 begin 390 600 0.2", "touch 0 move 395 600 0.2", "touch 0 end 395 600 0.2", "frames 10");
        Assert.True(Sculpter.foundVertsCount < full);
    }

    [Fact]
    public void SymmetryMovesTheMirroredSide()
    {
        Play play = Play.Working();
        // Mirror symmetry. A stroke right of centre, x 420 to 440, must also move vertices with x
        // below -0.2.
        play.Run("call Sculpter Sculpter.setSymmetry 1");
        Vector3[] before = Sphere.mesh.vertices;
        Stroke(play, 660, 420, 440);
        int[] moved = Moved(before);
        Assert.Contains(moved, i => before[i].x > 0.2f);
        Assert.Contains(moved, i => before[i].x < -0.2f);

        // Where the mirrored ray misses, only the side that was hit moves.
        Sphere.mesh.vertices = Sphere.mesh.vertices.Select(v => v + Vector3.right).ToArray();
        // Re-selecting the object and choosing a tool prepares the sculpting for the changed mesh.
        play.Run("call ObjectsManager ObjectsManager.setCurrentObject 0", "call Manager Manager.ShowsculpttoolsMenu", "click SculptToolsMenu/Tool2");
        before = Sphere.mesh.vertices;
        // The stroke starts at the screen point of (1.5, 0, -0.9), a spot on the moved sphere.
        Vector3 hit = Camera.main.WorldToScreenPoint(new Vector3(1.5f, 0, -0.9f));
        Stroke(play, hit.y, hit.x, hit.x + 10);
        Assert.All(Moved(before), i => Assert.True(before[i].x > 1));
    }

    [Fact]
    public void AFlattenStrokeOnATurnedObjectPushesOutwards()
    {
        Play play = Play.Working();
        play.Run("call Manager Manager.ShowsculpttoolsMenu", "click SculptToolsMenu/Tool1");
        // Turned half around the y axis, the flatten stroke must still push outward in the
        // object's own space.
        Sphere.go.transform.rotation = Quaternion.Euler(0, 180, 0);
        Vector3[] before = Sphere.mesh.vertices;
        Stroke(play);
        Assert.NotEmpty(Moved(before));
        Assert.All(Moved(before), i => Assert.True(Sphere.mesh.vertices[i].magnitude > before[i].magnitude));
    }

    [Fact]
    public void CancelRestoresTheMeshMidStroke()
    {
        Play play = Play.Working();
        Sculpter.cancelStroke.isOn = true;
        Vector3[] before = Sphere.mesh.vertices;
        play.Run("touch 0 begin 330 660", "touch 0 move 350 660", "touch 0 move 370 660", "frames 3");
        Assert.NotEmpty(Moved(before));
        // Holding Space mid-stroke cancels it. Every vertex goes back, and the history keeps only
        // its first entry.
        play.Run("hold Space", "frames 2", "release Space", "touch 0 end 370 660", "frames 5");
        Assert.Empty(Moved(before));
        Assert.Single(Sphere.dataTrack);

        // With brush preview on, a full stroke changes nothing; with it off, the same stroke
        // sculpts.
        play.Run("call Sculpter Sculpter.PreviewBrush true");
        Stroke(play);
        Assert.Empty(Moved(before));
        play.Run("call Sculpter Sculpter.PreviewBrush false");
        Stroke(play);
        Assert.NotEmpty(Moved(before));
    }

    [Fact]
    public void ModesAreChosenFromTheWheelAndTransformTurnsGizmosOn()
    {
        Play play = Play.Working();
        // Pressing wheel entry #2 and closing the wheel picks transform mode, which turns gizmos
        // on; going back to sculpt mode turns them off.
        play.Run("call ModeSelection ModeSelection.show", "frames 10", "pointer down ModeTemplate(Clone)#2", "call ModeSelection ModeSelection.hide", "frames 10");
        Assert.Equal(Mode.modes.transform, Mode.CurrentMode);
        Assert.True(GizmosManager.dis.isGizmos);
        play.Run("call ModeSelection ModeSelection.setMode 0");
        Assert.Equal(Mode.modes.sculptmode, Mode.CurrentMode);
        Assert.False(GizmosManager.dis.isGizmos);
    }
}

public class RadialTests
{
    [Fact]
    public void RadialSymmetrySculptsTheRotatedCopies()
    {
        Play play = Play.Working();
        Sculpter sculpter = Object.FindObjectOfType<Sculpter>();
        // Radial symmetry with list entry 2 gives four copies around the y axis. A stroke right of
        // centre then reaches the front, back and left sides.
        play.Run("call Sculpter Sculpter.setSymmetry 2");
        sculpter.radialTog.isOn = true;
        sculpter.radialList.set(2);
        Vector3[] before = Play.Objects.objects[0].mesh.vertices;
        SculptTests.Stroke(play, 660, 420, 440);
        Vector3[] after = Play.Objects.objects[0].mesh.vertices;
        int[] moved = Enumerable.Range(0, before.Length).Where(i => (before[i] - after[i]).magnitude > 1e-5f).ToArray();
        // Four copies around the y axis: the front, the back and both sides move.
        Assert.Contains(moved, i => before[i].z < -0.5f);
        Assert.Contains(moved, i => before[i].z > 0.5f);
        Assert.Contains(moved, i => before[i].x < -0.5f);

        // A drag whose copies meet at the back moves the vertex there by both: straight back.
        play = Play.Working();
        sculpter = Object.FindObjectOfType<Sculpter>();
        play.Run("call Sculpter Sculpter.setSymmetry 2", "call Manager Manager.ShowsculpttoolsMenu", "click SculptToolsMenu/Tool4");
        sculpter.radialTog.isOn = true;
        sculpter.radialList.set(1);
        // A radius five times larger lets the copies of a central drag meet at the back of the
        // sphere.
        sculpter.rad.value *= 5;
        sculpter.setRadius();
        before = Play.Objects.objects[0].mesh.vertices;
        SculptTests.Stroke(play, 640, 360, 420);
        // The vertex at the back, the first with z above 0.999.
        int back = System.Array.FindIndex(before, v => v.z > 0.999f);
        Vector3 moveBack = Play.Objects.objects[0].mesh.vertices[back] - before[back];
        // The sideways pulls of the copies cancel to three decimals, and the move is outward along
        // +z.
        Assert.Equal(0, moveBack.x, 3);
        Assert.True(moveBack.z > 0.1f);
    }
}
