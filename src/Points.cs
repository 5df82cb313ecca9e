/*
 * Every half second LateUpdate fills poses with 20 random screen positions; t starts at 10, so the
 * first frame fills them too. OnPostRender draws circleTexture into a 10 by 10 rect with the main
 * camera's matrices, pushed and popped around the draw.
 */
using UnityEngine;

public class Points : MonoBehaviour
{

    Vector2[] poses = new Vector2[0];
    float t = 10;
    public Texture2D circleTexture;

    void LateUpdate()
    {
        t += Time.deltaTime;
        if (t > 0.5f)
        {
            t = 0;
            poses = new Vector2[20];
            for (int i = 0; i < poses.Length; i++)
            {
                poses[i] = new Vector2(
                    Random.Range(0,Screen.width),
                    Random.Range(0,Screen.height)
                    );
            }
        }
    }

    void OnPostRender()
    {
        GL.PushMatrix();
        GL.LoadProjectionMatrix(Camera.main.projectionMatrix);
        GL.modelview = Camera.main.worldToCameraMatrix;

        Graphics.DrawTexture(new Rect(0, 0, 10, 10), circleTexture);

        GL.PopMatrix();
    }
}
