using UnityEngine;

/// <summary>
/// Finds the vertices inside the brush of each hit. Each found vertex is listed once in foundVerts,
/// with the two-digit numbers of the hits that touch it in hitIndexs, its place in each brush's
/// square (0..1) in ap__, and in strengths 1 at the brush centre falling to 0 at its rim.
/// </summary>
public class GetVerticesJob : ThreadedJob
{
    public bool resetVerts;
    public Vector3[] oldverts;
    public int startingIndex;
    public int endingIndex;
    public int[] foundVerts;
    public Sculpter.Vect2array[] ap__;
    public Sculpter.Vect2array[] strengths;
    public string[] hitIndexs;
    public Vector3[] vertices;
    public Vector3[] normals;
    public int HitsCount;
    public Vector3[] brushPosition;
    public Vector3[] lastbrushPosition;
    public float brushRadius;
    public Quaternion[] reversed;
    public Vector3 hitTransformPos;
    public Quaternion hitTransformRot;
    public Vector3 hitTransformScale;
    public Sculpter Sculpter;
    /// <summary>
    /// The found vertices' mean normal and mean position, in world space.
    /// </summary>
    public Vector3[] normalsAvrage = new Vector3[2];

    protected override void ThreadFunction()
    {
        int found = 0;
        Vector3 normalSum = Vector3.zero;
        Vector3 positionSum = Vector3.zero;
        Vector3 camForward = Sculpter.mainCamforward;
        for (int i = startingIndex; i < endingIndex; i++)
        {
            Vector3 local = resetVerts && oldverts != null ? oldverts[i] : vertices[i];
            Vector3 world = hitTransformPos + hitTransformRot * Vector3.Scale(hitTransformScale, local);
            Vector3 normal = i < normals.Length ? hitTransformRot * normals[i] : Vector3.zero;
            if (Sculpter.backFaceCulling && Vector3.Dot(normal, camForward) > 0)
                continue;
            string hits = "";
            Vector2[] places = null;
            Vector2[] strength = null;
            for (int h = 0; h < HitsCount && h < 100; h++)
            {
                Vector3 offset = world - brushPosition[h];
                float distance = offset.magnitude;
                if (distance > brushRadius)
                    continue;
                if (places == null)
                {
                    places = new Vector2[HitsCount];
                    strength = new Vector2[HitsCount];
                }
                Vector3 inBrush = reversed[h] * offset / brushRadius;
                places[h] = new Vector2(inBrush.x / 2f + 0.5f, inBrush.y / 2f + 0.5f);
                strength[h] = new Vector2(1f - distance / brushRadius, distance);
                hits += h.ToString("00");
            }
            if (places == null)
                continue;
            foundVerts[found] = i;
            hitIndexs[found] = hits;
            ap__[found] = new Sculpter.Vect2array { Vect = places };
            strengths[found] = new Sculpter.Vect2array { Vect = strength };
            normalSum += normal;
            positionSum += world;
            found++;
        }
        Sculpter.foundVertsCount = found;
        normalsAvrage = new Vector3[] { normalSum.normalized, found > 0 ? positionSum / found : Vector3.zero };
    }
}
