/*
 * Lets the user pick a primitive or base shape and create it, either at once or by dragging on
 * existing sculpt surfaces. setUpPrims rebuilds one button per prims entry, and setSelected
 * records primIndex. createNow either creates at once or arms drag mode. LateUpdate then runs the
 * drag: a press raycasts and creates a shape, dragging scales it, and release stores it and may
 * merge it into the first shape of the session.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;
using System.Linq;

public class PrimitiveManager : MonoBehaviour
{

    public ObjectsManager ObjectsManager;
    public UI_ListBox mirrorBox;
    public Button[] mirrorButtons;
    public myToggle continuousTog;
    public myToggle mergeTog;
    public Button primsBtn;
    public Button baseBtn;

    public GameObject primsPanel;
    public prim[] prims;
    [System.Serializable]
    public class prim
    {
        public string name;
        public Sprite sprite;
        public MeshFilter meshFilter;
    }

    bool isPrims = true;

    [Space(50)]
    public int primsEndIndex = 4;

    int selectedPrim = -1;

    public static int mirrorIndex = -1;



    public static bool isOn = false;



    public myToggle dragCreate;
    public GameObject primsContainer;
    public GameObject creatingPanel;
    int primIndex;
    public LayerMask sculptMask;
    Vector3 hitPos;
    Vector3 mouseHitPos;
    GameObject hitObject;
    GameObject newObject;
    Vector3 hitNormal;
    /// <summary>
    /// Data entry of the shape being dragged. firstObj is the first shape of the current session
    /// and is cleared by CancelDrag.
    /// </summary>
    ObjectsManager.Objects newObjectObject;
    /// <summary>
    /// Latched when the press starts and cleared once the button is up, so a press that began over
    /// UI never creates a shape.
    /// </summary>
    bool wasOverUi;
    ObjectsManager.Objects firstObj;

    public static bool isDrag = false;
    public static bool isDraggingNow = false;




    void Start()
    {
        primsPanel.SetActive(false);
        CancelDrag();
    }

    /// <summary>
    /// The continuous and merge toggles are clickable only while drag creation is on.
    /// </summary>
    public void setDarg(bool ison)
    {
        continuousTog.GetComponent<Button>().interactable = ison;
        mergeTog.GetComponent<Button>().interactable = ison;
    }

    /// <summary>
    /// Index 0 shows primitives and any other value shows bases. The first entry of the shown
    /// group, 0 or primsEndIndex, is selected.
    /// </summary>
    public void loadPrims(int index)
    {
        isPrims = index == 0;
        SetButton.State(primsBtn, isPrims);
        SetButton.State(baseBtn, !isPrims);
        setUpPrims();
        setSelected(isPrims ? 0 : primsEndIndex);
    }


    public void showPrims()
    {
        CancelDrag();
        primsPanel.SetActive(true);
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
        Debug.Log("disabled");
        isOn = false;
    }

    void setUpPrims()
    {

        // Child 0 is the template and is kept hidden; earlier copies are taken out and destroyed
        // before new ones are made, so setSelected counts only the new ones.
        GameObject primOriginal = primsContainer.transform.GetChild(0).gameObject;
        primOriginal.SetActive(false);

        for (int i = primsContainer.transform.childCount - 1; i > 0; i--)
        {
            GameObject old = primsContainer.transform.GetChild(i).gameObject;
            // Destroy takes effect only at the end of the frame, so detaching removes the old
            // button from childCount right away.
            old.transform.SetParent(null);
            Destroy(old);
        }

        for (int i = 0; i < prims.Length; i++)
        {
            GameObject prim = GameObject.Instantiate(primOriginal);
            if (isPrims)
            {
                // With primsEndIndex 4 and six prims, primitives show entries 0 to 3 and bases
                // show 4 and 5. Hidden buttons still exist, so child i + 1 always matches
                // prims[i].
                prim.SetActive(i < primsEndIndex);
            } else
            {
                prim.SetActive(i >= primsEndIndex);
            }
            prim.transform.SetParent(primsContainer.transform, false);
            // Each button is expected to hold its image and Button at child 1 and its label under
            // child 2.
            prim.transform.GetChild(2).gameObject.GetComponentInChildren<Text>().text = prims[i].name;
            // A for loop shares i across iterations, so each listener needs its own copy.
            int index = i;

            prim.transform.GetChild(1).gameObject.GetComponent<Image>().sprite = prims[i].sprite;
            prim.transform.GetChild(1).gameObject.GetComponent<Button>().onClick.AddListener(() =>
            {
                setSelected(index);
            });
        }
        ObjectsMethodes.refrech(primsContainer.transform.parent.gameObject);
    }

    /// <summary>
    /// Child 0 is the template, so child i is prims[i - 1]. Each button's child 0 is a marker that
    /// is switched on only for the chosen index.
    /// </summary>
    void setSelected(int index)
    {
        primIndex = index;

        for (int i = 1; i < primsContainer.transform.childCount; i++)
        {
            primsContainer.transform.GetChild(i).transform.GetChild(0).gameObject.SetActive(i - 1 == index);
        }
    }

    /// <summary>
    /// Without drag creation, the shape is created at once and the mirror choice is applied to it.
    /// With drag creation, the object list hides, the creating panel shows and Mode 0 is set.
    /// Setting isDrag last hands control to LateUpdate.
    /// </summary>
    public void createNow()
    {
        primsPanel.SetActive(false);

        if (!dragCreate.isOn)
        {
            creatingPanel.SetActive(false);

            ObjectsManager.CreateNewObject(primIndex);
            // Index 0 passed to mirrorObject removes any mirror; -1 skips mirroring.
            if (mirrorBox.selctedIndex > -1)
            {
                Mirror.dis.mirrorObject(mirrorBox.selctedIndex);
            }
        }
        else
        {
            ObjectsManager.objectsListobj.SetActive(false);
            creatingPanel.SetActive(true);
            Mode.dis.setMode_(0);
        }
        isDrag = dragCreate.isOn;
    }


    /// <summary>
    /// Clearing firstObj makes the next drag session start a new merge target.
    /// </summary>
    public void CancelDrag()
    {
        if (creatingPanel)
        {
            creatingPanel.SetActive(false);
        }

        isDraggingNow = false;
        isDrag = false;
        firstObj = null;
    }

    void dragCreating()
    {
    }

    /// <summary>
    /// Appends o2's geometry to o1's shared mesh, then deletes o2. o2's indices are shifted by o1's
    /// vertex count, so if o1 has 24 vertices, o2's triangle (0, 1, 2) becomes (24, 25, 26).
    /// </summary>
    void mergeObject(ObjectsManager.Objects o1, ObjectsManager.Objects o2)
    {
        var mesh1 = o1.go.GetComponent<MeshFilter>().sharedMesh;
        var mesh2 = o2.go.GetComponent<MeshFilter>().sharedMesh;
        var vert2 = mesh2.vertices;

        var verts = new System.Collections.Generic.List<Vector3>(mesh1.vertices);
        var normals = new System.Collections.Generic.List<Vector3>(mesh1.normals);
        var colors = new System.Collections.Generic.List<Color>(mesh1.colors);
        var tris = new System.Collections.Generic.List<int>(mesh1.triangles);

        var vertsCount = verts.Count;
        var tris2 = mesh2.triangles;
        for (int i = 0; i < tris2.Length; i += 3)
        {
            tris2[i] += vertsCount;
            tris2[i + 1] += vertsCount;
            tris2[i + 2] += vertsCount;
        }

        var otherTransform = o2.go.transform;
        var firstTransform = o1.go.transform;

        for (int i = 0; i < vert2.Length; i++)
        {
            // From o2's local space through the world into o1's local space.
            vert2[i] = firstTransform.InverseTransformPoint(otherTransform.TransformPoint(vert2[i]));
        }

        var normals2 = mesh2.normals;
        for (int i = 0; i < normals2.Length; i++)
        {
            normals2[i] = firstTransform.InverseTransformVector(otherTransform.TransformVector(normals2[i]));
        }

        verts.AddRange(vert2);
        normals.AddRange(normals2);
        colors.AddRange(mesh2.colors);

        tris.AddRange(tris2);

        mesh1.vertices = verts.ToArray();
        mesh1.normals = normals.ToArray();
        mesh1.colors = colors.ToArray();
        mesh1.triangles = tris.ToArray();

        // Bounds must grow to the added vertices. Normals are then rebuilt from the combined
        // triangles, replacing the transformed ones.
        mesh1.RecalculateBounds();
        mesh1.RecalculateNormals();

        o1.go.GetComponent<MeshCollider>().enabled = false;
        o1.go.GetComponent<MeshCollider>().enabled = true;

        o1.newMeshData(2);
        // o1 is selected before o2's index is looked up, so the deletion uses o2's current
        // position in the list.
        ObjectsManager.dis.setCurrentObject(ObjectsManager.dis.objects.IndexOf(o1));
        ObjectsManager.dis.deleteObjectNow(ObjectsManager.dis.objects.IndexOf(o2));
        ObjectsManager.dis.updateGround(false);
    }

    void LateUpdate()
    {
        if (isDrag == false)
            return;

        #region drafting
        if (isDrag)
        {
            // Only the first touch is checked; with a mouse alone touchCount is 0, so this is
            // false.
            bool clickedOverUi = Input.touchCount > 0 && EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
            if (Input.GetMouseButtonDown(0))
            {
                wasOverUi = clickedOverUi;
            }

            if (!Input.GetMouseButton(0))
            {
                wasOverUi = false;
            }

            // Hits within 100 units on sculptMask count. The normal is negated so the new shape's
            // forward points into the surface.
            if (Input.GetMouseButtonDown(0) && !wasOverUi && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit rayHit, 100, sculptMask))
            {
                hitPos = rayHit.point;
                mouseHitPos = Input.mousePosition;
                hitObject = rayHit.collider.gameObject;
                hitNormal = -rayHit.normal;
                // newObject is read from currentSculpter below, so CreateNewObject is expected to
                // select the shape it creates.
                newObjectObject = ObjectsManager.CreateNewObject(primIndex);
                if (firstObj == null)
                {
                    firstObj = newObjectObject;
                }
                if (mirrorBox.selctedIndex > -1)
                {
                    Mirror.dis.mirrorObject(mirrorBox.selctedIndex);
                }
                newObject = ObjectsManager.currentSculpter;
                isDraggingNow = true;
                if (creatingPanel && !continuousTog.isOn)
                {
                    creatingPanel.SetActive(false);
                }
            }

            if (Input.GetMouseButton(0) || Input.GetMouseButtonDown(0))
            {
                if (isDraggingNow)
                {
                    newObject.transform.position = hitPos;
                    // Uniform scale is pointer travel in pixels divided by 100, so a 250-pixel
                    // drag gives 2.5; at the press it is 0.
                    newObject.transform.localScale = Vector3.Distance(Input.mousePosition, mouseHitPos) / 100 * Vector3.one;
                    newObject.transform.forward = hitNormal;
                    ObjectsManager.updateGround();
                }
            }

            if (Input.GetMouseButtonUp(0) && isDraggingNow)
            {
                newObject.SetActive(false);
                newObject.SetActive(true);

                newObjectObject.Position = newObject.transform.position;
                newObjectObject.Scale = newObject.transform.localScale;
                newObjectObject.Rotation = newObject.transform.eulerAngles;
                newObjectObject.newMeshData(2);
                // With merge on, each shape after the first of this drag joins the first one.
                if (mergeTog.isOn && firstObj != newObjectObject)
                {
                    mergeObject(firstObj, newObjectObject);
                }

                isDraggingNow = false;

                // Without continuous mode the session ends after one shape. With it, firstObj is
                // kept, so each later shape merges into the same object.
                if (!continuousTog.isOn)
                {
                    isDrag = false;
                    CancelDrag();
                }
            }
        }
        #endregion
    }
}
