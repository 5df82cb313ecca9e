using UnityEngine;

/// <summary>
/// Draws its object's mesh as a wireframe while enabled; Cam.setWireFrame switches it.
/// </summary>
public class wireframe : MonoBehaviour
{
}
