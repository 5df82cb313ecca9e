using UnityEngine;
/// <summary>
/// LookRot
/// Makes a transform point same as another transform
/// </summary>
public class lookRot : MonoBehaviour
{
    public bool lock_x;
    public bool lock_y;
    public bool lock_z;
    public GameObject axes;

    void LateUpdate()
    {
        // Copies the parent's world rotation each frame; the lock flags and axes are not read
        // here.
        transform.rotation = transform.parent.rotation;
    }
}
