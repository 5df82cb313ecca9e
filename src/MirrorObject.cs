/*
 * Each LateUpdate, while its owner's slot is the current sculpting index, places this object as
 * the mirror image of owner across the axis chosen by that slot's mirrorAxes. It reflects
 * position, scale and rotation. Running in LateUpdate means it reads the owner after that frame's
 * Update calls.
 */
using UnityEngine;

public class MirrorObject : MonoBehaviour
{

    public ObjectsManager ObjectsManager;

    public GameObject owner;

    public int ownerIndex;

    public bool flipRotation;

    public int flipScale = -1;

    private void LateUpdate()
    {
        if (ObjectsManager.currentSculpterIndex != ownerIndex)
            return;

        Vector3[] dirs = new Vector3[] { Vector3.right, Vector3.up, Vector3.forward };
        // mirrorAxes 0, 1 or 2 selects x, y or z, and no other value indexes dirs.
        int horizPlane = ObjectsManager.objects[ownerIndex].mirrorAxes;
        Vector3 v = dirs[horizPlane];
        transform.position = Vector3.Reflect(owner.transform.position, v);
        // Reflect negates the component on the chosen axis. With mirrorAxes 0, a scale of (1,2,3)
        // becomes (-1,2,3).
        Vector3 scale = Vector3.Reflect(owner.transform.localScale, v);

        // flipScale negates one more component, and the default of -1 matches none of the cases.
        if (flipScale == 0)
            scale.x *= -1;
        if (flipScale == 1)
            scale.y *= -1;
        if (flipScale == 2)
            scale.z *= -1;

        transform.localScale = scale;
       
        // Negating w and the component on the mirrored axis mirrors the owner's rotation across
        // that axis, as the scale above is mirrored.
        Quaternion r = owner.transform.rotation;
        transform.rotation = new Quaternion(horizPlane == 0 ? -r.x : r.x, horizPlane == 1 ? -r.y : r.y, horizPlane == 2 ? -r.z : r.z, -r.w);

        
    }
}
