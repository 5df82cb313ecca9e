using UnityEngine;

/// <summary>
/// The spheres that tubes (Cylender) run between; holdin is true while one is being dragged.
/// </summary>
public class ZSpheres : MonoBehaviour
{
    public static bool holdin;

    [System.Serializable]
    public class Sph
    {
        public GameObject Object;
    }

    public Sph[] hitSpheres = new Sph[2];
}
