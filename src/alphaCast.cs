/*
 * Makes this Image ignore clicks on pixels whose alpha is below 0.5.
 */
using UnityEngine;
using UnityEngine.UI;

public class alphaCast : MonoBehaviour
{
    private void Start()
    {
        Image imgUI = GetComponent<Image>();
        if (imgUI)
        {
            imgUI.alphaHitTestMinimumThreshold = 0.5f;
        }
    }
}
