/*
 * Keeps a mirrored copy of the selected object. mirrorAxes is -1 for none, or 0, 1 or 2 for x, y
 * or z. setUp creates the copy on layer 11, sharing the object's mesh and material. LateUpdate
 * then reflects the copy's position, scale and rotation each frame, for the selected object only.
 */
using UnityEngine;

public class Mirror : MonoBehaviour
{

    /// <summary>
    /// Indexed by mirrorAxes. Reflecting across the plane with that normal maps (2, 1, 3) to (-2,
    /// 1, 3) for axis 0.
    /// </summary>
    Vector3[] symetryDirs = { Vector3.right, Vector3.up, Vector3.forward };

    public ObjectsManager ObjectsManager;
    public static Mirror dis;
    public UI_ListBox mirrorList;
    void Start()
    {
        dis = this;
    }

    /// <summary>
    /// UI index 0 removes the mirror; indices 1 to 3 become axes 0 to 2. LateUpdate is called
    /// directly so the copy is placed in the same frame.
    /// </summary>
    public void mirrorObject(int axes)
    {
        var objects = ObjectsManager.objects;
        var index = ObjectsManager.currentSculpterIndex;
        var mirrorObj = objects[index];

        if (axes == 0)
        {
            mirrorObj.mirrorAxes = -1;
            Destroy(mirrorObj.mirror);
            mirrorObj.mirror = null;
            ObjectsManager.updateGround();
            return;
        }

        mirrorObj.mirrorAxes = axes - 1;
        setUp();
        LateUpdate();
    }

    public void setUp()
    {
        var objects = ObjectsManager.objects;
        var index = ObjectsManager.currentSculpterIndex;
        if(index < 0)
        {
            return;
        }
        var mirrorObject = objects[index];
        
        if (mirrorObject.mirrorAxes == -1)
        {
            return;
        }

        if(mirrorObject.mirror == null)
        {
            mirrorObject.mirror = new GameObject($"mirror of {index}");
            mirrorObject.mirror.layer = 11;
            mirrorObject.mirror.AddComponent<MeshRenderer>().material = mirrorObject.mat;
            // The copy uses the object's own Mesh instance, so sculpt edits appear on it without
            // copying vertices.
            mirrorObject.mirror.AddComponent<MeshFilter>().mesh = mirrorObject.go.GetComponent<MeshFilter>().mesh;
            ObjectsManager.updateGround();
        }
    }

    public void updateSelected()
    {
        var objects = ObjectsManager.objects;
        var index = ObjectsManager.currentSculpterIndex;
        if (index < 0)
        {
            return;
        }

        // Adding 1 turns the stored axis back into a list position, so -1 (none) selects entry 0.
        mirrorList.selctedIndex = objects[index].mirrorAxes + 1;
        mirrorList.updateVisual();
    }
    public void LateUpdate()
    {
        var i = ObjectsManager.currentSculpterIndex;
        if (i < 0)
            return;
        if (ObjectsManager.objects[i].mirrorAxes == -1 || ObjectsManager.objects[i].mirror == null)
            return;

        int axes = ObjectsManager.objects[i].mirrorAxes;

        var sculptObjT = ObjectsManager.objects[i].go.transform;
        var dir = symetryDirs[ObjectsManager.objects[i].mirrorAxes];
        var mirrorObj = ObjectsManager.objects[i].mirror;
        mirrorObj.transform.position = Vector3.Reflect(sculptObjT.position, dir);

        var scale = sculptObjT.localScale;

        // A negative scale on the chosen axis mirrors the geometry.
        if (axes == 0)
            scale.x *= -1;
        else if (axes == 1)
            scale.y *= -1;
        else if (axes == 2)
            scale.z *= -1;

        var oldRot = sculptObjT.localRotation;

        mirrorObj.transform.localScale = scale;
        mirrorObj.transform.localRotation = oldRot;

        // Reflecting rotation (x, y, z, w) across the plane x = 0 gives (x, -y, -z, w). Negating
        // all four components describes the same rotation, which gives the form used here, (-x, y,
        // z, -w); the same holds for the y and z cases.
        if (axes == 0)
            mirrorObj.transform.localRotation = new Quaternion(
                sculptObjT.localRotation.x * -1,
                sculptObjT.localRotation.y,
                sculptObjT.localRotation.z,
                sculptObjT.localRotation.w * -1
                );

        if (axes == 1)
            mirrorObj.transform.localRotation = new Quaternion(
                sculptObjT.localRotation.x,
                sculptObjT.localRotation.y * -1,
                sculptObjT.localRotation.z,
                sculptObjT.localRotation.w * -1
                );

        if (axes == 2)
            mirrorObj.transform.localRotation = new Quaternion(
                sculptObjT.localRotation.x,
                sculptObjT.localRotation.y,
                sculptObjT.localRotation.z * -1,
                sculptObjT.localRotation.w * -1
                );
    }
}
