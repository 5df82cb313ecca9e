using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The brush alphas: the built-in ones, then those AssetsLoader found in the Alphas folder.
/// </summary>
public class brushSelection : MonoBehaviour
{
    /// <summary>
    /// A brush alpha as a grid of brightness values, read by the sculpting thread.
    /// </summary>
    public class BrushesAlphas
    {
        float[,] values;

        public BrushesAlphas(Texture2D tex)
        {
            values = new float[tex.width, tex.height];
            for (int x = 0; x < tex.width; x++)
                for (int y = 0; y < tex.height; y++)
                    values[x, y] = tex.GetPixel(x, y).grayscale;
        }

        /// <summary>
        /// x and y run from 0 to 1 across the brush's square.
        /// </summary>
        public float getValue(float x, float y)
        {
            int w = values.GetLength(0), h = values.GetLength(1);
            return values[Mathf.Clamp(Mathf.RoundToInt(x * (w - 1)), 0, w - 1), Mathf.Clamp(Mathf.RoundToInt(y * (h - 1)), 0, h - 1)];
        }
    }

    public Texture2D[] alphas = new Texture2D[0];
    public List<BrushesAlphas> brushesAlphas = new List<BrushesAlphas>();
    public int brusheIndex;
    public float loadingState;
    public GameObject alphasContainer;

    /// <summary>
    /// What an alpha button calls: the next stroke uses alpha index.
    /// </summary>
    public void selectBrush(int index)
    {
        brusheIndex = index;
    }

    public IEnumerator setupAlphas()
    {
        loadingState = 0;
        List<Texture2D> all = new List<Texture2D>(alphas);
        all.AddRange(AssetsLoader.alphasLoaded);
        brushesAlphas = new List<BrushesAlphas>();
        // Child 0 is the template and is kept hidden; each alpha gets a button made from it.
        GameObject alphaOriginal = alphasContainer.transform.GetChild(0).gameObject;
        alphaOriginal.SetActive(false);
        for (int i = 0; i < all.Count; i++)
        {
            brushesAlphas.Add(new BrushesAlphas(all[i]));
            GameObject alpha = Instantiate(alphaOriginal);
            alpha.SetActive(true);
            alpha.transform.SetParent(alphasContainer.transform, false);
            alpha.GetComponentInChildren<RawImage>().texture = all[i];
            int index = i;
            alpha.GetComponent<Button>().onClick.AddListener(() => selectBrush(index));
            loadingState = (i + 1) * 100f / all.Count;
            yield return null;
        }
        loadingState = 100;
    }
}
