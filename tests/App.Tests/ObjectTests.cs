using System.Linq;
using UnityEngine;
using Xunit;

public class ObjectTests
{
    static ObjectsManager Objects => Object.FindObjectOfType<ObjectsManager>();

    static Play Start()
    {
        Play play = new Play();
        play.Run("call Save_Load Save_Load.showWelcome false");
        return play;
    }

    [Fact]
    public void PrimitivesAreMadeFromThePickedEntryOrByDragging()
    {
        Play play = Start();
        play.Run("call PrimitiveManager PrimitiveManager.showPrims", "call PrimitiveManager PrimitiveManager.loadPrims 0",
            "click PrimTemplate(Clone)/Button#2", "call PrimitiveManager PrimitiveManager.createNow");
        Assert.Equal("Cube", Objects.objects[1].go.name);
        Assert.Equal(12, Objects.objects[1].mesh.triangles.Length / 3);

        play.Run("call PrimitiveManager PrimitiveManager.loadPrims 1", "click PrimTemplate(Clone)/Button#0", "call PrimitiveManager PrimitiveManager.createNow");
        Assert.Equal("Base", Objects.objects[2].go.name);

        Objects.PrimitiveManager.dragCreate.isOn = true;
        play.Run("call PrimitiveManager PrimitiveManager.loadPrims 0", "click PrimTemplate(Clone)/Button#1", "call PrimitiveManager PrimitiveManager.createNow",
            "drag 360 640 360 840 5");
        Assert.Equal(4, Objects.objects.Count);
        Assert.Equal("Plane", Objects.objects[3].go.name);
        Assert.Equal(2, Objects.objects[3].go.transform.localScale.x, 1);
        Assert.False(PrimitiveManager.isDrag);
    }

    [Fact]
    public void ShapesDraggedOutWithMergeOnJoinTheFirst()
    {
        Play play = Start();
        PrimitiveManager primitives = Objects.PrimitiveManager;
        primitives.dragCreate.isOn = true;
        primitives.continuousTog.isOn = true;
        primitives.mergeTog.isOn = true;
        play.Run("click PrimTemplate(Clone)/Button#2", "call PrimitiveManager PrimitiveManager.createNow", "drag 360 640 360 700 3", "drag 370 650 370 700 3");
        Assert.True(Objects.objects[2].deleted);
        Assert.Equal(16, Objects.objects[1].mesh.vertexCount);
    }
}
