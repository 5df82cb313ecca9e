/*
 * Fades the attached Image's alpha back and forth while keeping its starting color; Start must run
 * first to fetch the Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIblink : MonoBehaviour
{
    public float speed;
    Image image;
    Color fcol;
    Color col;
    public float b;
    [Range(0.1f, 0.9f)]
    public float limitMin;
    [Range(0.1f, 0.9f)]
    public float limitMax;
    bool switch_;

    // Use this for initialization
    void Start()
    {
        image = GetComponent<Image>();
        fcol = image.color;
    }

    // Update is called once per frame
    void Update()
    {
        // Alpha falls 1.5 times faster than it rises, turning down at 1 - limitMax and up at
        // limitMin.
        b += Time.deltaTime * speed * (switch_ ? -1.5f : 1f);

        if (switch_ == false && b >= 1 - limitMax)
        {
            switch_ = true;
        }
        if (switch_ == true && b <= 0 + limitMin)
        {
            switch_ = false;
        }
        col = fcol;
        col.a = b;
        image.color = col;
    }
}
