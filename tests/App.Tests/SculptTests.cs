using System.Linq;
using UnityEngine;
using Xunit;

public class SculptTests
{
    static ObjectsManager.Objects Sphere => Object.FindObjectOfType<ObjectsManager>().objects[0];

    /// <summary>A finger across the sphere, left of its centre to right.</summary>
    static void Stroke(Play play, float y = 660, float from = 330, float to = 390)
    {
        play.Run("touch 0 begin " + from + " " + y);
        for (int i = 1; i <= 6; i++)
            play.Run("touch 0 move " + (from + (to - from) * i / 6) + " " + y);
        play.Run("touch 0 end " + to + " " + y, "frames 10");
    }

    static int Changed(Vector3[] before, Vector3[] after)
    {
        return before.Where((v, i) => (v - after[i]).magnitude > 1e-5f).Count();
    }

    [Fact]
    public void EachToolChangesTheVerticesUnderTheStroke()
    {
        Play play = new Play();
        play.Run("call Save_Load Save_Load.showWelcome false");
        for (int tool = 0; tool < 10; tool++)
        {
            play.Run("set sculptToolsSelection sculptToolsSelection.selectedToolIndex " + tool);
            Vector3[] before = Sphere.mesh.vertices;
            int history = Sphere.dataTrack.Count;
            Stroke(play);
            Assert.True(Changed(before, Sphere.mesh.vertices) > 0, "tool " + tool);
            Assert.Equal(history + 1, Sphere.dataTrack.Count);
        }
    }
}
