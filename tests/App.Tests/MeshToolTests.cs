/*
 * Exercises the transform, flip, mirror, gizmo and tube tools on the live scene. Number fields
 * take no typed text here. A click makes the app ask the native side for a dialog, which shows up
 * in Run's returned output. The answer comes back as a "send NativeNative ...Result" message
 * carrying comma-separated values. The gizmo checks turn a handle's world position into screen
 * coordinates and drag from there, so they depend on the camera as the session leaves it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MeshToolTests
{
    static GameObject Current => Play.Objects.currentSculpter;


    [Fact]
    public void NumberDialogsAnswerThroughTheNativeSide()
    {
        Play play = Play.Working();
        // Run returns what the app sent out, here the request for a three-value dialog.
        string asked = play.Run("click MeshManager/positionInput/boxes0");
        Assert.Contains("Android showDialogue3", asked);
        play.Run("send NativeNative Dialogue3Result 1.234,2,-3");
        // 1.234 is rounded to two decimals, 1.23, both in the transform and in the label.
        Assert.Equal(new Vector3(1.23f, 2, -3), Current.transform.position);
        Assert.Equal("1.23", play.Print("MeshManager/positionInput/valueText0 Text.text"));

        Input3 scale = Object.FindObjectOfType<MeshManager>().scaleInput;
        // With a minimum of 0.1 switched on, the 0 given for x is clamped up to 0.1.
        scale.hasRange = scale.hasMinRange = true;
        scale.minRange = 0.1f;
        play.Run("click MeshManager/scaleInput/boxes1", "send NativeNative Dialogue3Result 0,2,3");
        Assert.Equal(new Vector3(0.1f, 2, 3), Current.transform.localScale);

        // resetTransform 3 must reset both scale and position.
        play.Run("call MeshManager MeshManager.resetTransform 3");
        Assert.Equal(Vector3.one, Current.transform.localScale);
        Assert.Equal(Vector3.zero, Current.transform.position);
    }

    [Fact]
    public void ASingleNumberIsRoundedMadeWholeAndClampedBeforeItIsHandedOn()
    {
        Play play = Play.Working();
        Input1 zoom = Object.FindObjectOfType<Cam>().zoomInput;
        // With isInt set and a maximum of -2, -7.6 rounds to -8, which is within range; the later
        // 3 is clamped to -2.
        zoom.isInt = true;
        zoom.maxRange = -2;
        Assert.Contains("Android showDialogue1", play.Run("click zoomInput/inputBox"));
        play.Run("send NativeNative Dialogue1Result -7.6");
        Assert.Equal("-8", zoom.value);
        Assert.Equal(-8, Camera.main.transform.position.z);
        // Turning the camera's parent shows that the zoom sets only the camera's local position.
        Camera.main.transform.parent.rotation = Quaternion.Euler(0, 90, 0);
        play.Run("click zoomInput/inputBox", "send NativeNative Dialogue1Result 3");
        Assert.Equal(new Vector3(0, 0, -2), Camera.main.transform.localPosition);
    }

    [Fact]
    public void FlipMirrorsTheMeshOnItsAxis()
    {
        Play play = Play.Working();
        Vector3[] before = Current.GetComponent<MeshFilter>().mesh.vertices;
        play.Run("call MeshManager MeshManager.flipMesh 0");
        Vector3[] after = Current.GetComponent<MeshFilter>().mesh.vertices;
        // Only vertex 3 is sampled: its x is negated and its y kept. Its normal must still point
        // outward, so the normals follow the flip.
        Assert.Equal(-before[3].x, after[3].x);
        Assert.Equal(before[3].y, after[3].y);
        Assert.True(Vector3.Dot(after[3], Current.GetComponent<MeshFilter>().mesh.normals[3]) > 0);
        play.Run("call MeshManager MeshManager.soloView true");
        play.Run("call MeshManager MeshManager.soloView false");
    }

    [Fact]
    public void AMirrorCopyFollowsTheObjectReflected()
    {
        Play play = Play.Working();
        // mirrorObject 1 creates the mirror copy; mirrorObject 0 later removes it and leaves
        // mirrorAxes at -1.
        play.Run("call Mirror Mirror.mirrorObject 1");
        GameObject mirror = Play.Objects.objects[0].mirror;
        Assert.NotNull(mirror);
        Current.transform.position = new Vector3(2, 1, 0);
        play.Run("frames 1");
        // After one frame, with the object at (2, 1, 0), the copy sits at (-2, 1, 0) with a
        // negative x scale.
        Assert.Equal(new Vector3(-2, 1, 0), mirror.transform.position);
        Assert.Equal(-1, mirror.transform.localScale.x);
        Assert.Equal(11, mirror.layer);
        play.Run("call Mirror Mirror.updateSelected");
        Assert.Equal(1, Object.FindObjectOfType<Mirror>().mirrorList.selctedIndex);

        // A MirrorObject copy turns as the mirror does.
        MirrorObject follower = new GameObject("follower").AddComponent<MirrorObject>();
        follower.ObjectsManager = Play.Objects;
        follower.owner = Current;
        Current.transform.rotation = Quaternion.Euler(20, 30, 0);
        play.Run("frames 1");
        // The rotations are compared by the angle between them, equal to two decimal places.
        Assert.Equal(0, Quaternion.Angle(mirror.transform.rotation, follower.transform.rotation), 2);
        play.Run("call Mirror Mirror.mirrorObject 0", "frames 1");
        Assert.True(mirror == null);
        Assert.Equal(-1, Play.Objects.objects[0].mirrorAxes);
    }

    [Fact]
    public void GizmoDragsMoveTheObjectWithSnappingAndRecordOneStep()
    {
        Play play = Play.Working();
        // Tool 0 moves and tool 2 rotates, and after setMode 2 the gizmos must be on.
        play.Run("call ModeSelection ModeSelection.setMode 2", "call GizmosManager GizmosManager.setCurrentTool 0", "frames 2");
        Assert.True(GizmosManager.dis.isGizmos);
        int history = Play.Objects.globalMeshData.Count;
        Vector3 handle = Camera.main.WorldToScreenPoint(GameObject.Find("Gmx").transform.position);
        // Drag arguments are start x and y, end x and y, and a step count. Moving 50 px along Gmx
        // shifts the object 1 unit, and the five steps are recorded as a single history entry.
        play.Run("drag " + handle.x + " " + handle.y + " " + (handle.x + 50) + " " + handle.y + " 5");
        Assert.Equal(1, Current.transform.position.x, 3);
        Assert.Equal(history + 1, Play.Objects.globalMeshData.Count);

        // The first drag left x at 1, so the snapped move below brings it to 2.5.
        play.Run("type snapPos 0.75");
        handle = Camera.main.WorldToScreenPoint(GameObject.Find("Gmx").transform.position);
        play.Run("drag " + handle.x + " " + handle.y + " " + (handle.x + 60) + " " + handle.y + " 5");
        // 60 px is 1.2 units, snapped to the nearest 0.75: 1.5.
        Assert.Equal(2.5f, Current.transform.position.x, 3);

        // A press on the gizmo off its handles goes to the on-screen control.
        Vector3 centre = Camera.main.WorldToScreenPoint(GameObject.Find("GizmoCentre").transform.position);
        // Pressing the gizmo centre sets uiGizmos.holding, and releasing clears it.
        play.Run("mouse " + centre.x + " " + centre.y, "down");
        Assert.True(Object.FindObjectOfType<uiGizmos>().holding);
        play.Run("up");
        Assert.False(Object.FindObjectOfType<uiGizmos>().holding);

        // A rotate ring turns the object about its own axis.
        play.Run("call GizmosManager GizmosManager.setCurrentTool 2", "frames 2");
        handle = Camera.main.WorldToScreenPoint(GameObject.Find("Gry").transform.position);
        play.Run("drag " + handle.x + " " + handle.y + " " + (handle.x + 50) + " " + handle.y + " 5");
        Vector3 turned = Current.transform.eulerAngles;
        // After dragging Gry, only the y Euler angle may change.
        Assert.True(turned.y != 0 && turned.x == 0 && turned.z == 0, turned.ToString());
    }

    [Fact]
    public void ATubeStaysBetweenItsSpheres()
    {
        Play play = Play.Working();
        GameObject tube = GameObject.Find("Tube");
        GameObject second = GameObject.Find("ZSphere2");
        second.transform.position = new Vector3(3, 4, 5);
        // A press, one frame and a release let the tube update to the moved sphere before it is
        // checked.
        play.Run("mouse 5 5", "down", "frames 1", "up");
        Vector3 dir = (second.transform.position - GameObject.Find("ZSphere1").transform.position).normalized;
        // The tube's up axis must lie within 0.01 degrees of the line from ZSphere1 to ZSphere2.
        Assert.True(Vector3.Angle(dir, tube.transform.up) < 0.01f);
        Mesh mesh = tube.GetComponent<MeshFilter>().mesh;
        // Every vertex must be used by at least one triangle.
        Assert.Equal(mesh.vertexCount, mesh.triangles.Distinct().Count());
    }
}
