/*
 * ThreadFunction builds the subdivided arrays in local lists and assigns dataout only as its last
 * step, so dataout is unchanged until the whole pass is done. With join set, Start blocks until
 * m_Thread ends.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Subdivides datain into dataout: each triangle into four, with one vertex shared by both
/// triangles of an edge at its midpoint; normals, colours and uvs are averaged onto it. With join
/// set, Start waits for the result.
/// </summary>
public class SubJob : ThreadedJob
{
    public MeshHelper.data datain;
    public MeshHelper.data dataout;
    public bool join;

    public override void Start()
    {
        base.Start();
        if (join)
            m_Thread.Join();
    }

    protected override void ThreadFunction()
    {
        MeshHelper.data d = datain;
        List<Vector3> vertices = new List<Vector3>(d.vertices_);
        // An attribute is carried only when its array length matches the vertex count. Otherwise
        // it is dropped, and dataout gets an empty array for it.
        List<Vector3> normals = has(d.normals_, d) ? new List<Vector3>(d.normals_) : null;
        List<Color> colors = has(d.colors_, d) ? new List<Color>(d.colors_) : null;
        List<Vector2> uv = has(d.uv_, d) ? new List<Vector2>(d.uv_) : null;
        List<Vector2> uv1 = has(d.uv1_, d) ? new List<Vector2>(d.uv1_) : null;
        List<Vector2> uv2 = has(d.uv2_, d) ? new List<Vector2>(d.uv2_) : null;
        Dictionary<long, int> middles = new Dictionary<long, int>();
        int[] tris = d.triangles_;
        int[] result = new int[tris.Length * 4];

        int middle(int a, int b)
        {
            // The smaller index goes in the high half and the larger, cast to uint, in the low
            // half. This gives one key per edge whichever way a triangle runs along it, so
            // neighbouring triangles share the midpoint.
            long key = ((long)Mathf.Min(a, b) << 32) | (uint)Mathf.Max(a, b);
            int index;
            if (middles.TryGetValue(key, out index))
                return index;
            index = vertices.Count;
            vertices.Add((vertices[a] + vertices[b]) / 2f);
            // Normals are renormalized after averaging, while colours and uvs are plain averages.
            // Positions are not moved, so the shape itself stays the same.
            if (normals != null) normals.Add(((normals[a] + normals[b]) / 2f).normalized);
            if (colors != null) colors.Add((colors[a] + colors[b]) / 2f);
            if (uv != null) uv.Add((uv[a] + uv[b]) / 2f);
            if (uv1 != null) uv1.Add((uv1[a] + uv1[b]) / 2f);
            if (uv2 != null) uv2.Add((uv2[a] + uv2[b]) / 2f);
            middles[key] = index;
            return index;
        }

        for (int i = 0; i < tris.Length; i += 3)
        {
            int v1 = tris[i], v2 = tris[i + 1], v3 = tris[i + 2];
            int a = middle(v1, v2), b = middle(v2, v3), c = middle(v3, v1);
            int[] four = { v1, a, c, v2, b, a, v3, c, b, a, b, c };
            // The triangle at i becomes four triangles at result[4i] to result[4i + 11]: the
            // second triangle (i = 3) fills 12 to 23.
            four.CopyTo(result, i * 4);
        }

        dataout = new MeshHelper.data
        {
            vertices_ = vertices.ToArray(),
            normals_ = normals != null ? normals.ToArray() : new Vector3[0],
            colors_ = colors != null ? colors.ToArray() : new Color[0],
            uv_ = uv != null ? uv.ToArray() : new Vector2[0],
            uv1_ = uv1 != null ? uv1.ToArray() : new Vector2[0],
            uv2_ = uv2 != null ? uv2.ToArray() : new Vector2[0],
            triangles_ = result
        };
    }

    static bool has<T>(T[] array, MeshHelper.data d)
    {
        return array != null && array.Length == d.vertices_.Length;
    }
}
