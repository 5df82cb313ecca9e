using UnityEngine;

public static class MeshHelper
{
    /// <summary>
    /// A mesh's arrays, handed to and from a job that runs off the main thread.
    /// </summary>
    public class data
    {
        public Vector3[] vertices_;
        public Vector3[] normals_;
        public int[] triangles_;
        public Color[] colors_;
        public Vector2[] uv_;
        public Vector2[] uv1_;
        public Vector2[] uv2_;
    }
}
