/*
 * Builds a tapered tube mesh between two sphere objects, then reshapes it as they move. Start
 * creates a fresh mesh with a fixed layout: a bottom cap, a top cap, paired top/bottom side
 * vertices, and one repeated pair that closes the seam. Start also writes the triangle indices
 * over that layout. UpdateTubes later rewrites only the vertex positions in the same layout, from
 * the spheres' positions and scales, and moves and orients the object so its local Y axis runs
 * from the first sphere to the second. LateUpdate calls it while either sphere is in the first two
 * hitSpheres entries and the left button is held, or every frame once UpdateTubes has run before
 * Start assigned the filter.
 */
using System;
using UnityEngine;

public class Cylender : MonoBehaviour {
    public float radius = 1f;

    public float pointsCount = 10;
    public float height = 1f;
    public float bottomRadius = 0.25f;
    public float topRadius = 0.05f;
    /// <summary>
    /// Number of segments around the circumference. Every index offset in Start and UpdateTubes is
    /// derived from it, so it must not change after Start has sized the arrays.
    /// </summary>
    public int nbSides = 18;
    public Vector3 dir, startPoint, endPoint;
    public GameObject sph1, sph2;
    MeshFilter filter;
    /// <summary>
    /// Sphere records whose Object fields supply sph1 and sph2 on each UpdateTubes call; LateUpdate
    /// compares them against ZSpheres.hitSpheres.
    /// </summary>
    public ZSpheres.Sph sph1_, sph2_;
    public ZSpheres ZSpheres;
    /// <summary>
    /// Set when UpdateTubes runs before Start has assigned filter. It is never cleared here, so
    /// from then on LateUpdate rebuilds the tube every frame.
    /// </summary>
    bool updateLater;


