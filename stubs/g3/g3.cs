// Stands in for geometry3Sharp (g3): the three members that ObjectsManager.unionMeshes names.
using System.Collections.Generic;

namespace g3
{
    public struct Vector3d
    {
        public double x, y, z;
        public Vector3d(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
    }

    public class DMesh3
    {
        public List<Vector3d> vertices = new List<Vector3d>();
        public List<int> triangles = new List<int>();

        /// <summary>
        /// The flags are ignored here; g3's copy constructor uses them to choose what gets copied.
        /// </summary>
        public DMesh3(DMesh3 copy, bool normals, bool colors, bool uvs, bool faceGroups)
        {
            if (copy == null) return;
            vertices.AddRange(copy.vertices);
            triangles.AddRange(copy.triangles);
        }
    }

    public static class MeshTransforms
    {
        public static void Translate(DMesh3 mesh, Vector3d v)
        {
            for (int i = 0; i < mesh.vertices.Count; i++)
                mesh.vertices[i] = new Vector3d(mesh.vertices[i].x + v.x, mesh.vertices[i].y + v.y, mesh.vertices[i].z + v.z);
        }
    }
}
