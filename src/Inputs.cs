using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Inputs
/// The Main input class
/// </summary>
public class Inputs : MonoBehaviour
{

    /// <summary>
    /// Set from the constructor rather than Awake, so the last Inputs constructed becomes the
    /// shared instance.
    /// </summary>
    public static Inputs instance;

    public Inputs() { instance = this; }

    /// <summary>
    /// On Android, grabs the current Unity activity and the stylus plugin's singleton; on other
    /// platforms both stay null and touch reading is skipped.
    /// </summary>
    void Awake()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                activityContext = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            }
            using (AndroidJavaClass playerProfileClass = new AndroidJavaClass("com.cylemex.spenplugin.MainActivity"))
            {

                // A constructed AndroidJavaClass is never null, so this guard does not catch a
                // missing plugin class.
                if (playerProfileClass != null)
                {
                    MainActivity = playerProfileClass.CallStatic<AndroidJavaObject>("instance");
                }

            }
        }



    }

    AndroidJavaObject activityContext = null;
    AndroidJavaObject MainActivity = null;
    public static bool fullScreen;


    /// <summary>
    /// Array of Touch class. 20 elements at the moment
    /// </summary>
    public static Touch[] Touches;//20 finger should be enough..
    /// <summary>
    /// Is a stylus supported?
    /// </summary>
    public static bool penSupported = false;
    /// <summary>
    /// Is the stylus detached?
    /// </summary>
    public static bool penDetached = false;

    bool firstGet = false;

    /// <summary>
    /// Get input from our java plugin
    /// </summary>
    private void GetTouchInput()
    {
        if (MainActivity == null) return;
        // Both arrays are read fresh every frame and must hold at least Input.touchCount entries,
        // or the indexing below throws.
        touch_pressure = MainActivity.Get<float[]>("touch_pressure");
        touch_type = MainActivity.Get<int[]>("touch_type");
        // Stylus support is read once, on the first frame that reaches the plugin.
        if (!firstGet)
        {
            penSupported = MainActivity.Get<bool>("penSupported");
            firstGet = true;
        }
        if (Input.touchCount > 0)
        {
            // Touches holds 20 slots, so more than 20 simultaneous touches would overflow it.
            for (int i = 0; i < Input.touchCount; i++)
            {
                if (Touches[i] == null)
                    Touches[i] = new Touch();


                Touches[i].Position = Input.GetTouch(i).position;

                Touches[i].Pressure = touch_pressure[i];
                Touches[i].type = touch_type[i] == 0 ? Touch.Type.finger : Touch.Type.stylus;

                // When Unity itself reports a stylus, its pressure overrides the plugin value.
                if (Input.GetTouch(i).type == UnityEngine.TouchType.Stylus)
                {
                    Touches[i].type = Touch.Type.stylus;
                    Touches[i].Pressure = Input.GetTouch(i).pressure;
                    Touches[i].Position = Input.GetTouch(i).position;
                }
                // Pressure is kept in 0.1..1, so a stroke never gets zero weight; for example 0.02
                // becomes 0.1 and 1.4 becomes 1.
                Touches[i].Pressure = Mathf.Clamp(Touches[i].Pressure, 0.1f, 1);
            }
        }
    }
    public static Vector3 positon;
    public static Vector3 oldPositon;
    /// <summary>
    /// The first frame the finger touches the screen is true.Otherwise is false
    /// </summary>
    public static bool down;
    /// <summary>
    /// The first frame the finger uptches the screen is true.Otherwise is false
    /// </summary>
    public static bool up;
    /// <summary>
    /// If the finger is on the screen is true. Otherwise is false
    /// </summary>
    public static bool hold;

    /// <summary>
    /// The true only when the prewiew (smoothing visual line) should be applied
    /// </summary>
    public static bool previewUp;

    /// <summary>
    /// The pressure of the current sample
    /// </summary>
    public static float pressure;
    bool isPhone = false;

    /// <summary>
    /// The last time the fingers touched the screen
    /// </summary>
    public static float lastTapTime = 0;
    /// <summary>
    /// Is the finger over a Unity UI element
    /// </summary>
    public static bool isOverUI;
    /// <summary>
    /// The first frame the limger is over the screen. Otherwise is false
    /// </summary>
    public static bool wasOverUi;



    /// <summary>
    /// Array of possible float inputs from Unity UI elements (sliders, toggles...)
    /// </summary>
    public List<myToggle> mytoggles = new List<myToggle>();
    /// <summary>
    /// Touches must be allocated here before the first Update reads it.
    /// </summary>
    void Start()
    {


        if (Application.platform == RuntimePlatform.Android)
        {
            isPhone = true;
        }
        Touches = new Touch[20];

        for (int i = 0; i < mytoggles.Count; i++)
        {
            if (mytoggles[i] != null && mytoggles[i].executeATstart)
            {
                mytoggles[i].Onchange.Invoke(mytoggles[i].isOn);
            }
        }

    }

    bool hasStorageAcess = false;
    bool requestingAcess = false;
    void checkForStorage()
    {
        try
        {
            MainActivity.Call("CheckStorageAccess");
            hasStorageAcess = MainActivity.GetStatic<bool>("hasStorageAccess");
        }
        catch (System.Exception e)
        {


        }
    }

    public void getAccess()
    {
        if (hasStorageAcess == true)
            return;
        requestingAcess = true;
        MainActivity.Call("RequestStorageAccess");
    }

    /// <summary>
    /// Called by name from the Java plugin; only the string "1" counts as granted.
    /// </summary>
    private void requestComplete(string granted)
    {
        

        if (granted == "1")
        {
            hasStorageAcess = true;
        }
        else
        {
            hasStorageAcess = false;
        }
    }

    /// <summary>
    /// Touch Class
    /// </summary>
    public class Touch
    {
        /// <summary>
        /// The different type of inputs
        /// </summary>
        public enum Type { finger, stylus }
        /// <summary>
        /// The touch position
        /// </summary>
        public Vector3 Position;
        /// <summary>
        /// The touch pressure
        /// </summary>
        public float Pressure;
        /// <summary>
        /// The touc type
        /// </summary>
        public Type type;
    }

    int[] touch_type;
    float[] touch_pressure;
    /// <summary>
    /// Frame flags are cleared first so down, up and previewUp last exactly one frame.
    /// </summary>
    private void Update()
    {
        down = false;
        up = false;
        previewUp = false;
        if (isPhone)
        {
            GetTouchInput();
            oldPositon = positon;
            if (Input.touchCount > 0)
            {
                // The newest touch, the last index, drives position, phase and pressure.
                int count = Input.touchCount - 1;
                positon = Input.GetTouch(count).position;
                down = Input.GetTouch(count).phase == TouchPhase.Began;
                up = Input.GetTouch(count).phase == TouchPhase.Ended;
                pressure = Touches[count].Pressure;
                hold = true;
                // previewUp follows the first touch, not the newest one.
                previewUp = Input.GetTouch(0).phase == TouchPhase.Ended;
            }
            else
            {
                hold = false;
            }

        }

    }

    private void LateUpdate()
    {
        // Counts up to about 5 seconds and then stops, so the value stays bounded while idle.
        if (lastTapTime < 5)
            lastTapTime += Time.deltaTime;
        if (Input.GetMouseButtonDown(0))
            lastTapTime = 0;

        isOverUI = Input.touchCount > 0 && EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);


        // wasOverUi is latched on press and cleared on release, so a drag that began over UI stays
        // marked for its whole duration.
        if (Input.GetMouseButtonDown(0))
            wasOverUi = isOverUI;
        if (!Input.GetMouseButton(0))
            wasOverUi = false;

    }
}
