/*
 * Deforms, paints or masks the vertices of one mesh on a worker thread, driven by the last stroke
 * in strokes. ThreadFunction walks the first foundVertsCount entries of verticesIndexs. For each
 * vertex, its hitIndexs string names the brush samples that touched it, and each sample's alpha
 * and strength scale the change. selectedToolIndex picks the edit, while the painting, masking and
 * smoothing flags take precedence over it. Results are written in place into vertices and
 * meshColors, and done is set only after the loop ends, so those arrays are complete once done is
 * true.
 */
using System;
using System.Runtime;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SetVerticesJob : ThreadedJob
{
    public bool done;

    public Sculpter Sculpter;

    public Vector3[] vertices;
    public Vector3[] normals;
    public int[] triangles;
    /// <summary>
    /// Mesh indices of the vertices to edit; only the first foundVertsCount entries are read, and
    /// entry j lines up with hitIndexs[j], ap_[j] and strengths[j].
    /// </summary>
    public int[] verticesIndexs;

    /// <summary>
    /// Per found vertex and per brush sample: x and y feed the alpha lookup and, for tool 8, the
    /// distance from the sample centre (0.5, 0.5).
    /// </summary>
    public Sculpter.Vect2array[] ap_;
    /// <summary>
    /// Per found vertex and per brush sample; only x is read, as the strength fed to the alpha and
    /// falloff factors.
    /// </summary>
    public Sculpter.Vect2array[] strengths;


    public int foundVertsCount;
    public int[] foundVertsCountList;
    public float[] depths;
    public float minDepth;
    public float maxDepth;

    public List<Sculpter.stroke> strokes;
    public float strength;
    public bool isInvert;
    public bool moving;
    /// <summary>
    /// Positions copied at the start of each run; tools 3, 4 and 9 offset from this copy rather
    /// than from the current vertices, so a drag sets an absolute offset instead of adding up frame
    /// by frame.
    /// </summary>
    public Vector3[] oldVerts;
    public bool smoothing;
    /// <summary>
    /// count[z] is the number of triangles listed for vertex z, and indexs[z, f] is the offset of
    /// each one's first corner in triangles.
    /// </summary>
    public ObjectsManager.Objects.Nears nears;
    public float avgDepth;
    /// <summary>
    /// Multiplies the signed strength, so a negative value swaps push and pull.
    /// </summary>
    public float quickInvert;
    /// <summary>
    /// One string per found vertex made of two-digit decimal pairs, each an index into the stroke's
    /// per-sample arrays; "0312" names samples 3 and 12.
    /// </summary>
    public string[] hitIndexs;

    public Vector3 mainCamPos;
    public Quaternion mainCamRot;
    public Sculpter.FH[] firstHit;
    public Vector3 clickedPos;
    public Transform hitTransform;
    public int selectedToolIndex;
    public Vector3[] dirs;
    public Vector3 hitTransformPos;
    public Vector3 hitTransformScale;
    public Quaternion hitTransformRot;
    public brushSelection.BrushesAlphas BrushesAlphas;
    public Bezier bezier;

    public bool usingAlpha;
    public bool usingFalloff;
    public AnimationCurve ac;

    public bool painting;
    public bool masking;

    /// <summary>
    /// Per-vertex colors whose alpha weights every edit except masking, and also the smoothing
    /// amount, so a vertex with alpha 0 stays where it is.
    /// </summary>
    public Color[] meshColors;
    /// <summary>
    /// When set, each found vertex is first restored from oldVerts before this run's edits.
    /// </summary>
    public bool resetVertices;
    public Color paintColor;

    /// <summary>
    /// Parses ASCII digits by shifting the total one decimal place per character; "42" gives 4 * 10
    /// + 2 = 42. Characters are not checked, so only digit strings give meaningful values.
    /// </summary>
    int stoi(string str)
    {
        int k = 0;
        for (int i = 0; i < str.Length; i++)
        {
            k *= 10;
            k += str[i] - 48;
        }
        return k;
    }

    // Do your threaded task. DON'T use the Unity API here
    protected override void ThreadFunction()
    {
        Sculpter.stroke stroke = strokes[strokes.Count - 1];
        // Signed step for this run: strength 0.5, isInvert false and quickInvert 1 give 0.5 * -1 /
        // 10 * 1 = -0.05, so s is -1 and strength__ is 0.05.
        float strength_ = strength * (isInvert ? 1 : -1) / 10 * quickInvert;

        float s = strength_ > 0 ? 1 : -1;
        float strength__ = Mathf.Abs(strength_);
        Vector3[] verts_ = new Vector3[] { };

        verts_ = (Vector3[])oldVerts.Clone();

        Quaternion rot_ = Quaternion.Inverse(hitTransformRot);
        // Rotates brush directions into the mesh's local space by the inverse hit rotation; this
        // overwrites the stroke's own arrays.
        for (int i = 0; i < stroke.brushForward.Length; i++)
        {
            stroke.brushForward[i] = rot_ * stroke.brushForward[i];
        }

        bool backFaceCullingTemp = Sculpter.backFaceCulling;

        for (int j = 0; j < foundVertsCount; j++)
        {
            int z = verticesIndexs[j];

            if (resetVertices)
                vertices[z] = verts_[z];
            // Two characters per sample index, so a trailing odd character is skipped.
            int c = hitIndexs[j].Length / 2;
            for (int k = 0; k < c; k++)
            {
                int a = (hitIndexs[j][k * 2] - 48) * 10 + (hitIndexs[j][k * 2 + 1] - 48);
                float alpha__ = 1f;

                if (selectedToolIndex == 8)
                {
                    // The curve is sampled at 1 minus twice the sample's distance from the centre:
                    // (0.5, 0.5) reads the curve at 1, (1, 0.5) at 0. The result is negated.
                    alpha__ = strengths[j].Vect[a].x * -1f * ac.Evaluate(1f - (new Vector2(ap_[j].Vect[a].x, ap_[j].Vect[a].y) - Vector2.one / 2f).magnitude * 2f);
                }
                else
                {
                    if (usingAlpha)
                    {
                        alpha__ *= BrushesAlphas.getValue(ap_[j].Vect[a].x, ap_[j].Vect[a].y) * strengths[j].Vect[a].x;
                    }
                    if (usingFalloff)
                    {
                        alpha__ *= Falloffs.getFalloff(strengths[j].Vect[a].x);
                    }
                }

                Color secondColor = meshColors[z];
                // Outside masking, the vertex alpha scales the effect, so alpha acts as a mask.
                if (!masking)
                    alpha__ *= secondColor.a;

                if (painting || masking)
                {
                    Color firstColor = paintColor;
                    Color newColor = secondColor;
                    if (!masking)
                    {
                        // Painting keeps the vertex's current alpha, so it never changes the mask.
                        firstColor.a = newColor.a;
                        meshColors[z] = Color.Lerp(secondColor, firstColor, alpha__ * strength);
                    }
                    else
                    {
                        if (selectedToolIndex == 8)
                            alpha__ *= -1;
                        // Masking moves only alpha, by half the weighted strength, clamped to
                        // 0..1; tool 8 flips the direction.
                        newColor.a = Mathf.Clamp01(newColor.a + alpha__ * s * strength * 0.5f);
                        meshColors[z] = newColor;
                    }

                }
                else if (!smoothing && selectedToolIndex != 7)
                {
                    if (selectedToolIndex == 0 || selectedToolIndex == 8)
                    {
                        // After the first sample (k == 0) the result is saved to verts_, so tools
                        // that later read verts_ start from the moved position.
                        vertices[z] += stroke.brushForward[a] * strength_ * alpha__;
                        if (k == 0)
                            verts_[z] = vertices[z];

                    }
                    else if (selectedToolIndex == 1)
                    {
                        // Tool 1 measures the vertex in brush space: oClen is the sideways
                        // distance within the brush plane, oBlen the full distance, and oAlen the
                        // depth along the brush axis by Pythagoras; rounding can make oClen exceed
                        // oBlen, giving NaN.
                        Vector3 brushPosition = stroke.brushPosition[a];
                        Quaternion brushRot = Quaternion.Inverse(rot_ * stroke.brushRotation[a]);
                        Vector2 oA = brushRot * brushPosition;
                        Vector2 oB = brushRot * vertices[z];
                        float oClen = Vector2.Distance(oA, oB);
                        float oBlen = Vector3.Distance(brushPosition, vertices[z]);
                        float oAlen = Mathf.Sqrt(oBlen * oBlen - oClen * oClen);
                        bool oIsNaN = float.IsNaN(oAlen);
                        Vector3 ovect = vertices[z] + stroke.brushForward[a] * oAlen;
                        float distA = Vector3.Distance(brushPosition, ovect);
                        float distB = Vector3.Distance(brushPosition, vertices[z]);
                        // Stepping by oAlen along brushForward and comparing distances to the
                        // brush tells which side of the brush plane the vertex lies on.
                        float dist = distA > distB ? -1 : 1;


                        if (!oIsNaN)
                        {
                            if (!isInvert)
                            {
                                if (dist < 0)
                                {
                                    // Only vertices on the side matching isInvert are pushed by
                                    // ten times their depth and then replaced by their neighbour
                                    // average.
                                    vertices[z] += stroke.brushForward[a] * oAlen * 10 * strength_;
                                    Vector3 nearPos = vertices[z];
                                    int nearCount = 1;
                                    // Corners shared by several triangles are counted once per
                                    // triangle, so they weigh more; a vertex in two triangles
                                    // averages itself with four corner entries, giving nearCount
                                    // 5.
                                    for (int f = 0; f < nears.count[z]; f++)
                                    {
                                        for (int g = 0; g < 3; g++)
                                        {
                                            int l = triangles[nears.indexs[z, f] + g];
                                            if (l != z)
                                            {
                                                nearPos += vertices[l];
                                                nearCount += 1;
                                            }
                                        }
                                    }
                                    nearPos /= nearCount;
                                    float power_ = 1f;

                                    // With power_ at 1, Lerp returns nearPos, so the vertex is set
                                    // to the average.
                                    vertices[z] = Vector3.Lerp(vertices[z], nearPos, power_);
                                }
                            }
                            else
                            {
                                if (dist > 0)
                                {
                                    vertices[z] += stroke.brushForward[a] * oAlen * 10 * strength_;
                                    Vector3 nearPos = vertices[z];
                                    int nearCount = 1;
                                    for (int f = 0; f < nears.count[z]; f++)
                                    {
                                        for (int g = 0; g < 3; g++)
                                        {
                                            int l = triangles[nears.indexs[z, f] + g];
                                            if (l != z)
                                            {
                                                nearPos += vertices[l];
                                                nearCount += 1;
                                            }
                                        }
                                    }
                                    nearPos /= nearCount;
                                    float power_ = 1f;

                                    vertices[z] = Vector3.Lerp(vertices[z], nearPos, power_);
                                }
                            }
                        }

                        // Applied for every sample regardless of the side test above.
                        vertices[z] += stroke.brushForward[a] * alpha__ * strength_;

                    }
                    else if (selectedToolIndex == 2)
                    {
                        // Moves the vertex against its normal; a negative strength_ moves it along
                        // the normal.
                        vertices[z] += (-normals[z] * strength_ * alpha__);
                    }
                    else if (selectedToolIndex == 3)
                    {
                        moving = true;

                        // Drag offset from the click, turned by the camera rotation and into local
                        // space, scaled down by 100; samples other than 0 mirror the x component.
                        Vector3 a0 = rot_ * (mainCamRot * (Inputs.positon - clickedPos)) / 100;
                        a0.x *= (a == 0 ? 1 : -1);
                        vertices[z] = (verts_[z] + (a0 * alpha__ * strength));

                        if (k == 0)
                        {
                            verts_[z] = vertices[z];
                        }
                    }
                    else if (selectedToolIndex == 4)
                    {
                        moving = true;

                        // Only horizontal drag counts: its sign sets the direction and the
                        // camera-rotated length sets the distance along dirs[a].
                        Vector2 v = Inputs.positon - clickedPos;
                        v.y = 0f;
                        float sign_ = Mathf.Sign(v.x + v.y);
                        Vector3 orientation = rot_ * dirs[a] * (mainCamRot * (Vector3)v / 100).magnitude * sign_;
                        vertices[z] =  verts_[z] + (orientation * alpha__);

                        if (k == 0)
                            verts_[z] = vertices[z];

                    }
                    else if (selectedToolIndex == 5 || selectedToolIndex == 6)
                    {
                        // Same depth measure as tool 1, taken against the first hit's point,
                        // rotation and normal.
                        Vector3 oA = firstHit[a].pointLocal;
                        Quaternion brushRot = Quaternion.Inverse(rot_ * firstHit[a].brushRot);
                        Vector2 oA__ = brushRot * oA;
                        Vector2 oB = brushRot * vertices[z];
                        float oClen = Vector2.Distance(oA__, oB);
                        float oBlen = Vector3.Distance(oA, vertices[z]);
                        float oAlen = Mathf.Sqrt(oBlen * oBlen - oClen * oClen);
                        if (!float.IsNaN(oAlen))
                        {
                            Vector3 ovect = vertices[z] + rot_ * firstHit[a].normal.normalized * oAlen;
                            float distA = Vector3.Distance(oA, ovect);
                            float distB = Vector3.Distance(oA, vertices[z]);
                            if (distA != distB)
                            {

                                float dist = distA > distB ? -1 : 1;
                                // Tool 5 skips vertices with dist == 1, so it moves only those on
                                // one side of the plane.
                                if (!(selectedToolIndex == 5 && dist == 1))
                                {
                                    // Both branches move the vertex toward the hit plane by a
                                    // fraction of its depth; alpha 1 and strength__ 0.05 give 0.5,
                                    // halfway.
                                    vertices[z] = vertices[z] + rot_ * ((firstHit[a].normal.normalized * oAlen * dist) * alpha__ * strength__ * 10);
                                }
                            }
                        }
                    }
                    else if (selectedToolIndex == 9)
                    {
                        moving = true;
                        int tempDepth = a == 0 ? 1 : -1;
                        float a0 = ((Inputs.positon.x - clickedPos.x) * tempDepth);
                        Vector3 hc = verts_[z] - firstHit[a].pointLocal;
                        // Rotates the saved position about the first hit point, using Euler angles
                        // taken from the local normal scaled by the horizontal drag and alpha.
                        hc = Quaternion.Euler(rot_ * firstHit[a].normal.normalized * a0 * alpha__) * hc;
                        Vector3 n = hc + firstHit[a].pointLocal;
                        vertices[z] = n;

                        if (k == 0)
                            verts_[z] = vertices[z];
                    }
                }
                else
                {
                    // Smoothing pulls the vertex toward its neighbour average, weighted as in tool
                    // 1.
                    Vector3 nearPos2 = vertices[z];
                    int nearCount2 = 1;
                    for (int f = 0; f < nears.count[z]; f++)
                    {
                        for (int g = 0; g < 3; g++)
                        {
                            int l = triangles[nears.indexs[z, f] + g];
                            if (l != z)
                            {
                                nearPos2 += vertices[l];
                                nearCount2 += 1;
                            }
                        }
                    }
                    nearPos2 /= nearCount2;
                    // Vector3.Lerp clamps its factor to 0..1, so strength above 1 still stops at
                    // the average.
                    float power_ = 1f * strength * meshColors[z].a;
                    vertices[z] = Vector3.Lerp(vertices[z], nearPos2, power_);
                }

            }

        }
        // Set only after every found vertex has been processed.
        done = true;
    }
}
