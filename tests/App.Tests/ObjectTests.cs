/*
 * Covers making primitives, the object list and its pop-up actions, undo and redo, the history
 * limit, subdivision and remesh. Objects are reached by index in Play.Objects.objects, where a
 * deleted entry keeps its slot with deleted set. Counts therefore either include such entries or
 * filter on !deleted. Some tests change static settings such as Sculpter.subLimits and put them
 * back once the action has run; the tests run one at a time, so no other test sees the change.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ObjectTests
{


    [Fact]
    public void PrimitivesAreMadeFromThePickedEntryOrByDragging()
    {
        Play play = Play.Working();
        // Entry 2 of tab 0 makes a Cube, which has 12 triangles.
        play.Run("call PrimitiveManager PrimitiveManager.showPrims", "call PrimitiveManager PrimitiveManager.loadPrims 0",
            "click PrimTemplate(Clone)/Button#2", "call PrimitiveManager PrimitiveManager.createNow");
        Assert.Equal("Cube", Play.Objects.objects[1].go.name);
        Assert.Equal(12, Play.Objects.objects[1].mesh.triangles.Length / 3);

        // The other tab marks its first entry.
        play.Run("call PrimitiveManager PrimitiveManager.loadPrims 1");
        Transform container = Play.Objects.PrimitiveManager.primsContainer.transform;
        // After switching to tab 1, the child just past primsEndIndex is that tab's first entry,
        // and its first child must be active as the mark.
        Assert.True(container.GetChild(Play.Objects.PrimitiveManager.primsEndIndex + 1).GetChild(0).gameObject.activeSelf);
        play.Run("click PrimTemplate(Clone)/Button#0", "call PrimitiveManager PrimitiveManager.createNow");
        Assert.Equal("Base", Play.Objects.objects[2].go.name);

        // With dragCreate on, the shape is sized by a drag: the 200-px vertical drag makes a Plane
        // with a scale x near 2, and isDrag is off again once the drag ends.
        Play.Objects.PrimitiveManager.dragCreate.isOn = true;
        play.Run("call PrimitiveManager PrimitiveManager.loadPrims 0", "click PrimTemplate(Clone)/Button#1", "call PrimitiveManager PrimitiveManager.createNow",
            "drag 360 640 360 840 5");
        Assert.Equal(4, Play.Objects.objects.Count);
        Assert.Equal("Plane", Play.Objects.objects[3].go.name);
        Assert.Equal(2, Play.Objects.objects[3].go.transform.localScale.x, 1);
        Assert.False(PrimitiveManager.isDrag);
    }

    [Fact]
    public void ShapesDraggedOutWithMergeOnJoinTheFirst()
    {
        Play play = Play.Working();
        PrimitiveManager primitives = Play.Objects.PrimitiveManager;
        primitives.dragCreate.isOn = true;
        primitives.continuousTog.isOn = true;
        primitives.mergeTog.isOn = true;
        // continuousTog makes each drag create a shape, and mergeTog joins the second Cube into
        // the first: 8 + 8 = 16 vertices, with the second entry left marked deleted.
        play.Run("click PrimTemplate(Clone)/Button#2", "call PrimitiveManager PrimitiveManager.createNow", "drag 360 640 360 700 3", "drag 370 650 370 700 3");
        Assert.True(Play.Objects.objects[2].deleted);
        Assert.Equal(16, Play.Objects.objects[1].mesh.vertexCount);
        // The joined shape keeps its place in the world.
        ObjectsManager.Objects first = Play.Objects.objects[1], second = Play.Objects.objects[2];
        // The second cube's vertex 0 is appended as the first cube's vertex 8, and both must land
        // on the same world point.
        Play.Near(second.go.transform.TransformPoint(second.go.GetComponent<MeshFilter>().sharedMesh.vertices[0]),
            first.go.transform.TransformPoint(first.go.GetComponent<MeshFilter>().sharedMesh.vertices[8]));
    }
}

public class ObjectListTests
{

    /// <summary>
    /// Starts a new Play, closes the welcome screen and adds a Cube, so objects[0] is the Sphere
    /// and objects[1] is the Cube.
    /// </summary>
    static Play StartWithCube()
    {
        Play play = new Play();
        play.Run("call Save_Load Save_Load.showWelcome false", "call ObjectsManager ObjectsManager.CreateNewObject 2");
        return play;
    }

    [Fact]
    public void TheListSelectsHidesAndItsPopUpActsOnTheObject()
    {
        Play play = StartWithCube();
        play.Run("click ObjectTemplate(Clone)#0");
        Assert.Equal(0, Play.Objects.currentSculpterIndex);
        play.Run("click ObjectTemplate(Clone)#1/ShowHide");
        Assert.False(Play.Objects.objects[1].go.activeSelf);
        play.Run("click ObjectTemplate(Clone)#1/ShowHide");

        // A pointer held down for 15 frames opens the pop-up.
        play.Run("pointer down ObjectTemplate(Clone)#1", "frames 15");
        Assert.True(Play.Objects.popUp.activeSelf);
        // Pop-up item 2 renames through the on-screen keyboard, and both the object and its list
        // row change.
        play.Run("call ObjectsManager ObjectsManager.popSelectedItem 2", "keyboard Box");
        Assert.Equal("Box", Play.Objects.objects[1].go.name);
        Assert.Equal("Box", play.Print("ObjectTemplate(Clone)#1/Name Text.text"));

        Play.Objects.objects[1].go.transform.position = new Vector3(1, 2, 3);
        // Item 4 resets the position. Item 7 adds a copy as a third entry with the Cube's 8
        // vertices.
        play.Run("call ObjectsManager ObjectsManager.popSelectedItem 4");
        Assert.Equal(Vector3.zero, Play.Objects.objects[1].go.transform.position);

        play.Run("call ObjectsManager ObjectsManager.popSelectedItem 7");
        Assert.Equal(3, Play.Objects.objects.Count);
        Assert.Equal(8, Play.Objects.objects[2].mesh.vertexCount);

        // Item 3 asks for confirmation, and No carries out the delete, which marks the entry
        // deleted and hides its object.
        play.Run("call ObjectsManager ObjectsManager.showPopUp 2", "call ObjectsManager ObjectsManager.popSelectedItem 3", "click Message(Clone)/Buttons/No");
        Assert.True(Play.Objects.objects[2].deleted);
        Assert.False(Play.Objects.objects[2].go.activeSelf);
    }

    [Fact]
    public void MovingStopsAtTheListsEnds()
    {
        Play play = StartWithCube();
        // Moving the first entry up, or the last entry down, leaves the order unchanged. Moving
        // the Sphere down swaps it with the Cube, and the selection index 1 still matches
        // currentSculpter.
        play.Run("call ObjectsManager ObjectsManager.showPopUp 0", "call ObjectsManager ObjectsManager.moveObject -1");
        Assert.Equal("Sphere", Play.Objects.objects[0].go.name);
        play.Run("call ObjectsManager ObjectsManager.showPopUp 0", "call ObjectsManager ObjectsManager.moveObject 1");
        Assert.Equal("Cube", Play.Objects.objects[0].go.name);
        Assert.Equal(1, Play.Objects.currentSculpterIndex);
        Assert.Same(Play.Objects.objects[1].go, Play.Objects.currentSculpter);
        play.Run("call ObjectsManager ObjectsManager.showPopUp 1", "call ObjectsManager ObjectsManager.moveObject 1");
        Assert.Equal("Sphere", Play.Objects.objects[1].go.name);
    }

    [Fact]
    public void UndoAndRedoWalkTheHistoryAcrossObjects()
    {
        Play play = StartWithCube();
        ObjectsManager.Objects sphere = Play.Objects.objects[0], cube = Play.Objects.objects[1];
        play.Run("call ObjectsManager ObjectsManager.setCurrentObject 0");
        // One history spans both objects. The first undo restores the Sphere's position and the
        // second undoes the Cube's creation; two redos replay both in order.
        play.Run("call MeshManager MeshManager.updatePos 1 0 0");
        Assert.Equal(new Vector3(1, 0, 0), sphere.go.transform.position);
        play.Run("call ObjectsManager ObjectsManager.undoRedo -1");
        Assert.Equal(Vector3.zero, sphere.go.transform.position);
        play.Run("call ObjectsManager ObjectsManager.undoRedo -1");
        Assert.False(cube.go.activeSelf);
        play.Run("call ObjectsManager ObjectsManager.undoRedo 1");
        Assert.True(cube.go.activeSelf);
        play.Run("call ObjectsManager ObjectsManager.undoRedo 1");
        Assert.Equal(new Vector3(1, 0, 0), sphere.go.transform.position);

        // A new change drops what could be redone.
        play.Run("call ObjectsManager ObjectsManager.undoRedo -1", "call ObjectsManager ObjectsManager.setCurrentObject 1", "call MeshManager MeshManager.updatePos 0 2 0");
        int count = Play.Objects.globalMeshData.Count;
        play.Run("call ObjectsManager ObjectsManager.undoRedo 1");
        Assert.Equal(Vector3.zero, sphere.go.transform.position);
        Assert.Equal(count, Play.Objects.globalMeshData.Count);

        // A deleted object comes back with undo.
        play.Run("call ObjectsManager ObjectsManager.deleteObjectNow 1");
        Assert.False(cube.go.activeSelf);
        play.Run("call ObjectsManager ObjectsManager.undoRedo -1");
        Assert.True(cube.go.activeSelf);
    }

    [Fact]
    public void TheHistoryKeepsToTheUndoLimit()
    {
        Play play = StartWithCube();
        // With undoLimit at 0, fifteen moves must leave the history at exactly
        // undoStack.instance.lengths[0] entries.
        Preferences.undoLimit = 0;
        for (int i = 0; i < 15; i++)
            play.Run("call MeshManager MeshManager.updatePos " + i + " 0 0");
        Assert.Equal(undoStack.instance.lengths[0], Play.Objects.globalMeshData.Count);

        // A deleted object before the selected one leaves with its last entry; the selection stays.
        play.Run("call ObjectsManager ObjectsManager.CreateNewObject 2", "call ObjectsManager ObjectsManager.deleteObjectNow 0",
            "call MeshManager MeshManager.updatePos 0 1 0", "call ObjectsManager ObjectsManager.setCurrentObject 2");
        GameObject selected = Play.Objects.currentSculpter;
        for (int i = 0; i < 15; i++)
            play.Run("call MeshManager MeshManager.updatePos " + i + " 1 0");
        // Once the deleted object's last history entry is trimmed, its list entry goes too. Three
        // entries become two, and the selected object moves from index 2 to 1.
        Assert.Equal(2, Play.Objects.objects.Count);
        Assert.Same(selected, Play.Objects.currentSculpter);
        Assert.Equal(1, Play.Objects.currentSculpterIndex);
    }

    [Fact]
    public void SubdivisionSplitsEachTriangleInFourAndStopsAtTheLimit()
    {
        Play play = StartWithCube();
        // Until polls because the new mesh does not appear at once. Each of the cube's 12
        // triangles becomes 4, giving 48. Its 18 edges (12 sides plus 6 face diagonals) each gain
        // one vertex: 8 + 18 = 26.
        play.Run("call MeshManager MeshManager.subdevideMesh");
        play.Until(() => Play.Objects.objects[1].mesh.vertexCount != 8);
        Mesh cube = Play.Objects.objects[1].mesh;
        Assert.Equal(48, cube.triangles.Length / 3);
        Assert.Equal(8 + 18, cube.vertexCount);

        int limit = Sculpter.subLimits[1];
        // The limit is set one below 104, four times the current 26 vertices. The step must then
        // be refused with a message, leaving 26 vertices, and the old limit is put back right
        // after.
        Sculpter.subLimits[1] = 26 * 4 - 1;
        play.Run("call MeshManager MeshManager.subdevideMesh", "frames 5");
        Sculpter.subLimits[1] = limit;
        Assert.Equal(26, Play.Objects.objects[1].mesh.vertexCount);
        Assert.Equal("Subdivision limit reached", popMessage.pms.Last().GetComponent<popMessageInstance>().message);

        // From the list's pop-up, the object it was opened on is the one subdivided and recorded.
        play.Run("call ObjectsManager ObjectsManager.showPopUp 0", "call ObjectsManager ObjectsManager.popSelectedItem 1");
        play.Until(() => Play.Objects.objects[0].mesh.vertexCount != 642);
        play.Run("call ObjectsManager ObjectsManager.undoRedo -1");
        Assert.Equal(642, Play.Objects.objects[0].go.GetComponent<MeshFilter>().sharedMesh.vertexCount);
    }

    [Fact]
    public void RemeshMergesCloseVerticesUnlessPastTheLimit()
    {
        Play play = new Play();
        play.Run("call Save_Load Save_Load.showWelcome false");
        // The merge threshold 0.3 is entered through the native number dialog.
        play.Run("click remeshinput/inputBox", "send NativeNative Dialogue1Result 0.3");
        int limit = Sculpter.subLimits[1];
        // With subLimits[1] at 10, the remesh is refused, a message appears and the Sphere keeps
        // 642 vertices.
        Sculpter.subLimits[1] = 10;
        play.Run("call ObjectsManager ObjectsManager.remesh");
        play.Until(() => popMessage.pms.Count > 0);
        Sculpter.subLimits[1] = limit;
        Assert.Equal(642, Play.Objects.objects[0].mesh.vertexCount);
        // A threshold that is not a number closes the waiting screen.
        Play.Objects.remeshinput.value = "abc";
        play.Run("call ObjectsManager ObjectsManager.remesh", "frames 2");
        Assert.False(Play.Objects.manager.Sculpter.waitingScreen.activeSelf);
        Play.Objects.remeshinput.value = "0.3";
        play.Run("call ObjectsManager ObjectsManager.remesh");
        play.Until(() => Play.Objects.objects[0].mesh.vertexCount != 642);
        Mesh mesh = Play.Objects.objects[0].mesh;
        // Merging must leave fewer than 642 vertices but at least 20, and every triangle index
        // must fall within the new count.
        Assert.InRange(mesh.vertexCount, 20, 641);
        Assert.All(mesh.triangles, t => Assert.InRange(t, 0, mesh.vertexCount - 1));
        Assert.NotEmpty(mesh.triangles);
    }
}
