using UnityEngine;

/// <summary>
/// Draws its object's mesh as a wireframe while enabled; Cam.setWireFrame switches it.
/// </summary>
public class wireframe : MonoBehaviour
{
    public Color lineColor = Color.black;
    static Material lineMaterial;

    /// <summary>
    /// Each triangle's three edges as lines, in the object's own space.
    /// </summary>
    void OnRenderObject()
    {
        if (lineMaterial == null)
        {
            lineMaterial = new Material(Shader.Find("Hidden/Internal-Colored"));
        }
        Mesh mesh = GetComponent<MeshFilter>().sharedMesh;
        Vector3[] vertices = mesh.vertices;
        int[] triangles = mesh.triangles;
        lineMaterial.SetPass(0);
        GL.PushMatrix();
        GL.MultMatrix(transform.localToWorldMatrix);
        GL.Begin(GL.LINES);
        GL.Color(lineColor);
        for (int i = 0; i < triangles.Length; i += 3)
        {
            for (int k = 0; k < 3; k++)
            {
                Vector3 a = vertices[triangles[i + k]];
                Vector3 b = vertices[triangles[i + (k + 1) % 3]];
                GL.Vertex3(a.x, a.y, a.z);
                GL.Vertex3(b.x, b.y, b.z);
            }
        }
        GL.End();
        GL.PopMatrix();
    }
}
