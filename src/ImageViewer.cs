/*
 * Shows a texture full screen in a view that can be panned and pinch-zoomed. showImage copies the
 * texture in, sets a base size from a 720 by 1280 layout scaled by the canvas, and activates the
 * viewer. Update then pans with a drag, zooms between 1x and 2x of the base size with a two-finger
 * pinch, and stops the image from being dragged past the screen edges. close clears the texture
 * and hides the view.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageViewer : MonoBehaviour
{
    public static ImageViewer dis;
    public RawImage imageDisplay;
    public RectTransform imageDisplayRect;

    public Vector2 size;
    Vector3 mPos;
    Vector3 iPos;

  
    /// <summary>
    /// Multiplier on the base size, kept in 1..2, where 1 is the base size.
    /// </summary>
    static float zoom = 1;// 1 is fit
    float oldZoom;
    static Vector2 cSize;

    public ImageViewer()
    {
        dis = this;
    }

    public static void showImage(RawImage image)
    {
        Texture tt = image.texture;
        if (tt == null)
        {
            return;
        }
        // Screen size later used for the pan limits in Update.
        cSize = uiCanvas.GetMainGameViewSize();
        zoom = 1;
        dis.imageDisplay.texture = image.texture;

        dis.imageDisplayRect.anchoredPosition = Vector3.zero;

        float _screenH = 1280;
        float _screenW = 720;

        // Every image starts at the same 720 by 1280 layout size times the canvas scale factor,
        // whatever the texture's own shape.
        float w = _screenW * uiCanvas.dis.scaleFactor;
        float h = _screenH * uiCanvas.dis.scaleFactor;

        float ratio = 1;
        if (tt.height > tt.width)
        {
            ratio = (float)tt.height / (float)tt.width;
        }
        else
        {
            ratio = (float)tt.width / (float)tt.height;
        }

        dis.imageDisplayRect.sizeDelta = new Vector2(
               w,
                h
            );

        dis.size = dis.imageDisplayRect.sizeDelta;

        dis.gameObject.SetActive(true);



    }
    /// <summary>
    /// Unity calls this only while the object is active, so panning and zooming only happen after
    /// showImage.
    /// </summary>
    void Update()
    {
        
            
            if (Input.GetMouseButtonDown(0))
            {
                mPos = Input.mousePosition;
                iPos = imageDisplayRect.anchoredPosition;

            
            }
            if (Input.GetMouseButton(0))
            {

                // The offset from the press point is added to the image's position at the press,
                // so panning doesn't drift.
                Vector3 moved = Input.mousePosition - mPos;
                imageDisplayRect.anchoredPosition = iPos + moved;
            }
        

        float zoveBy = 0f;
        Quaternion oldRot = transform.rotation;
       
            if (Input.touchCount == 2)
            {
                DetectTouchMovement.Calculate();
                zoveBy = 0;
                if (Mathf.Abs(DetectTouchMovement.pinchDistanceDelta) > 0)
                {
                    // Scaled by frame time so zoom follows how far the fingers move, not the frame
                    // rate.
                    zoveBy = DetectTouchMovement.pinchDistanceDelta * (Time.deltaTime);


                }
                zoom += zoveBy;
            }
        zoom = (Mathf.Clamp(zoom, 1f, 2f));
        // The size is only rewritten on frames where zoom changed.
        if (oldZoom != zoom)
        {
            imageDisplayRect.sizeDelta = size * (zoom);


        }

        Vector2 imagePosition = imageDisplayRect.anchoredPosition;

        // How far the image exceeds the screen, split evenly: a width of 1440 on a 1080 screen
        // gives 360, so x may move between -180 and 180.
        Vector2 overShoot = imageDisplayRect.sizeDelta - cSize;

        imagePosition.x = Mathf.Clamp(
                       imagePosition.x,
                      -overShoot.x / 2,
                      overShoot.x / 2
                       );

        imagePosition.y = Mathf.Clamp(
                            imagePosition.y,
                            -overShoot.y / 2,
                            overShoot.y / 2
                        );

        imageDisplayRect.anchoredPosition = imagePosition;
        // On an axis where the image fits the screen, it is centered.
        if (imageDisplayRect.sizeDelta.y <= cSize.y)
        {
            imageDisplayRect.anchoredPosition = new Vector2(imageDisplayRect.anchoredPosition.x, 0);
        }
        if (imageDisplayRect.sizeDelta.x <= cSize.x)
        {
            imageDisplayRect.anchoredPosition = new Vector2(0, imageDisplayRect.anchoredPosition.y);
        }
        oldZoom = zoom;
    }
    public void close()
    {
        dis.imageDisplay.texture = null;
        dis.gameObject.SetActive(false);
    }
}
