/*
 * Records a turntable GIF after FileManager supplies a save path. It copies the main camera's view
 * onto a second camera that renders into a half-size texture, turns the axes object through a full
 * circle in 5-degree steps, and captures a frame at each step. Frames stay in memory until all are
 * taken, are then encoded one per frame, and finally the cameras, axes and wait screen are
 * restored before an ad is shown.
 */
using GifEncoder;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;

public class GifRecorder : MonoBehaviour
{

    public Camera renderCamera;
    public Camera mainCamera;
    RenderTexture renderTexture;
    AnimatedGifEncoder gifEncoder;
    string gifPath;
    public Cam Cam;

    public GameObject waitScreen;
    public GameObject axes;
    Texture2D frameTexture;

    public void Start()
    {
        var res = uiCanvas.GetMainGameViewSize();

        // Each dimension is halved, so a 1920x1080 game view gives 960x540 frames, with a 24-bit
        // depth buffer.
        renderTexture = new RenderTexture((int)res.x / 2, (int)res.y / 2, 24);
    }

    public void startRecording() {

        FileManager.instance.getPath("Save turntable gif", recNow, "", false, ".gif", false, true, "Start recording", "untitled");

    }

    void recNow(string path) {

        if (path != "")
        {
            gifPath = path;

            popMessage.show("Recording started", popMessage.type.alert);

            StartCoroutine(recordNow());
        }
    }

    private IEnumerator recordNow()
    {
        waitScreen.SetActive(true);

        renderCamera.transform.position = mainCamera.transform.position;
        renderCamera.transform.rotation = mainCamera.transform.rotation;
        renderCamera.orthographic = mainCamera.orthographic;
        renderCamera.orthographicSize = mainCamera.orthographicSize;
        renderCamera.fieldOfView = mainCamera.fieldOfView;

        renderCamera.targetTexture = renderTexture;

        List<Texture2D> texs = new List<Texture2D>();


        gifEncoder = new AnimatedGifEncoder(gifPath);

        // 33 ms between frames, about 30 frames a second.
        gifEncoder.SetDelay(33);


        var initAngle = axes.transform.eulerAngles;
        float angle = 0;

        var angle_n = initAngle;

        yield return new WaitForSeconds(1);

        // Captures at angles 0, 5, ..., 360, which is 73 frames; at 360 the rotation is not
        // advanced again, and angle reaching 365 ends the loop.
        for (int i = 0; angle <= 360; i++)
        {

            renderCamera.Render();

            RenderTexture.active = renderTexture;

            frameTexture = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGB24, false);

            frameTexture.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
            frameTexture.Apply();

            Cam.AddLogo(frameTexture);

            texs.Add(frameTexture);

            if (angle < 360)
            {
                angle_n.y += 5;

            }

            axes.transform.eulerAngles = angle_n;

            angle += 5;

            yield return 0;
        }

        yield return 0;

        for (int x = 0; x < texs.Count; x++)
        {

            gifEncoder.AddFrame(texs[x]);


            // Each texture is destroyed as soon as it is encoded, and yielding after every frame
            // spreads the encoding across frames.
            MonoBehaviour.Destroy(texs[x]);

            yield return 0;

        }


        gifEncoder.Finish();


        yield return 0;



        // Sends the render camera's output back to its default target and puts the axes back at
        // the angle recording began from.
        renderCamera.targetTexture = null;
        RenderTexture.active = null;

        axes.transform.eulerAngles = initAngle;

        popMessage.show("Finished recording", popMessage.type.normal);

        waitScreen.SetActive(false);

        yield return 0;

        a_d.showAnAd();



    }
}
