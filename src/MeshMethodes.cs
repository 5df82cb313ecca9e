/*
 * Moves meshes between files and Unity. objImport parses OBJ text into meshes in one pass: it
 * gathers file-wide position and normal lists, appends each face's corners to the current part,
 * and then builds a mesh from every part that got triangles. The two exporters take the live
 * entries of an ObjectsManager.Objects list and write their shared meshes in world space, as the
 * objects are placed at the time of the call.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public static class MeshMethodes
{
    /// <summary>
    /// Reads an OBJ file: one objStruct for each object or group, its faces split into triangles.
    /// </summary>
    public static class objImport
    {
        public class objStruct
        {
            public string name;
            public Mesh mesh;
        }

        /// <summary>
        /// Holds one object or group while it is read. vertices and normals have one entry per
        /// corner, and corners maps a face token such as "3/1/2" to the corner already made for it,
        /// so a repeated token reuses that vertex.
        /// </summary>
        class part
        {
            public string name;
            public List<Vector3> vertices = new List<Vector3>();
            public List<Vector3> normals = new List<Vector3>();
            public List<int> triangles = new List<int>();
            public Dictionary<string, int> corners = new Dictionary<string, int>();
        }

        static float number(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        //a 1-based index, or a negative one counted back from the end
        static int index(string text, int count)
        {
            // With 10 vertices read so far, "3" gives 2 and "-1" gives 9. The count is taken when
            // the face is read, so negative indices count back from that face.
            int i = int.Parse(text);
            return i < 0 ? count + i : i - 1;
        }

        public static List<objStruct> FileToMesh(string path, float scale, Vector3 rotation)
        {
            List<Vector3> v = new List<Vector3>();
            List<Vector3> vn = new List<Vector3>();
            List<part> parts = new List<part>();
            part current = null;
            // Quaternion.Euler takes degrees. Normals get the same rotation so they stay matched
            // to the turned positions, but only positions are scaled.
            Quaternion rot = Quaternion.Euler(rotation);
            string defaultName = Path.GetFileNameWithoutExtension(path);
            foreach (string raw in File.ReadAllLines(path))
            {
                string[] f = raw.Trim().Split(new[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
                if (f.Length == 0)
                    continue;
                if (f[0] == "v")
                    v.Add(rot * new Vector3(number(f[1]), number(f[2]), number(f[3])) * scale);
                else if (f[0] == "vn")
                    vn.Add(rot * new Vector3(number(f[1]), number(f[2]), number(f[3])));
                else if (f[0] == "o" || f[0] == "g")
                {
                    string name = f.Length > 1 ? string.Join(" ", f, 1, f.Length - 1) : defaultName;
                    // A new part starts only once the current one has triangles, so back-to-back o
                    // and g lines, or a name line before any face, rename the same empty part.
                    if (current == null || current.triangles.Count > 0)
                        parts.Add(current = new part());
                    current.name = name;
                }
                else if (f[0] == "f" && f.Length > 3)
                {
                    // Only faces with three or more corners get here; any that come before a name
                    // line go into a part named after the file.
                    if (current == null)
                        parts.Add(current = new part { name = defaultName });
                    int[] corner = new int[f.Length - 1];
                    for (int i = 1; i < f.Length; i++)
                    {
                        int c;
                        if (!current.corners.TryGetValue(f[i], out c))
                        {
                            // Only the position and normal fields of a token are read; a token
                            // without a normal, like "4" or "4/2", gets a zero normal.
                            string[] ids = f[i].Split('/');
                            c = current.vertices.Count;
                            current.vertices.Add(v[index(ids[0], v.Count)]);
                            current.normals.Add(ids.Length > 2 && ids[2] != "" ? vn[index(ids[2], vn.Count)] : Vector3.zero);
                            current.corners[f[i]] = c;
                        }
                        corner[i - 1] = c;
                    }
                    // Triangulates as a fan from the first corner: a quad p, q, r, s gives
                    // triangles (p, q, r) and (p, r, s), and a face with n corners gives n − 2
                    // triangles.
                    for (int i = 1; i + 1 < corner.Length; i++)
                        current.triangles.AddRange(new[] { corner[0], corner[i], corner[i + 1] });
                }
            }
            List<objStruct> result = new List<objStruct>();
            foreach (part p in parts)
            {
                if (p.triangles.Count == 0)
                    continue;
                Mesh mesh = new Mesh();
                mesh.setIndex();
                mesh.vertices = p.vertices.ToArray();
                mesh.triangles = p.triangles.ToArray();
                Color[] colors = new Color[p.vertices.Count];
                for (int i = 0; i < colors.Length; i++)
                    colors[i] = Color.white;
                mesh.colors = colors;
                // Zero marks a corner that had no normal in the file, so one such corner makes the
                // whole mesh recalculate its normals instead of using the file's.
                if (p.normals.Contains(Vector3.zero))
                    mesh.RecalculateNormals();
                else
                    mesh.normals = p.normals.ToArray();
                mesh.name = p.name;
                result.Add(new objStruct { name = p.name, mesh = mesh });
            }
            return result;
        }
    }

    /// <summary>
    /// Writes every live object in world space to an OBJ file, one "o" a object.
    /// </summary>
    public static class ObjExporter
    {
        public static void MeshToFile(List<ObjectsManager.Objects> objects, string path)
        {
            StringBuilder sb = new StringBuilder();
            // OBJ indices are 1-based and count across the whole file, so each mesh's indices are
            // shifted by the vertices written before it: a first mesh of 8 vertices uses 1 to 8,
            // and the next starts at 9.
            int offset = 1;
            foreach (ObjectsManager.Objects o in objects)
            {
                if (o.deleted || o.go == null)
                    continue;
                Mesh mesh = o.go.GetComponent<MeshFilter>().sharedMesh;
                Transform t = o.go.transform;
                sb.Append("o ").Append(o.go.name).Append('\n');
                foreach (Vector3 p in mesh.vertices)
                {
                    Vector3 w = t.TransformPoint(p);
                    sb.Append(string.Format(CultureInfo.InvariantCulture, "v {0} {1} {2}\n", w.x, w.y, w.z));
                }
                foreach (Vector3 n in mesh.normals)
                {
                    // TransformDirection applies rotation only, while TransformPoint above also
                    // applies position and scale.
                    Vector3 w = t.TransformDirection(n);
                    sb.Append(string.Format(CultureInfo.InvariantCulture, "vn {0} {1} {2}\n", w.x, w.y, w.z));
                }
                // Faces use the "v//vn" form only when every vertex has a normal. The vertex
                // number doubles as the normal number because the vn lines follow the v lines in
                // the same order.
                bool normals = mesh.normals.Length == mesh.vertexCount;
                int[] tris = mesh.triangles;
                for (int i = 0; i < tris.Length; i += 3)
                {
                    sb.Append('f');
                    for (int k = 0; k < 3; k++)
                    {
                        int id = tris[i + k] + offset;
                        sb.Append(' ').Append(id);
                        if (normals)
                            sb.Append("//").Append(id);
                    }
                    sb.Append('\n');
                }
                offset += mesh.vertexCount;
            }
            File.WriteAllText(path, sb.ToString());
        }
    }

    /// <summary>
    /// Writes every live object in world space to a binary STL file.
    /// </summary>
    public static class StlExporter
    {
        public static void MeshToFile(List<ObjectsManager.Objects> objects, string path)
        {
            List<Vector3> corners = new List<Vector3>();
            foreach (ObjectsManager.Objects o in objects)
            {
                if (o.deleted || o.go == null)
                    continue;
                Mesh mesh = o.go.GetComponent<MeshFilter>().sharedMesh;
                Vector3[] verts = mesh.vertices;
                foreach (int i in mesh.triangles)
                    corners.Add(o.go.transform.TransformPoint(verts[i]));
            }
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                // Binary STL layout: an 80-byte header, here all zero, then a 32-bit triangle
                // count, then 50 bytes per triangle (12 little-endian floats and a 16-bit
                // attribute count). Two triangles make 80 + 4 + 100 = 184 bytes.
                w.Write(new byte[80]);
                w.Write((uint)(corners.Count / 3));
                for (int i = 0; i < corners.Count; i += 3)
                {
                    // The facet normal is the cross product of the two edges from the first
                    // corner, so it follows the triangle's winding; for a degenerate triangle,
                    // normalized returns the zero vector.
                    Vector3 n = Vector3.Cross(corners[i + 1] - corners[i], corners[i + 2] - corners[i]).normalized;
                    foreach (Vector3 p in new[] { n, corners[i], corners[i + 1], corners[i + 2] })
                    {
                        w.Write(p.x);
                        w.Write(p.y);
                        w.Write(p.z);
                    }
                    w.Write((ushort)0);
                }
            }
        }
    }
}
