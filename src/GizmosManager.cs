/*
 * Lets the user move, scale or rotate the selected object by dragging axis handles in the scene.
 * On a press, LateUpdate sphere-casts against layer 8. If an axis handle is hit, it snapshots the
 * object's position, scale and rotation, then rebuilds the transform each frame from that snapshot
 * and the total mouse movement since the press, with optional snapping per tool. On release it
 * re-syncs the handle holder and calls the object's mesh-data, undo and ground updates once. The
 * tool index picks which handle set is shown and which drag branch runs, and three input fields
 * set the snap steps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static NativeNative;

public class GizmosManager : MonoBehaviour
{



    public static GizmosManager dis;
    public ObjectsManager objectsManager;

    public Sculpter Sculpter;


    public Cam cam;
    public Camera mainCam;
    public bool isGizmos = false;

    public bool holdin = false;
    GameObject gm;
    /// <summary>
    /// Normal material per axis, indexed 0..2 in the same order as each tool's Axis list.
    /// </summary>
    public Material[] Materials = new Material[3];
    Vector3 oldMousePos, oldObjectPos, oldObjectScale, oldObjectRotation;
    public Material highlightedGizmosMat;

    int layerMask;

    public int gizmosIndex = 0;


    /// <summary>
    /// Record of the selected object, taken at press time and written back to during the drag.
    /// </summary>
    ObjectsManager.Objects Object;

    Vector3[] vertices, oldVerts;



    bool wasHoldin;

    Vector3[] axisDir = new Vector3[] { Vector3.right, Vector3.up, Vector3.forward };
    Color[] axisColor = new Color[] { Color.red, Color.blue, Color.green };
    string[] axisName = new string[] { "x", "y", "z" };



    public GizmosManager()
    {
        dis = this;
    }
    void Start()
    {
        // Only colliders on layer 8 are hit by the handle sphere cast.
        layerMask = (1 << 8);

        // setGizmosOn toggles the flag, so setting it true first makes gizmos start switched off.
        isGizmos = true;

        setGizmosOn();

        setCurrentTool(currentTool);


        snapValues[0] = 0;
        snapValues[1] = 0;
        snapValues[2] = 0;
        // Field order matches gizmosIndex (0 move, 1 scale, 2 rotate), so snapValues[gizmosIndex]
        // is the step for the active tool.
        fields = new InputField[] { snapPos, snapScale, snapRot };
        snapPos.onEndEdit.AddListener((string a) => {
            doneSnap(0);
        });
        snapScale.onEndEdit.AddListener((string a) => {
            doneSnap(1);
        });
        snapRot.onEndEdit.AddListener((string a) => {
            doneSnap(2);
        });
        // Normalizes the initial field text and loads the snap steps; a field that doesn't parse
        // falls back to the stored 0.
        doneSnap(0);
        doneSnap(1);
        doneSnap(2);


        for (int i = 0; i < 3; i++)
        {
            // 3005 is above Unity's Transparent queue (3000), so the handles draw after
            // transparent geometry; Materials needs at least three entries.
            Materials[i].renderQueue = 3005;
        }
        highlightedGizmosMat.renderQueue = 3005;
    }
    float atan;
    public uiGizmos uiGizmos;
    Vector3 gmForward;

    /// <summary>
    /// Rounds n to the closest multiple of x: n = 7.3, x = 2 gives round(3.65) = 4, so 8. Callers
    /// only pass a step greater than 0.
    /// </summary>
    public static float RoundToNearest(float n, float x)
    {
        return Mathf.Round(n / x) * x;
    }


    InputField[] fields;

    float[] snapValues = new float[3];


    public InputField snapPos, snapScale, snapRot;

    public GameObject settingsPanel;

    public void showSettings()
    {
        settingsPanel.SetActive(!settingsPanel.activeInHierarchy);
    }

    public void doneSnap(int index)
    {


        float t;
        // On text that doesn't parse, the previous step is written back before the value is read
        // again.
        if (!(float.TryParse(fields[index].text, out t)))
        {
            fields[index].text = snapValues[index].ToString();

        }
        // Stored as an absolute value capped at 500: "-3.456" stores 3.456 and the field then
        // shows "3.46". A step of 0 turns snapping off.
        snapValues[index] = Math.Min(Mathf.Abs(float.Parse(fields[index].text)), 500);
        fields[index].text = snapValues[index].ToString("0.00");



    }
    void LateUpdate()
    {

        // Skips all handle work while the pointer is over UI, the camera is being navigated, or
        // more than one finger is down.
        if (Inputs.wasOverUi)
        {
            return;
        }

        if (Navigation.isRotating || Navigation.isNav || Navigation.dis.NavMode || Input.touchCount > 1)
        {
            return;
        }
        // With no selection, forcing the flag true and then toggling leaves gizmos switched off
        // and hidden.
        if (objectsManager.currentSculpter == null)
        {
            isGizmos = true;
            holdin = false;
            setGizmosOn();
            return;
        }
        // holdin2 marks a press that hit a layer 8 collider that isn't an axis handle; that press
        // is handed to uiGizmos and ends here when the button goes up.
        if (holdin2 && Input.GetMouseButton(0) == false)
        {
            uiGizmos.up();
            holdin2 = false;
            holdin = false;
        }
        if (isGizmos == false)
        {
            holdin = false; holdin2 = false;
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {

            // Re-syncs the handle holder to the object before the cast below.
            updateGizmos();



        }

        gizmosHolder.SetActive(isGizmos && cam.rendering == false && objectsManager.currentSculpter.activeInHierarchy);
        uiGizmos.gameObject.SetActive(isGizmos && cam.rendering == false && objectsManager.currentSculpter.activeInHierarchy);
        // The holder copies the object's rotation every frame, so the handle axes are the object's
        // local axes.
        gizmosHolder.transform.eulerAngles = objectsManager.currentSculpter.transform.eulerAngles;
        // On release, the grabbed handle gets its normal material back, picked by the handle's
        // index in the active tool's Axis list.
        if (Input.GetMouseButton(0) == false && holdin)
        {
            holdin = false;


            if (gizmosIndex == 0)
            {

                gm.GetComponentInChildren<MeshRenderer>().material = Materials[movingAxis.Axis.IndexOf(gm)];
            }
            else if (gizmosIndex == 1)
            {
                gm.GetComponentInChildren<MeshRenderer>().material = Materials[scalers.Axis.IndexOf(gm)];
            }
            else if (gizmosIndex == 2)
            {
                gm.GetComponentInChildren<MeshRenderer>().material = Materials[rotaters.Axis.IndexOf(gm)];
            }

        }

        if (Input.GetMouseButtonDown(0))
        {


            // The press position is the origin for the total drag offset used on every frame of
            // the drag.
            oldMousePos = Input.mousePosition;

        }

        if (isGizmos)
        {
            // The pick radius grows with camera distance, 1 unit at 100 units away and 2.5 at 250,
            // so handles stay about as easy to hit when zoomed out.
            float radius = 1f * (Vector3.Distance(cam.transform.position, objectsManager.currentSculpter.transform.position) / 100f);

            RaycastHit hit;

            if (holdin == false && Input.GetMouseButtonDown(0) && Physics.SphereCast(mainCam.ScreenPointToRay(Input.mousePosition), radius, out hit, 1000, layerMask))
            {

                // Tags tell move, scale and rotate handles apart from other layer 8 colliders.
                if (hit.collider.tag == "Gm" || hit.collider.tag == "Gs" || hit.collider.tag == "Gr")
                {

                    gm = hit.collider.gameObject;
                    gm.GetComponentInChildren<MeshRenderer>().material = highlightedGizmosMat;
                    // Snapshot of the starting pose. Each drag frame rebuilds from it, so
                    // per-frame snapping doesn't accumulate.
                    oldObjectPos = objectsManager.currentSculpter.transform.position;

                    Object = objectsManager.objects[objectsManager.currentSculpterIndex];



                    oldVerts = (Vector3[])Object.mesh.vertices.Clone();
                    vertices = Object.mesh.vertices;

                    oldObjectScale = objectsManager.currentSculpter.transform.localScale;
                    oldObjectRotation = objectsManager.currentSculpter.transform.eulerAngles;
                    gmForward = gm.transform.forward;


                    Vector3 projection = Camera.main.WorldToScreenPoint(Object.Position);
                    Vector3 mouse = Input.mousePosition;

                    // Starting angle of the pointer around the object's screen position, used as
                    // the zero point for rotate drags.
                    atan = Mathf.Atan2(mouse.y - projection.y, mouse.x - projection.x);
                    holdin = true;
                }
                else
                {
                    uiGizmos.down();
                    holdin2 = true;
                    holdin = true;
                }
            }


            if (holdin && !holdin2)
            {
                wasHoldin = true;
                Vector3 moved = Input.mousePosition - oldMousePos;

                // The screen-space delta is rotated into world space by the camera, then into the
                // holder's local frame, so its x, y and z line up with the handle axes.
                moved = mainCam.transform.rotation * moved;
                moved = Quaternion.Inverse(gizmosHolder.transform.rotation) * moved;



                float mAmount = 0;

                // If the handle's up vector equals the holder's right or up, the x or y part is
                // used; anything else uses z.
                if (gm.transform.up == gizmosHolder.transform.right)
                {
                    mAmount = moved.x;
                }
                else if (gm.transform.up == gizmosHolder.transform.up)
                {
                    mAmount = moved.y;
                }
                else
                {
                    mAmount = moved.z;
                }



                // 50 pixels of drag make one unit of movement or scale, so 100 pixels gives 2.
                mAmount /= 50;




                // Snapping applies to the total since the press: 2.3 with step 0.5 becomes 2.5.
                if (snapValues[gizmosIndex] > 0)
                {
                    mAmount = RoundToNearest(mAmount, snapValues[gizmosIndex]);

                }


                if (gizmosIndex == 0)
                {
                   
                    objectsManager.currentSculpter.transform.position = oldObjectPos + gm.transform.up * (mAmount);
                    // An object that started at height 0 keeps y = 0 unless it is dragged on the
                    // vertical handle.
                    if (oldObjectPos.y == 0 && gm.transform.up != gizmosHolder.transform.up)
                    {
                        Vector3 pos = objectsManager.currentSculpter.transform.position;
                        pos.y = 0;
                        objectsManager.currentSculpter.transform.position = pos;
                    }
                    gizmosHolder.transform.position = objectsManager.currentSculpter.transform.position;
                    Object.Position = objectsManager.currentSculpter.transform.position;



                }
                else if (gizmosIndex == 1)
                {


                    // Example: a start scale of (1, 1, 1) with mAmount 2 on x gives (3, 1, 1);
                    // mAmount -3 gives -2 on x, which the clamp below turns into 0.
                    Vector3 scaTo = oldObjectScale;

                    if (gm.transform.up == gizmosHolder.transform.right)
                    {
                        scaTo.x += mAmount;

                    }
                    else if (gm.transform.up == gizmosHolder.transform.up)
                    {
                        scaTo.y += mAmount;
                    }
                    else
                    {
                        scaTo.z += mAmount;
                    }
                    scaTo = new Vector3(Mathf.Max(0, scaTo.x), Mathf.Max(0, scaTo.y), Mathf.Max(0, scaTo.z));

                    Object.Scale = scaTo;

                    objectsManager.currentSculpter.transform.localScale = Object.Scale;



                }
                else if (gizmosIndex == 2)
                {

                    Vector3 RotTo = Vector3.zero;
                    // Restores the starting rotation first, so the Rotate call below applies the
                    // whole angle since the press rather than adding to last frame's result.
                    objectsManager.currentSculpter.transform.eulerAngles = oldObjectRotation;


                    Vector3 projection = Camera.main.WorldToScreenPoint(Object.Position);
                    Vector3 mouse = Input.mousePosition;

                    float angle = Mathf.Atan2(mouse.y - projection.y, mouse.x - projection.x);
                    angle -= atan;
                    // Converts radians to degrees (180 / pi); rotate snapping is in degrees.
                    angle *= 57.29578f;

                    if (snapValues[2] > 0)
                    {
                        angle = RoundToNearest(angle, snapValues[2]);

                    }

                    // Flips the angle when the handle's forward axis is within 90 degrees of the
                    // direction to the camera, that is when the axis faces the viewer.
                    if (Vector3.Angle(gm.transform.forward, cam.transform.position - gizmosHolder.transform.position) < 90)
                    {


                        angle *= -1;
                    }

                    if (gm.transform.forward == gizmosHolder.transform.right)
                    {

                        RotTo.x += angle;

                    }
                    else if (gm.transform.forward == gizmosHolder.transform.up)
                    {

                        RotTo.y += angle;
                    }
                    else
                    {
                        RotTo.z += angle;
                    }

                    // Transform.Rotate defaults to local space, so the angle turns the object
                    // about its own axis.
                    objectsManager.currentSculpter.transform.Rotate(RotTo);

                    Object.Rotation = objectsManager.currentSculpter.transform.eulerAngles;
                    gizmosHolder.transform.rotation = objectsManager.currentSculpter.transform.rotation;

                }

                // Runs on every drag frame, not just at release.
                objectsManager.updateGround();



            }

            // Runs once per drag, in the same frame as the release, because holdin was cleared
            // above. Presses that only reached uiGizmos never set wasHoldin.
            if (wasHoldin && !holdin)
            {
                wasHoldin = false;

                updateGizmos();
                Object.newMeshData(1);
                objectsManager.undoRedo(0);
                objectsManager.updateGround();
            }
        }


    }

    public GameObject gizmosHolder;


    [Serializable]
    public class MovingAxis
    {
        public GameObject Holder;
        /// <summary>
        /// Three empty slots so the inspector shows one entry per axis. IndexOf on the grabbed
        /// handle gives 0, 1 or 2 for Materials.
        /// </summary>
        public List<GameObject> Axis = new List<GameObject>(new GameObject[3]);
    }
    [Serializable]
    public class Scalers
    {
        public GameObject Holder;
        public List<GameObject> Axis = new List<GameObject>(new GameObject[3]);
        public List<GameObject> Pointers = new List<GameObject>(new GameObject[3]);

    }
    [Serializable]
    public class Rotaters
    {
        public GameObject Holder;
        public List<GameObject> Axis = new List<GameObject>(new GameObject[3]);


    }
    public List<GameObject> GizmosObjectsHolders;
    public MovingAxis movingAxis;

    public Material gizmosMat;
    public GameObject axesRender;

    public Scalers scalers;



    public Scalers rotaters;

    /// <summary>
    /// Scales the holder in proportion to camera distance so the handles keep a steady on-screen
    /// size: 60 units away gives 2.5, 120 gives 5.
    /// </summary>
    public void scaleGizmos()
    {
        if (!isGizmos)
        { 
            return;
        }
        float scaleTo = 2.5f;
      
        gizmosHolder.transform.localScale = (Vector3.Distance(gizmosHolder.transform.position, cam.transform.position) / 60f) * scaleTo * Vector3.one;

    }
    public void positionGizmos()
    {
        if (objectsManager.currentSculpter)
        {
            gizmosHolder.transform.position = objectsManager.currentSculpter.transform.position;
        }
    }
    /// <summary>
    /// Component-wise product; Vector3 is a struct, so the caller's vector is unchanged.
    /// </summary>
    Vector3 scale(Vector3 v, Vector3 s)
    {
        v.Scale(s);
        return v;
    }
    public void setGismos()
    {
        if (objectsManager.currentSculpter)
        {
            gizmosHolder.transform.position = objectsManager.currentSculpter.transform.position;
            gizmosHolder.transform.eulerAngles = objectsManager.currentSculpter.transform.eulerAngles;
        }
    }
    /// <summary>
    /// Moves the holder to the object's pose, then turns it off and back to its previous active
    /// state; if it was active, its components receive OnDisable then OnEnable.
    /// </summary>
    public void updateGizmos()
    {
        bool toWasOn = gizmosHolder.gameObject.activeInHierarchy;
        if (objectsManager.currentSculpter)
        {
            gizmosHolder.transform.position = objectsManager.currentSculpter.transform.position;
            gizmosHolder.transform.eulerAngles = objectsManager.currentSculpter.transform.eulerAngles;
        }
        gizmosHolder.SetActive(false);
        gizmosHolder.SetActive(toWasOn);

    }
    bool holdin2 = false;
    /// <summary>
    /// Flips gizmos on or off, so two calls return to the starting state, and shows or hides the
    /// handle UI, tool bar and holder to match.
    /// </summary>
    public void setGizmosOn()
    {
        isGizmos = !isGizmos;


        uiGizmos.gameObject.SetActive(isGizmos);

        SetButton.State(gizmosBtn, isGizmos);

        gizmosTools.SetActive(isGizmos);

        gizmosHolder.SetActive(isGizmos);

        setGismos();

        updateGizmos();
    }
    public Button gizmosBtn;
    public GameObject gizmosTools;
    public UnityEngine.UI.Button[] toolButtons;

    int currentTool = 0;
    /// <summary>
    /// Returns a copy of col with only alpha replaced; Color is a struct, so the argument isn't
    /// changed.
    /// </summary>
    static Color setAlpha(Color col, float alpha)
    {
        col = new Color(col.r, col.g, col.b, alpha);

        return col;
    }
    void gizmosState()
    {
        uiGizmos.gameObject.SetActive(isGizmos);
        gizmosHolder.SetActive(isGizmos);
        updateGizmos();
    }
    /// <summary>
    /// Index 0 is move, 1 scale and 2 rotate; the uiGizmos button only shows for move and scale.
    /// </summary>
    public void setCurrentTool(int index)
    {
        uiGizmos.button.gameObject.SetActive(index == 0 || index == 1);
        currentTool = index;
        gizmosState();
        gizmosIndex = index;
        for (int i = 0; i < toolButtons.Length; i++)
        {
            // Buttons past the number of holders only get their pressed state set.
            if (i < GizmosObjectsHolders.Count)
            {
                GizmosObjectsHolders[i].SetActive(i == index);

            }


            SetButton.State(toolButtons[i], i == index);
        }
    }
}