    // Use this for initialization
    void Start () {
         filter = gameObject.GetComponent<MeshFilter>();
        filter.mesh = new Mesh();

        Mesh m = filter.mesh;
        m.Clear();

        int nbTriangles = 1;

        // Each cap has one centre vertex plus nbSides rim vertices.
        int nbVerticesCap = nbSides + 1;

        // bottom + top + sides
        Vector3[] vertices = new Vector3[nbVerticesCap + nbVerticesCap + nbSides * nbTriangles * 2 + 2];
        // The array holds 4 * nbSides + 4 vertices. With nbSides = 18 that is 76: bottom centre 0
        // and rim 1..18, top centre 19 and rim 20..37, side pairs 38..73 (top at even, bottom at
        // odd), and 74..75 repeating the first side pair.
        int vert = 0;
        float _2pi = Mathf.PI * 2f;

        // Bottom cap
        vertices[vert++] = new Vector3(0f, 0f, 0f);
        // Rim angles run from 1/nbSides of a turn up to a full turn, so rim vertex nbSides lands
        // where angle 0 would.
        while (vert <= nbSides) {
            float rad = (float)vert / nbSides * _2pi;
            vertices[vert] = new Vector3(Mathf.Cos(rad) * bottomRadius, 0f, Mathf.Sin(rad) * bottomRadius);
            vert++;
        }

        // Top cap
        vertices[vert++] = new Vector3(0f, height, 0f);
        while (vert <= nbSides * 2 + 1) {
            // Subtracting nbSides + 1 maps top rim indices back to 1..nbSides, so they share the
            // bottom rim's angles.
            float rad = (float)(vert - nbSides - 1) / nbSides * _2pi;
            vertices[vert] = new Vector3(Mathf.Cos(rad) * topRadius, height, Mathf.Sin(rad) * topRadius);
            vert++;
        }

        int v = 0;
        // Side vertices are kept separate from the caps so they can carry radial normals. The loop
        // stops at Length - 4 = 4 * nbSides, giving nbSides pairs with v from 0 to nbSides - 1.
        while (vert <= vertices.Length - 4) {
            float rad = (float)v / nbSides * _2pi;
            vertices[vert] = new Vector3(Mathf.Cos(rad) * topRadius, height, Mathf.Sin(rad) * topRadius);
            vertices[vert + 1] = new Vector3(Mathf.Cos(rad) * bottomRadius, 0, Mathf.Sin(rad) * bottomRadius);
            vert += 2;
            v++;
        }
        // The last pair repeats the first side pair at angle 0, so the final quad closes the ring
        // without wrapping its indices.
        vertices[vert] = vertices[nbSides * 2 + 2];
        vertices[vert + 1] = vertices[nbSides * 2 + 3];
        // normals
        Vector3[] normales = new Vector3[vertices.Length];
        vert = 0;

        // bottom cap
        while (vert <= nbSides) 
            normales[vert++] = Vector3.down;


        // Vue du dessus
        while (vert <= nbSides * 2 + 1) 
            normales[vert++] = Vector3.up;


        v = 0;
        while (vert <= vertices.Length - 4) {
            float rad = (float)v / nbSides * _2pi;
            float cos = Mathf.Cos(rad);
            float sin = Mathf.Sin(rad);

            // Side normals point straight out from the axis in the XZ plane, ignoring the taper;
            // both vertices of a pair share one.
            normales[vert] = new Vector3(cos, 0f, sin);
            normales[vert + 1] = normales[vert];

            vert += 2;
            v++;
        }
        // Copie du premier rectangle pour fermer le cercle
        normales[vert] = normales[nbSides * 2 + 2];
        normales[vert + 1] = normales[nbSides * 2 + 3];

        // Triangles
        int nbFace = nbSides * nbTriangles;
        // This counts 4 * nbSides triangles: nbSides bottom, nbSides top and 2 * nbSides side. The
        // array gets 3 more indices because the top fan emits nbSides + 1 triangles. With nbSides
        // = 18 that is 73 triangles and 219 indices.
        int nbTriangleFaces = nbFace + nbFace + nbSides * 2;
        int[] triangles = new int[nbTriangleFaces * 3 + 3];

        // Triangles de cerle au dessous
        int t = 0;
        int tri = 0;
        // Fan of nbSides - 1 triangles from the bottom centre across consecutive rim vertices; the
        // single triangle after it joins rim vertex nbSides back to vertex 1.
        while (t < nbSides - 1) {
            triangles[tri + 0] = 0;
            triangles[tri + 1] = t + 1;
            triangles[tri + 2] = t + 2;
            t++;
            tri += 3;
        }
        // triangle de cercle au niveau 0 => de l'axe du cercle le premier trianle et de 
        // fin de cerle jusqu'au debut
        triangles[tri + 0] = 0;
        triangles[tri + 1] = t + 1;
        triangles[tri + 2] = 1;
        t++;
        tri += 3;

        // top
        while (t < nbSides * 2) {
            // t runs from nbSides to 2 * nbSides - 1. Each triangle uses indices t + 1 and t + 2
            // plus the top centre nbVerticesCap, listed in reverse order compared with the bottom
            // fan.
            triangles[tri + 0] = t + 2;
            triangles[tri + 1] = t + 1;
            triangles[tri + 2] = nbVerticesCap;
            t++;
            tri += 3;
        }
        // triangles dernier cercle qui itige le premier ....
        triangles[tri + 0] = nbVerticesCap + 1;
        triangles[tri + 1] = t + 1;
        triangles[tri + 2] = nbVerticesCap;
        t++;
        tri += 3;
        // Advances t to 2 * nbSides + 2, the first side vertex, so the side loop can use t
        // directly as a vertex index.
        t++;

        // cotés
        while (t <= nbTriangleFaces) {
            // When t reaches nbTriangleFaces the last quad closes the side.
            if (t == nbTriangleFaces) {
                triangles[tri + 0] = t + 2;
                triangles[tri + 1] = t + 1;
                triangles[tri + 2] = t + 0;
                t++;
                tri += 3;
                triangles[tri + 0] = t + 1;
                triangles[tri + 1] = t + 2;
                triangles[tri + 2] = t + 0;
                t++;
                tri += 3;
                break;
            }
            else {
                // Each pass covers one quad (top t, bottom t + 1, next top t + 2, next bottom t +
                // 3) as two triangles and advances t by 2. With nbSides = 18 this branch runs for
                // t = 38, 40, ... 70, and the branch above handles t = 72, whose quad uses the
                // repeated pair 74 and 75.
                triangles[tri + 0] = t + 2;
                triangles[tri + 1] = t + 1;
                triangles[tri + 2] = t + 0;
                t++;
                tri += 3;
                triangles[tri + 0] = t + 1;
                triangles[tri + 1] = t + 2;
                triangles[tri + 2] = t + 0;
                t++;
                tri += 3;
            }
        }

        // Attribution à notre maillage
        m.vertices = vertices;
        m.normals = normales;
        m.triangles = triangles;
        m.RecalculateBounds();
      
    }

