/*
 * Generates primitive meshes in code and passes each to wrap, which turns the vertex and triangle
 * arrays into a GameObject that is drawn and collided with through one shared mesh. Every shape is
 * built around its own origin, so position only moves the object.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the primitive objects: each a GameObject with a MeshFilter, MeshRenderer and MeshCollider,
/// its vertex colours set to the given colour.
/// </summary>
public static class Prims
{
    static GameObject wrap(string name, Vector3 position, Vector3[] vertices, int[] triangles, Material material, Color color)
    {
        GameObject go = new GameObject(name);
        go.transform.position = position;
        Mesh mesh = new Mesh();
        mesh.setIndex();
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        Color[] colors = new Color[vertices.Length];
        // color is a local copy, so forcing alpha to 1 leaves the caller's value alone while every
        // vertex comes out opaque.
        color.a = 1;
        for (int i = 0; i < colors.Length; i++)
            colors[i] = color;
        mesh.colors = colors;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        go.AddComponent<MeshFilter>().mesh = mesh;
        go.AddComponent<MeshRenderer>().sharedMaterial = material;
        go.AddComponent<MeshCollider>().sharedMesh = mesh;
        return go;
    }

    public static class IcoSphere
    {
        public static GameObject Create(Vector3 position, int recursionLevel, float radius, Material material, Color color)
        {
            List<Vector3> vertices = new List<Vector3>();
            Dictionary<long, int> middles = new Dictionary<long, int>();
            // t is the golden ratio, about 1.618. The points (±1, ±t, 0) and their cyclic swaps
            // are the twelve corners of a regular icosahedron, which the loop below pushes onto
            // the sphere.
            float t = (1f + Mathf.Sqrt(5f)) / 2f;
            Vector3[] corners = {
                new Vector3(-1, t, 0), new Vector3(1, t, 0), new Vector3(-1, -t, 0), new Vector3(1, -t, 0),
                new Vector3(0, -1, t), new Vector3(0, 1, t), new Vector3(0, -1, -t), new Vector3(0, 1, -t),
                new Vector3(t, 0, -1), new Vector3(t, 0, 1), new Vector3(-t, 0, -1), new Vector3(-t, 0, 1) };
            foreach (Vector3 c in corners)
                vertices.Add(c.normalized * radius);
            List<int> faces = new List<int> {
                0, 11, 5, 0, 5, 1, 0, 1, 7, 0, 7, 10, 0, 10, 11, 1, 5, 9, 5, 11, 4, 11, 10, 2, 10, 7, 6, 7, 1, 8,
                3, 9, 4, 3, 4, 2, 3, 2, 6, 3, 6, 8, 3, 8, 9, 4, 9, 5, 2, 4, 11, 6, 2, 10, 8, 6, 7, 9, 8, 1 };
            // Each level splits every triangle into four and shares edge midpoints between
            // neighbours: levels 0, 1 and 2 give 12, 42 and 162 vertices and 20, 80 and 320
            // triangles.
            for (int r = 0; r < recursionLevel; r++)
            {
                List<int> next = new List<int>();
                for (int i = 0; i < faces.Count; i += 3)
                {
                    int a = middle(faces[i], faces[i + 1], vertices, middles, radius);
                    int b = middle(faces[i + 1], faces[i + 2], vertices, middles, radius);
                    int c = middle(faces[i + 2], faces[i], vertices, middles, radius);
                    next.AddRange(new[] { faces[i], a, c, faces[i + 1], b, a, faces[i + 2], c, b, a, b, c });
                }
                faces = next;
            }
            return wrap("Sphere", position, vertices.ToArray(), faces.ToArray(), material, color);
        }

        static int middle(int p1, int p2, List<Vector3> vertices, Dictionary<long, int> middles, float radius)
        {
            // Ordering the pair puts the smaller index in the high 32 bits, so edges (5, 9) and
            // (9, 5) share one key and one midpoint.
            long key = ((long)Mathf.Min(p1, p2) << 32) + Mathf.Max(p1, p2);
            int index;
            if (middles.TryGetValue(key, out index))
                return index;
            // The midpoint of a chord lies inside the sphere, so it is normalized and scaled back
            // out to radius.
            vertices.Add(((vertices[p1] + vertices[p2]) / 2f).normalized * radius);
            middles[key] = vertices.Count - 1;
            return vertices.Count - 1;
        }
    }

    public static class Plane
    {
        public static GameObject Create(Vector3 position, float width, float length, int resX, int resZ, Material material, Color color)
        {
            Vector3[] vertices = new Vector3[resX * resZ];
            for (int z = 0; z < resZ; z++)
                for (int x = 0; x < resX; x++)
                    vertices[z * resX + x] = new Vector3((x / (resX - 1f) - 0.5f) * width, 0, (z / (resZ - 1f) - 0.5f) * length);
            List<int> triangles = new List<int>();
            for (int z = 0; z < resZ - 1; z++)
                for (int x = 0; x < resX - 1; x++)
                {
                    int i = z * resX + x;
                    // Each cell makes two triangles from its corner i, the next row at i + resX
                    // and the next column; their normals come out along +y, so the plane faces up.
                    triangles.AddRange(new[] { i, i + resX, i + resX + 1, i, i + resX + 1, i + 1 });
                }
            return wrap("Plane", position, vertices, triangles.ToArray(), material, color);
        }
    }

    public static class Cube
    {
        public static GameObject Create(Vector3 position, float size, Material material, Color color)
        {
            float h = size / 2f;
            Vector3[] vertices = {
                new Vector3(-h, -h, -h), new Vector3(h, -h, -h), new Vector3(h, h, -h), new Vector3(-h, h, -h),
                new Vector3(-h, -h, h), new Vector3(h, -h, h), new Vector3(h, h, h), new Vector3(-h, h, h) };
            // Two triangles per face, wound to face outward: 0, 2, 1 lies on the z = −h face and
            // its normal points along −z. The eight corners are shared between faces.
            int[] triangles = {
                0, 2, 1, 0, 3, 2, 1, 6, 5, 1, 2, 6, 5, 7, 4, 5, 6, 7,
                4, 3, 0, 4, 7, 3, 3, 6, 2, 3, 7, 6, 4, 1, 5, 4, 0, 1 };
            return wrap("Cube", position, vertices, triangles, material, color);
        }
    }

    public static class Torus
    {
        public static GameObject Create(Vector3 position, float radius, Material material, Color color)
        {
            // 48 steps around the ring and 24 around the tube give 1152 vertices and 2304
            // triangles; the tube radius is 0.3 of radius.
            int segments = 48, sides = 24;
            float tube = radius * 0.3f;
            Vector3[] vertices = new Vector3[segments * sides];
            for (int s = 0; s < segments; s++)
            {
                float a = s * 2f * Mathf.PI / segments;
                for (int j = 0; j < sides; j++)
                {
                    float b = j * 2f * Mathf.PI / sides;
                    float d = radius + tube * Mathf.Cos(b);
                    vertices[s * sides + j] = new Vector3(d * Mathf.Cos(a), tube * Mathf.Sin(b), d * Mathf.Sin(a));
                }
            }
            List<int> triangles = new List<int>();
            for (int s = 0; s < segments; s++)
                for (int j = 0; j < sides; j++)
                {
                    // The modulo wraps the last ring and side back to index 0, closing the surface
                    // without duplicate seam vertices: s = 47 joins ring 0.
                    int i0 = s * sides + j, i1 = (s + 1) % segments * sides + j;
                    int i2 = (s + 1) % segments * sides + (j + 1) % sides, i3 = s * sides + (j + 1) % sides;
                    triangles.AddRange(new[] { i0, i2, i1, i0, i3, i2 });
                }
            return wrap("Torus", position, vertices, triangles.ToArray(), material, color);
        }
    }

    public static class baseMesh
    {
        public static GameObject Create(Mesh mesh, Material material, Color color)
        {
            // Only positions and triangles carry over, with the object placed at the origin;
            // normals are recalculated and colours are replaced by color.
            return wrap(mesh.name, Vector3.zero, mesh.vertices, mesh.triangles, material, color);
        }
    }
}
