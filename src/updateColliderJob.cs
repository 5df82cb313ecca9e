using UnityEngine;

/// <summary>
/// Hands the sculpted mesh to the collider.
/// </summary>
public class updateColliderJob : ThreadedJob
{
    public MeshCollider meshCollider;
    public Mesh Mesh;

    protected override void ThreadFunction()
    {
        meshCollider.sharedMesh = Mesh;
    }
}