    private void LateUpdate() 
    {
        if (!updateLater)
        {
            // The tube is rebuilt only while one of its two spheres is in the first two hitSpheres
            // entries and the left mouse button is held.
            if (ZSpheres.hitSpheres[0] == sph2_ || ZSpheres.hitSpheres[0] == sph1_ ||
                ZSpheres.hitSpheres[1] == sph2_ || ZSpheres.hitSpheres[1] == sph1_)
            {
                if (!Input.GetMouseButton(0))
                    return;
            }
            else {
                return;
            }
        }
        UpdateTubes();
    }

    public void UpdateTubes() {
        // Get the mesh out
        if (filter == null)
        {
            // filter is assigned in Start; a call before that is deferred to LateUpdate through
            // updateLater.
            updateLater = true;
            return;
        }

        sph1 = sph1_.Object;
        sph2 = sph2_.Object;

        // If both spheres are gone, the tube destroys its own GameObject; if only one is gone, the
        // mesh is left unchanged.
        if (sph1 == null && sph2 == null)
        {
            // dynamically destryoing collapsed edge
            Destroy(gameObject);
            return;
        }
        else if (sph1 == null || sph2 == null)
        {
            return; // since owner has been destryed, dont make sense to draw edge.
        }



        // Set top and bottom radius here
        Vector3 dif = sph2.transform.position - sph1.transform.position;
        // dist_magnitude is a fixed 2, so r - r / 2 halves the radius. For localScale.x 2: 2 / 2 =
        // 1, halved to 0.5, times 1.5 gives 0.75. That is how far pos sits from the sphere centre
        // along the line; the ring radius then becomes 0.85 once 0.1 is added.
        float dist_magnitude = 2;

        this.bottomRadius = sph1.transform.localScale.x / 2;
        bottomRadius = bottomRadius - bottomRadius / dist_magnitude;

        float multiply = 1.5f; // multipling facto
        bottomRadius = bottomRadius * multiply;


        Vector3 pos = sph1.transform.position + (dif.normalized * bottomRadius);
        bottomRadius += 0.1f;
        this.transform.position = pos;
        // Pointing transform.up along the sphere-to-sphere direction makes the mesh's local Y
        // axis, along which height is measured, run from sph1 toward sph2.
        this.transform.up = dif;
        

        this.topRadius = sph2.transform.localScale.x / 2;
        topRadius = topRadius - topRadius / dist_magnitude ;

        topRadius = topRadius * multiply;
        Vector3 pos_ = sph2.transform.position - (dif.normalized * topRadius);
        topRadius += 0.1f;
        // Height is the gap between the two offset points. Two scale-2 spheres 10 apart give 10 -
        // 0.75 - 0.75 = 8.5.
        this.height = Vector3.Distance(pos, pos_);


        // taken from Start()

        Vector3 [] vertices = filter.mesh.vertices;
        // bottom + top + sides
        int vert = 0;
        // The existing vertex array is read back so its length, fixed by Start, is kept. Start's
        // index layout is rewritten in place and assigned back, because Mesh.vertices returns a
        // copy.
        float _2pi = Mathf.PI * 2f;

        // Bottom cap
        vertices[vert++] = new Vector3(0f, 0f, 0f);
        while (vert <= nbSides) {
            float rad = (float)vert / nbSides * _2pi;
            vertices[vert] = new Vector3(Mathf.Cos(rad) * bottomRadius, 0f, Mathf.Sin(rad) * bottomRadius);
            vert++;
        }

        // Top cap
        vertices[vert++] = new Vector3(0f, height, 0f);
        while (vert <= nbSides * 2 + 1) {
            float rad = (float)(vert - nbSides - 1) / nbSides * _2pi;
            vertices[vert] = new Vector3(Mathf.Cos(rad) * topRadius, height, Mathf.Sin(rad) * topRadius);
            vert++;
        }

        int v = 0;
        while (vert <= vertices.Length - 4) {
            float rad = (float)v / nbSides * _2pi;
            vertices[vert] = new Vector3(Mathf.Cos(rad) * topRadius, height, Mathf.Sin(rad) * topRadius);
            vertices[vert + 1] = new Vector3(Mathf.Cos(rad) * bottomRadius, 0, Mathf.Sin(rad) * bottomRadius);
            vert += 2;
            v++;
        }
        vertices[vert] = vertices[nbSides * 2 + 2];
        vertices[vert + 1] = vertices[nbSides * 2 + 3];
        filter.mesh.vertices = vertices;
        // The triangles are unchanged, so normals are recalculated from them here instead of
        // rebuilding the radial ones set in Start.
        filter.mesh.RecalculateNormals();
        filter.mesh.RecalculateBounds();
    }
}
