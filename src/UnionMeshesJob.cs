using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Remeshes by merging the vertices that fall in the same cell of a grid threeshold wide (cells
/// centred on its multiples): each
/// cell's vertices become one at their mean, with their mean normal and colour, and triangles that
/// lose a corner that way are dropped.
/// </summary>
public class UnionMeshesJob : ThreadedJob
{
    public Vector3[] verts;
    public Vector3[] norms;
    public int[] tris;
    public Color[] cols;
    public float threeshold;

    public Vector3[] verts_res;
    public Vector3[] norms_res;
    public int[] tris_res;
    public Color[] cols_res;

    public Vector3 postion1;
    public g3.DMesh3 startMesh;

    protected override void ThreadFunction()
    {
        float cell = threeshold > 0 ? threeshold : 0.0001f;
        Dictionary<Vector3Int, int> cells = new Dictionary<Vector3Int, int>();
        int[] map = new int[verts.Length];
        List<Vector3> v = new List<Vector3>();
        List<Vector3> n = new List<Vector3>();
        List<Color> c = new List<Color>();
        List<int> count = new List<int>();
        for (int i = 0; i < verts.Length; i++)
        {
            Vector3Int key = new Vector3Int(Mathf.RoundToInt(verts[i].x / cell), Mathf.RoundToInt(verts[i].y / cell), Mathf.RoundToInt(verts[i].z / cell));
            int index;
            if (!cells.TryGetValue(key, out index))
            {
                index = v.Count;
                cells[key] = index;
                v.Add(Vector3.zero);
                n.Add(Vector3.zero);
                c.Add(new Color(0, 0, 0, 0));
                count.Add(0);
            }
            map[i] = index;
            v[index] += verts[i];
            if (norms != null && i < norms.Length) n[index] += norms[i];
            if (cols != null && i < cols.Length) c[index] += cols[i];
            count[index]++;
        }
        for (int i = 0; i < v.Count; i++)
        {
            v[i] /= count[i];
            n[i] = n[i].normalized;
            c[i] = cols != null && cols.Length == verts.Length ? c[i] / count[i] : Color.white;
        }
        List<int> t = new List<int>();
        for (int i = 0; i < tris.Length; i += 3)
        {
            int a = map[tris[i]], b = map[tris[i + 1]], d = map[tris[i + 2]];
            if (a != b && b != d && a != d)
                t.AddRange(new[] { a, b, d });
        }
        verts_res = v.ToArray();
        norms_res = n.ToArray();
        cols_res = c.ToArray();
        tris_res = t.ToArray();
    }
}
