/*
 * Drives the app through scripted input and calls on a Play object, then checks the camera rig
 * that results. Turning and panning show on the pivot, which is the main camera's parent, and
 * zooming shows on the camera's local z. Steps run in order, and later checks build on the state
 * that earlier steps leave.
 */
using UnityEngine;
using Xunit;

public class CameraTests
{
    static Transform Pivot => Camera.main.transform.parent;


    [Fact]
    public void DraggingOffTheObjectTurnsTheViewAndTheWheelAndVMoveIt()
    {
        Play play = Play.Working();
        play.Run("touch 0 begin 60 200", "touch 0 move 60 260", "touch 0 move 60 320", "touch 0 end 60 320", "frames 2");
        Assert.NotEqual(Quaternion.identity, Pivot.rotation);
        // A drag that starts off the object leaves the object's dataTrack at one entry, so the
        // object itself was not changed.
        Assert.Equal(0, Object.FindObjectOfType<ObjectsManager>().objects[0].dataTrack.Count - 1);

        Pivot.rotation = Quaternion.identity;
        // On a desktop, a mouse drag that starts on the UI turns nothing.
        play.Run("set MainCamera Navigation.isPhone false", "overui on", "drag 60 200 60 320 4", "overui off", "set MainCamera Navigation.isPhone true");
        Assert.Equal(Quaternion.identity, Pivot.rotation);
        play.Run("call MainCamera Cam.zoomInOut 1", "frames 10", "call MainCamera Cam.zoomInOut 0");
        float z = Camera.main.transform.localPosition.z;
        Assert.True(z > -10);

        play.Run("mouse 100 100", "hold V", "frames 1", "mouse 150 100", "release V");
        // Holding V and moving the mouse 50 pixels to the right must pan the pivot to x -1, to
        // three decimal places.
        Assert.Equal(-1, Pivot.position.x, 3);

        // The two fingers spread from 100 to 200 pixels apart, a pinch out that must move the
        // camera forward again.
        play.Run("touch 0 begin 300 600", "touch 1 begin 400 600", "touch 0 move 250 600", "touch 1 move 450 600", "touch 0 end 250 600", "touch 1 end 450 600");
        Assert.True(Camera.main.transform.localPosition.z > z);

        // Quick navigation: a finger holds the pan button and the second finger pans.
        Vector3 at = Pivot.position;
        play.Run("call MainCamera Cam.QuickNav 0", "overui on", "touch 0 begin 50 1200", "overui off", "touch 1 begin 400 600", "touch 1 move 400 700", "touch 1 end 400 700");
        // The second finger moves 100 pixels up, and the pivot must move down by 100 / 60 * 0.5,
        // about 0.833 units.
        Assert.Equal(at.y - 100 / 60f * 0.5f, Pivot.position.y, 3);
    }

    [Fact]
    public void ViewButtonsAndSettingsSetTheCamera()
    {
        Play play = Play.Working();
        play.Run("call MainCamera Cam.setViewRotaion 1");
        Assert.True(Quaternion.Angle(Quaternion.Euler(0, 180, 0), Pivot.rotation) < 0.01f);
        // Past the list, the button turns the view to its inverse.
        play.Run("call MainCamera Cam.setViewRotaion 2", "call MainCamera Cam.setViewRotaion 9");
        Assert.True(Quaternion.Angle(Quaternion.Euler(0, -90, 0), Pivot.rotation) < 0.01f);
        play.Run("call MainCamera Cam.setCamMode 1", "call MainCamera Cam.setFieldOfView 40");
        Assert.True(Camera.main.orthographic);
        Assert.Equal(40, Camera.main.fieldOfView);
        Pivot.position = new Vector3(1, 2, 3);
        play.Run("call MainCamera Cam.resetPosition");
        Play.Near(Vector3.zero, Pivot.position);
        Play.Near(new Vector3(0, 0, -10), Camera.main.transform.localPosition);
        play.Run("click MainCamera/positionInput/boxes0", "send NativeNative Dialogue3Result 0,1,0");
        Play.Near(new Vector3(0, 1, 0), Pivot.position);
        Quaternion turned = Pivot.rotation;
        play.Run("call MainCamera Cam.lockRotation", "touch 0 begin 60 200", "touch 0 move 60 300", "touch 0 end 60 300");
        // With rotation locked, a drag like the one that turned the view before leaves the pivot
        // exactly as it was.
        Assert.Equal(turned, Pivot.rotation);
        play.Run("call ObjectsManager ObjectsManager.centerCamToBound", "call MainCamera Cam.ShowBoundsPlane true");
        // Centering on the bounds pulls the camera back to local z -23 or farther.
        Assert.True(Camera.main.transform.localPosition.z <= -23);
        Assert.True(Play.Objects.groundObj.activeSelf);

        // The ground goes under the visible objects, the first one hidden.
        play.Run("call ObjectsManager ObjectsManager.CreateNewObject 2");
        Play.Objects.objects[1].go.transform.position = new Vector3(4, 3, 0);
        play.Run("click ObjectTemplate(Clone)#0/ShowHide");
        // Object 1 stands at y 3, and the ground must end at y 2, one unit below it, at the same x
        // and z.
        Play.Near(new Vector3(4, 2, 0), Play.Objects.groundObj.transform.position);
    }
}
