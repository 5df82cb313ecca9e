/*
 * Draws a thumbnail for each falloff curve set in the inspector, lets the user pick one by tapping
 * it, and gives other code the picked curve through a static lookup. Start clones a hidden
 * template child once per curve, so curve i becomes child i + 1. The click handler relies on that
 * to dim the old pick and brighten the new one.
 */
using UnityEngine;
using UnityEngine.UI;

public class Falloffs : MonoBehaviour
{
    public static Falloffs dis;
    public AnimationCurve[] falloffsList;
    public static int currentFalloff = 0;

    public Falloffs()
    {
        dis = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        // Each texture is 80 pixels plus 10 of padding on each side, so 100 by 100, and the curve
        // is plotted inside the padded area.
        int textureSize = 80;
        int offset = 10;
        int size = 2;

        GameObject prefab = transform.GetChild(0).gameObject;
        prefab.SetActive(false);
        Texture2D[] falloffs = new Texture2D[falloffsList.Length];
        Color bg = new Color(0.3f, 0.3f, 0.3f, 1);
        Color[] c = new Color[(textureSize + offset * 2) * (textureSize + offset * 2)];


        for (int j = 0; j < c.Length; j++)
        {
            c[j] = bg;

        }
        for (int i = 0; i < falloffs.Length; i++)
        {
            falloffs[i] = new Texture2D((textureSize + offset * 2), (textureSize + offset * 2));
            falloffs[i].SetPixels(c);


            for (int x = 0; x < textureSize; x++)
            {
                float t = (float)x / (float)textureSize;
                // Example: a curve value of 0.5 at x = 40 gives y = 40, drawn around pixel (50,
                // 50). The clamp to 0..80 keeps the 5 by 5 dot (size 2 each way) inside the
                // texture.
                int y = Mathf.Clamp(Mathf.FloorToInt(falloffsList[i].Evaluate(t) * (float)textureSize), 0, textureSize);



                for (int ix = -size; ix <= size; ix++)
                {

                    for (int iY = -size; iY <= size; iY++)
                    {
                        falloffs[i].SetPixel(x + offset + ix, y + offset + iY, Color.white);
                    }
                }

            }
            falloffs[i].Apply();

            GameObject g = Instantiate(prefab);
            g.transform.SetParent(transform, false);
            g.GetComponent<RawImage>().texture = (Texture)falloffs[i];

            // Only the first thumbnail starts opaque, matching the initial pick of 0.
            if (i > 0)
            {
                g.GetComponent<RawImage>().color = new Color(1, 1, 1, 0.5f);
            }
            g.SetActive(true);
            // Local copy so each listener keeps its own index and not the final loop value.
            int idx = i;
            g.GetComponent<Button>().onClick.AddListener(() =>
            {
                transform.GetChild(currentFalloff + 1).GetComponent<RawImage>().color = new Color(1, 1, 1, 0.5f);
                currentFalloff = idx;
                transform.GetChild(currentFalloff + 1).GetComponent<RawImage>().color = new Color(1, 1, 1, 1);

            });
        }
    }
    /// <summary>
    /// Evaluates the picked curve at t through the static instance, so an instance must already
    /// exist.
    /// </summary>
    public static float getFalloff(float t)
    {
        return dis.falloffsList[currentFalloff].Evaluate(t);
    }
}
