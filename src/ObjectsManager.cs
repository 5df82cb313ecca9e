/*
 * Keeps the scene's list of sculpt objects and handles what is done to them as a set. It creates
 * objects from primitives or supplied GameObjects, selects one as the current object and applies
 * the shared shading mode. It also rebuilds the on-screen object list, sizes the ground plane to
 * the visible bounds, remeshes through a background job and runs the per-object pop-up actions.
 * Each Objects entry keeps its own snapshot track, and every snapshot it takes is also registered
 * in globalMeshData through addData, so undoRedo walks one chronological history across all
 * objects. Deleted objects stay in the list, hidden and flagged, until their history entries are
 * discarded, which keeps list indices and button indices aligned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using g3;
using UnityEngine.SceneManagement;

public class ObjectsManager : MonoBehaviour
{
    public PrimitiveManager PrimitiveManager;
    /// <summary>
    /// Static instance used by Objects.newMeshData and setData. It is set at construction and again
    /// in Start, so it must exist before any Objects entry takes a snapshot.
    /// </summary>
    public static ObjectsManager dis;
    public UI_ListBox shadingListbox;
    public GameObject shaderSwitchBtn;
    public Shader matcapShader,flatShader,oneColorShader,wireframeShader;
    /// <summary>
    /// Shading mode shared by changeShading and CreateNewObject: 0 matcap, 1 flat, 2 one color, 3
    /// wireframe. Being static, it also applies to every object created afterwards.
    /// </summary>
    [SerializeField]
    static int currentShading;
    public Manager Manager;
    public GizmosManager GizmosManager;
    public GameObject currentSculpter;
    public int currentSculpterIndex;
    [Range(0, 6)]
    public int recursionLevel = 3;
    public float radius = 1;
    public int verticeSubLimit = 40000;
    public bool visible = true;
    /// <summary>
    /// An entry's index is its identity for currentSculpterIndex, objBtnIndexClicked and
    /// objListBtn. History entries hold the Objects reference instead, so reordering this list does
    /// not disturb undo.
    /// </summary>
    public List<Objects> objects = new List<Objects>();
    public GameObject optionsPanel;
    /// <summary>
    /// clickedObjBtn treats a value of 0.2 or more as a hold and ignores the click.
    /// </summary>
    public float holdTime;
    public GetColorPicker colorPicker;
    public Material sculptMat;
    public Mirror MirrorManager;
    public Text objectNameText;
    public GameObject ObjectButton;
    /// <summary>
    /// Last combined bounds computed by updateGround. centerCamToBound reads it, so it reflects the
    /// scene only as of the last updateGround call.
    /// </summary>
    Bounds objectsBound;
    public GameObject groundObj;
    public MatSelection MatSelection;

    public Manager manager;
    public GizmosManager gm;
    public Camera mainCam;
    public GameObject objectsListContainer;
    /// <summary>
    /// One list button per entry in objects at the same index, including hidden buttons for deleted
    /// entries.
    /// </summary>
    public List<GameObject> objListBtn;
    public GameObject buttonHighlight;
    private Coroutine currentLineCo;
    public Sprite[] showHideSprites;
    public GameObject popUp;

    public Input1 remeshinput;
    public GameObject objectsListobj;
    Vector3 oldMousePos;
    /// <summary>
    /// Index of the entry whose pop-up was opened last; the pop-up actions, applyName and
    /// moveObject act on it.
    /// </summary>
    int objBtnIndexClicked;

    public GameObject camAxes;
    Vector3 AxesPos;

    //rename
    public GameObject renamePanel;
    TouchScreenKeyboard keyboard;
    public Sculpter sculpter;
     public Button showHidebtn;
    public Sprite[] showHideTex;


    /// <summary>
    /// Chronological history across all objects. currentDataIndex points at the last applied entry,
    /// and any entries after it are redo steps.
    /// </summary>
    public List<GlobalMeshData> globalMeshData = new List<GlobalMeshData>();
    /// <summary>
    /// -1 means no entry is applied, so undo is unavailable and the first entry, if any, can be
    /// redone.
    /// </summary>
    public int currentDataIndex = -1;
    public static bool saved = false;
    public Button undoBtn, redoBtn;
    public ObjectsManager()
    {
        // Sets the static instance as soon as the component is constructed.
        dis = this;
    }
    
    void Start()
    {
        currentSculpter = null;
        currentSculpterIndex = -1;
        dis = GetComponent<ObjectsManager>();
        // showHide flips the list panel's visibility, but the panel is deactivated again at the
        // end of Start, so the list starts hidden.
        showHide();
        
        PrimitiveManager.loadPrims(0);

        // Below shader level 35 the shading list box disables item 1; in changeShading, index 1
        // selects the flat shader.
        if (SystemInfo.graphicsShaderLevel < 35)
        {
            shadingListbox.disabledItems.Add(1);
        }
        // Child 0 of the container is the template that setUplist clones; it stays inactive so
        // only the clones show.
        objectsListContainer.transform.GetChild(0).gameObject.SetActive(false);
        objectsListobj.gameObject.SetActive(false);
    }

    /// <summary>
    /// Applies the mode to the stored material of every entry, deleted ones included. A value
    /// outside 0 to 3 is still stored, so objects created later also keep their material's own
    /// shader.
    /// </summary>
    public void changeShading(int index)
    {
        currentShading = index;
        for (int i = 0; i < objects.Count; i++)
        {
            if (currentShading == 1)
            {
                objects[i].mat.shader = flatShader;
            }
            else if (currentShading == 0)
            {
                objects[i].mat.shader = matcapShader;
            }
            else if (currentShading == 2)
            {
                objects[i].mat.shader = oneColorShader;
            }
            else if (currentShading == 3)
            {
                objects[i].mat.shader = wireframeShader;
            }
        }
    }

    /// <summary>
    /// Builds or adopts a sculpt GameObject, wraps it in an Objects entry, appends it and selects
    /// it. With obj null, index 0 to 3 build an icosphere, plane, cube or torus at the origin in
    /// the picker's color, and higher indices copy the mesh of PrimitiveManager.prims[index]. An
    /// index at or past the prims length returns null before anything is added. With obj given,
    /// index is ignored, and the object must already carry a MeshFilter, MeshRenderer and
    /// MeshCollider because they are read below.
    /// </summary>
    public Objects CreateNewObject(int index, GameObject obj = null, bool currentMat = false)
    {
        GameObject sculpt;
        if (obj == null)
        {
            switch (index)
            {
                case 0:
                    sculpt = Prims.IcoSphere.Create(Vector3.zero, recursionLevel, radius, sculptMat, colorPicker.Color);
                    break;
                case 1:
                    sculpt = Prims.Plane.Create(Vector3.zero, 6f, 6f, 10, 10, sculptMat, colorPicker.Color);
                    break;
                case 2:
                    sculpt = Prims.Cube.Create(Vector3.zero, 2f, sculptMat, colorPicker.Color);
                    break;
                case 3:
                    sculpt = Prims.Torus.Create(Vector3.zero, 1, sculptMat, colorPicker.Color);
                    break;
                default:
                    if (index < PrimitiveManager.prims.Length)
                    {
                        sculpt = sculpt = Prims.baseMesh.Create(PrimitiveManager.prims[index].meshFilter.sharedMesh, sculptMat, colorPicker.Color);
                    }
                    else
                    {
                        return null;
                    }
                    break;
            }
            // The name always comes from the prims entry at the same index, so prims must have at
            // least as many entries as the built-in cases.
            sculpt.name = PrimitiveManager.prims[index].name;
        }
        else
        {
            sculpt = obj;
        }


        // A new object always ends with material 0 and white selected in the pickers;
        // dublicateObject reapplies the source's material and color afterwards.
        int matIndex = 0;
        Color color = Color.white;
        

        sculpt.GetComponent<MeshCollider>().cookingOptions = MeshColliderCookingOptions.None;
        sculpt.AddComponent<MyMeshCollider>();
        // Drawn over the object while the wireframe toggle is on.
        sculpt.AddComponent<wireframe>().enabled = Cam.dis.isWireFrame;
        // Reading MeshRenderer.material gives this renderer its own material instance, so the
        // shader and color set on it affect only this object.
        Material mat = sculpt.GetComponent<MeshRenderer>().material;
        if (currentShading == 1)
        {
            mat.shader = flatShader;
        }
        else if (currentShading == 0)
        {
            mat.shader = matcapShader;
        }
        else if (currentShading == 2)
        {
            mat.shader = oneColorShader;
        }
        else if (currentShading == 3)
        {
            mat.shader = wireframeShader;
        }
        // Normals are recalculated before the Objects entry is built, so the first snapshot
        // records them.
        sculpt.GetComponent<MeshFilter>().mesh.RecalculateNormals();
        Objects om = new Objects(sculpt, sculpt.GetComponent<MeshFilter>().sharedMesh, sculpt.GetComponent<MeshCollider>(), sculpt.GetComponent<MyMeshCollider>(), sculpt.GetComponent<MeshRenderer>().material, sculpt.transform.localScale, sculpt.transform.position, sculpt.transform.eulerAngles);
        objects.Add(om);
        // While a primitive is being dragged, no snapshot is taken. Otherwise this snapshot
        // becomes the object's track entry 0, which undoRedo treats as its creation: undoing it
        // hides the object and marks it deleted.
        if (!PrimitiveManager.isDrag)
        {
            om.newMeshData(2);
        }
        currentSculpterIndex = objects.Count - 1;
        // With its default arguments, setCurrentObject ends in undoRedo(0), which refreshes the
        // undo buttons and the list after the new snapshot.
        setCurrentObject(currentSculpterIndex, true);
        setUplist();
        MatSelection.selectMat(matIndex);
        colorPicker.setColor(color);
        return om;
    }

    //sets the CurrentObject 
    public void setCurrentObject(int index, bool prepare = false,bool scroll = true, bool undoredo = true)
    {
        // Selects objects[index] and refreshes every view that depends on the selection. An index
        // out of range clears the selection and hides the mesh menu, but leaves
        // currentSculpterIndex unchanged. The selected object gets layer 10 and all others get
        // layer 11. With undoredo true, it calls undoRedo(0), which calls back here with undoredo
        // false; that flag is what stops the two methods from recursing.
        if (index >= objects.Count || index < 0)
        {
            MeshManager.instance.meshMenu.SetActive(false);
            currentSculpter = null;
            objectNameText.text = "";
            return;
        }
        for (int i = 0; i < objects.Count; i++)
        {
            if (i == index)
            {
                currentSculpter = objects[i].go;
                // The renderer gets the entry's stored material back, replacing whatever material
                // was assigned in between.
                objects[i].go.GetComponent<MeshRenderer>().material = objects[i].mat;
                objects[i].go.layer = 10;
                currentSculpterIndex = i;
            }
            else
            {
                objects[i].go.layer = 11;
            }
        }
        gm.setGismos();
        Material mat = objects[currentSculpterIndex].mat;
        objectNameText.text = currentSculpter.name;
        sculpter.setCurrentObject();
        manager.updateInfo();
        MatSelection.SetCurrentMat(objects[currentSculpterIndex].matIndex);
        colorPicker.setColor(objects[currentSculpterIndex].color);

        // undoRedo(0) may move the selection: if the newest history entry belongs to a deleted
        // object, it picks the first entry not deleted.
        if (undoredo)
        {
            undoRedo(0);
        }
        MirrorManager.setUp();
        MirrorManager.updateSelected();
        if (scroll)
        {
            scrollToCurrentObjBtn();
        }
        GizmosManager.updateGizmos();
        updateGround();
        MeshManager.instance.setCurrentObject();
}

    public void updateMatColor()
    {
        // Does nothing without a selection; otherwise the picker color is stored on the entry and
        // written to its material's _Color property.
        if (currentSculpter != null)
        {
            objects[currentSculpterIndex].color = colorPicker.Color;
            objects[currentSculpterIndex].mat.SetColor("_Color", colorPicker.Color);
        }

    }

    /// <summary>
    /// Places the ground under all visible objects and their mirrors when the plane option is on;
    /// with all true, mesh bounds are recalculated first. Deleted objects are inactive, so they are
    /// skipped. Example: bounds centered at (0,1,0) with extents (2,1,3) put the ground at (0,0,0)
    /// with scale (0.6,1,0.6), the larger horizontal extent divided by 5. If no object is visible,
    /// the empty bounds put it at the origin with zero width.
    /// </summary>
    public void updateGround(bool all = false)
    {
        if (!Cam.planeBoundsIsOn)
        {
            return;
        }
        if(objects.Count == 0)
        {
            groundObj.SetActive(false);
            return;
        }
        groundObj.SetActive(true);
        // The bounds start empty at the origin. The first visible object's bounds then replace
        // them, so the origin is not pulled into the result.
        objectsBound = new Bounds();
        bool first = true;
        for (int i = 0; i < objects.Count; i++)
        {
            if (all)
            {
                objects[i].go.GetComponent<MeshFilter>().mesh.RecalculateBounds();
                if (objects[i].mirror)
                {
                    objects[i].mirror.GetComponent<MeshFilter>().mesh.RecalculateBounds();
                }
            }
            if (objects[i].go.activeInHierarchy)
            {
                Bounds b = objects[i].go.GetComponent<MeshRenderer>().bounds;
                if (first)
                {
                    objectsBound = b;
                    first = false;
                }
                else
                {
                    objectsBound.Encapsulate(b);
                }
                if (objects[i].mirror != null)
                {
                    b = objects[i].mirror.GetComponent<MeshRenderer>().bounds;
                    objectsBound.Encapsulate(b);
                }
            }
        }
        Vector3 position = objectsBound.center;
        position.y -= objectsBound.extents.y;
        groundObj.transform.position = position;
        float s = Mathf.Max(objectsBound.extents.x, objectsBound.extents.z) / 5;
        groundObj.transform.localScale = new Vector3(s, 1, s);
    }

    /// <summary>
    /// Moves the camera pivot to the center of the last computed bounds and sets child 0 back along
    /// its local z by the bounds' half-diagonal plus 23; extents (3,4,0) give a distance of 28.
    /// </summary>
    public void centerCamToBound()
    {
        Debug.Log("centerCamToBound");
        camAxes.transform.position = objectsBound.center;
        camAxes.transform.GetChild(0).transform.localPosition = new Vector3(0,0, -objectsBound.extents.magnitude - 23);
    }

    public void prepareObjectsForRendering()
    {
    }

    public void resetObjects()
    {
    }

    /// <summary>
    /// Destroys the old buttons and clones the template once per entry. Each clone's children are
    /// used as follows: 0 name text, 1 show/hide button with its sprite, 2 selection highlight, 3
    /// pop-up button. Deleted entries still get a clone, only hidden, so button i always belongs to
    /// objects[i].
    /// </summary>
    void setUplist()
    {
        GameObject obgb = objectsListContainer.transform.GetChild(0).gameObject;
        obgb.SetActive(false);
        for (int i = 0; i < objListBtn.Count; i++)
        {
            Destroy(objListBtn[i].gameObject);
        }
        objListBtn = new List<GameObject>();
        for (int i = 0; i < objects.Count; i++)
        {
            // Clones are appended after the template, so the template stays at child 0 for the
            // next rebuild.
            GameObject g = Instantiate(obgb);
            g.SetActive(true);
            g.transform.GetChild(0).gameObject.GetComponent<Text>().text = objects[i].go.name;
            g.transform.SetParent(objectsListContainer.transform, false);
            // A separate copy per iteration lets each listener keep its own index instead of the
            // loop variable's final value.
            int idx = i;
            g.GetComponent<Button>().onClick.AddListener(()=> clickedObjBtn(idx));
            g.transform.GetChild(1).gameObject.GetComponent<Button>().onClick.AddListener(()=> showHide(idx));
            g.transform.GetChild(3).gameObject.GetComponent<Button>().onClick.AddListener(() => showPopUp(idx));
            g.transform.GetChild(1).gameObject.GetComponent<Image>().sprite = showHideSprites[(objects[i].active) ? 0 : 1];
            g.transform.GetChild(2).gameObject.SetActive(currentSculpterIndex == i);

            g.AddComponent<objBtn>().index = idx;
            g.GetComponent<objBtn>().objectsManager = GetComponent<ObjectsManager>();
            if (objects[i].deleted)
            {
                g.SetActive(false);
            }
            objListBtn.Add(g);
            g.transform.GetChild(2).gameObject.SetActive(i == currentSculpterIndex);
        }
        ObjectsMethodes.refrech(objectsListContainer.transform.parent.gameObject);
    }

    /// <summary>
    /// Selects the clicked entry without scrolling and moves the highlight directly, because
    /// setCurrentObject does not rebuild the list.
    /// </summary>
    public void clickedObjBtn(int index)
    {
        if(holdTime >= .2f)
        {
            return;
        }
        currentSculpterIndex = index;
        setCurrentObject(currentSculpterIndex,false, false);
        for (int i = 0; i < objListBtn.Count; i++)
        {
            objListBtn[i].transform.GetChild(2).gameObject.SetActive(i == index);
        }
    }

    /// <summary>
    /// state -1 toggles from the object's current active state, 0 hides and any positive value
    /// shows. The mirror follows. The active flag is stored because setData restores it when
    /// stepping to a snapshot that is not deleted.
    /// </summary>
    public void showHide(int index, int state = -1)
    {
        bool active = !objects[index].go.activeInHierarchy;
        if (state > -1)
        {
            active = (state == 0) ? false : true;
        }
        objects[index].go.SetActive(active);
        if (objects[index].mirror != null)
        {
            objects[index].mirror.SetActive(active);
        }
        objects[index].active = active;
        objListBtn[index].transform.GetChild(1).gameObject.GetComponent<Image>().sprite = showHideSprites[(active) ? 0 : 1];
        updateGround();
    }

    /// <summary>
    /// Shows the waiting screen and lets two frames pass. It then polls the job thread once per
    /// frame and writes the result arrays into the current object's mesh. Finally it records a
    /// snapshot and rebuilds the neighbor table before hiding the screen.
    /// </summary>
    IEnumerator unionMeshes()
    {
        manager.Sculpter.waitingScreen.SetActive(true);
        yield return 0;
        yield return 0;
        UnionMeshesJob j = new UnionMeshesJob();
        Mesh m = objects[currentSculpterIndex].mesh;
        j.postion1 = objects[currentSculpterIndex].go.transform.position;
        g3.DMesh3 startMesh = null;
        startMesh = new g3.DMesh3(startMesh, true, true, true, true);
        g3.MeshTransforms.Translate(startMesh, new g3.Vector3d(j.postion1.x, j.postion1.y, j.postion1.z));
        j.startMesh = startMesh;
        j.Start();
        while (j.m_Thread.IsAlive)
        {
            yield return 0;
        }
        Mesh new_m = objects[dis.currentSculpterIndex].mesh;
        new_m.Clear();
        meshExtension.setIndex(new_m);
        new_m.vertices = j.verts_res;
        new_m.triangles = j.tris_res;
        new_m.colors = j.cols_res;
        new_m.RecalculateNormals();
        objects[dis.currentSculpterIndex].newMeshData(0);
        objects[dis.currentSculpterIndex].setNears();
        objects[dis.currentSculpterIndex].mesh = new_m;
        sculpter.setCurrentObject();
        
        yield return 0;
        manager.Sculpter.waitingScreen.SetActive(false);
        yield return null;
    }

    public void remesh()
    {
        StartCoroutine(remeshCore());
    }

    /// <summary>
    /// Runs the current object's mesh through UnionMeshesJob, with the remesh input as threshold.
    /// The mesh arrays are read here on the main thread and handed to the job, whose thread is then
    /// polled once per frame. If the result has more vertices than Sculpter.subLimits allows, it is
    /// dropped with a message and the mesh stays as it was. The limit is read at index 1 when
    /// 32-bit index buffers are supported and at index 0 otherwise.
    /// </summary>
    IEnumerator remeshCore()
    {
        manager.Sculpter.waitingScreen.SetActive(true);
        UnionMeshesJob j = new UnionMeshesJob();
        Mesh m = objects[currentSculpterIndex].mesh;
        j.verts = m.vertices;
        j.norms = m.normals;
        j.tris =m.triangles;
        j.cols = m.colors;
        // A remesh input that is not a valid float closes the waiting screen and leaves the mesh.
        if (!float.TryParse(remeshinput.value, out j.threeshold))
        {
            manager.Sculpter.waitingScreen.SetActive(false);
            yield break;
        }
        j.Start();
        while (j.m_Thread.IsAlive)
        {
            yield return 0;
        }
        Mesh new_m = objects[currentSculpterIndex].go.GetComponent<MeshFilter>().sharedMesh;
        int limit = Sculpter.subLimits[SystemInfo.supports32bitsIndexBuffer ? 1 : 0];
        if (j.verts_res.Length > limit)
        {
            popMessage.show("Remeshing limit reached");
            manager.Sculpter.waitingScreen.SetActive(false);
            yield break;
        }
        // On success, the shared mesh is rewritten in place, the neighbor table is rebuilt and a
        // type 0 snapshot is recorded, so the remesh can be undone.
        new_m.Clear();
        meshExtension.setIndex(new_m);
        new_m.vertices = j.verts_res;
        new_m.normals = j.norms_res;
        new_m.triangles = j.tris_res;
        new_m.colors = j.cols_res;
        new_m.RecalculateNormals();
        new_m.RecalculateBounds();
        objects[currentSculpterIndex].mesh = new_m;
        objects[currentSculpterIndex].setNears();
        objects[currentSculpterIndex].newMeshData(0);
        undoRedo(0);
        sculpter.setCurrentObject();
        manager.Sculpter.waitingScreen.SetActive(false);
        yield return null;
    }

    public void showPopUp(int index)
    {
        oldMousePos = Input.mousePosition;
        StartCoroutine(spp(index));
    }

    /// <summary>
    /// Parenting to the button's child 3 first lets the anchored position, minus half the pop-up's
    /// size, be set relative to that button. Reparenting keeps the resulting world position, and
    /// placing the pop-up as the sibling right after the objects list draws it over the list.
    /// </summary>
    IEnumerator spp(int index)
    {
        popUp.transform.SetParent(objListBtn[index].transform.GetChild(3));
        Vector2 pivSize = popUp.GetComponent<RectTransform>().sizeDelta/2;
        pivSize = new Vector2(-pivSize.x, -pivSize.y);
        popUp.GetComponent<RectTransform>().anchoredPosition = pivSize;
        popUp.transform.SetParent(objectsListobj.transform.parent);
        popUp.transform.SetSiblingIndex(objectsListobj.transform.GetSiblingIndex() + 1);
        objBtnIndexClicked = index;
        popUp.SetActive(true);
        yield return 0;
    }

    /// <summary>
    /// dir 1 swaps the pop-up's entry with the next one and -1 swaps it with the previous one; at
    /// either end nothing is swapped, but the selection and list are still refreshed. After a swap,
    /// the moved entry becomes the selection.
    /// </summary>
    public void moveObject(int dir)
    {
        popUp.SetActive(false);
        if (dir == 1)
        {
            if (objects.Count > objBtnIndexClicked + 1)
            {
                Objects om = objects[objBtnIndexClicked + 1];
                objects[objBtnIndexClicked + 1] = objects[objBtnIndexClicked];
                objects[objBtnIndexClicked] = om;
                currentSculpterIndex = objBtnIndexClicked + 1;
            }
        }
        if (dir == -1)
        {
            if (objBtnIndexClicked - 1 >= 0)
            {
                Objects om = objects[objBtnIndexClicked - 1];
                objects[objBtnIndexClicked - 1] = objects[objBtnIndexClicked];
                objects[objBtnIndexClicked] = om;
                currentSculpterIndex = objBtnIndexClicked - 1;
            }
        }
        setCurrentObject(currentSculpterIndex, false, false);
        setUplist();
    }

    public void popSelectedItem(int index)
    {
        popUp.SetActive(false);
        switch (index)
        {
            // go to
            case 0:
                gotToObj();
                break;
            //subdevide
            case 1:
                subdevideMesh();
                break;
            //rename
            case 2:
                renameObject();
                break;
            //delete
            case 3:
                deleteObject();
                break;
            //reset position
            case 4:
                resetObject(0);
                break;
            //reset scale
            case 5:
                resetObject(1);
                break;
            //reset rotation
            case 6:
                resetObject(2);
                break;
            //dublicate
            
            case 7:
                dublicateObject(objBtnIndexClicked);
                break;
        }
    }

    /// <summary>
    /// A negative index duplicates the current selection. The copy gets the source's transform,
    /// fresh copies of its mesh arrays and a new material from sculptMat, then goes through
    /// CreateNewObject. The new entry is appended at the end, so objBtnIndexClicked still points at
    /// the source when its material index and color are reapplied.
    /// </summary>
    public void dublicateObject(int objBtnIndexClicked)
    {
        if (objBtnIndexClicked < 0)
        {
            objBtnIndexClicked = currentSculpterIndex;
        }
        GameObject dob = objects[objBtnIndexClicked].go;
        GameObject g = new GameObject(dob.name);
        g.transform.position = dob.transform.position;
        g.transform.rotation = dob.transform.rotation;
        g.transform.localScale = dob.transform.localScale;

        Mesh m1 = dob.GetComponent<MeshFilter>().mesh;

        Mesh mesh = g.AddComponent<MeshFilter>().mesh;
        meshExtension.setIndex(mesh);
        mesh.Clear();
        mesh.vertices = m1.vertices;
        mesh.normals = m1.normals;
        mesh.colors = m1.colors;
        mesh.triangles = m1.triangles;
        mesh.MarkDynamic();
        MeshRenderer mr = g.AddComponent<MeshRenderer>();
        Material m2 = new Material(sculptMat);
        mr.material = m2;
        g.AddComponent<MyMeshCollider>();
        g.AddComponent<MeshCollider>().sharedMesh = mesh;
        CreateNewObject(-1, g).Position = g.transform.position;
        MatSelection.selectMat(objects[objBtnIndexClicked].matIndex);
        colorPicker.setColor(objects[objBtnIndexClicked].color);
    }

    /// <summary>
    /// Wraps a supplied mesh as a new object at the origin under the given name. The arrays are
    /// copied into a new mesh, and the pickers keep the white and material 0 set by
    /// CreateNewObject.
    /// </summary>
    public void gameObjectFromMesh(string name, Mesh mesh)
    {

        GameObject g = new GameObject(name);

        Mesh mesh_ = g.AddComponent<MeshFilter>().mesh;
        meshExtension.setIndex(mesh_);
        mesh_.Clear();
        mesh_.vertices = mesh.vertices;
        mesh_.normals = mesh.normals;
        mesh_.colors = mesh.colors;
        mesh_.triangles = mesh.triangles;
        mesh_.MarkDynamic();
        mesh_.RecalculateNormals();
        mesh_.RecalculateBounds();
        MeshRenderer mr = g.AddComponent<MeshRenderer>();
        Material m2 = new Material(sculptMat);
        mr.material = m2;
        g.AddComponent<MeshCollider>().sharedMesh = mesh_;
        CreateNewObject(-1, g).Position = g.transform.position;
    }
    /// <summary>
    /// Builds a new object from a mesh, placed, rotated and scaled like the current selection, then
    /// destroys the passed mesh, so the caller must not use it afterwards. The material index is
    /// taken from the pop-up's entry, and the color is reset to white.
    /// </summary>
    public void objectFromMesh(Mesh mesh)
    {

        GameObject g = new GameObject(currentSculpter.name);
        g.transform.position = currentSculpter.transform.position;
        g.transform.rotation = currentSculpter.transform.rotation;
        g.transform.localScale = currentSculpter.transform.localScale;

        Mesh mesh_ = g.AddComponent<MeshFilter>().mesh;
        meshExtension.setIndex(mesh_);
        mesh_.Clear();
        mesh_.vertices = mesh.vertices;
        mesh_.normals = mesh.normals;
        mesh_.colors = mesh.colors;
        mesh_.triangles = mesh.triangles;
        mesh_.MarkDynamic();
        MeshRenderer mr = g.AddComponent<MeshRenderer>();
        Material m2 = new Material(sculptMat);
        mr.material = m2;
        g.AddComponent<MeshCollider>().sharedMesh = mesh_;
        CreateNewObject(-1, g).Position = g.transform.position;
        MatSelection.selectMat(objects[objBtnIndexClicked].matIndex);
        colorPicker.setColor(Color.white);
        Destroy(mesh);
    }

    /// <summary>
    /// op 0 resets position, 1 resets scale, 2 resets rotation, and any other value resets all
    /// three. index -1 targets the pop-up's entry; any other value targets the current selection,
    /// whatever its number. The cached transform fields are updated before the type 1 snapshot, so
    /// it records the reset values.
    /// </summary>
    public void resetObject(int op, int index = -1)
    {
        int i = (index == -1) ? objBtnIndexClicked : currentSculpterIndex;
        if (op==0)
        {
            objects[i].go.transform.position = Vector3.zero;
            objects[i].Position = objects[i].go.transform.position;
        }
        else if (op == 1)
        {
            objects[i].go.transform.localScale = Vector3.one;
            objects[i].Scale = objects[i].go.transform.localScale;
        }
        else if (op == 2)
        {
            objects[i].go.transform.eulerAngles = Vector3.zero;
            objects[i].Rotation = objects[i].go.transform.eulerAngles;
        }
        else
        {
            objects[i].go.transform.position = Vector3.zero;
            objects[i].Position = objects[i].go.transform.position;

            objects[i].go.transform.localScale = Vector3.one;
            objects[i].Scale = objects[i].go.transform.localScale;

            objects[i].go.transform.eulerAngles = Vector3.zero;
            objects[i].Rotation = objects[i].go.transform.eulerAngles;
        }


        objects[i].newMeshData(1);

        GizmosManager.positionGizmos();
        dis.undoRedo(0);
        updateGround();
    }

    /// <summary>
    /// Moves the camera pivot onto the pop-up's object, keeping the previous pivot position in
    /// AxesPos.
    /// </summary>
    void gotToObj()
    {
        AxesPos = camAxes.transform.position;
        camAxes.transform.position = objects[objBtnIndexClicked].go.transform.position;
    }

    void renameObject()
    {
        keyboard = TouchScreenKeyboard.Open(objects[objBtnIndexClicked].go.name, TouchScreenKeyboardType.Default, false, false, false, false, "Name of Object");
        StartCoroutine(listenToKeyboard());
    }

    /// <summary>
    /// Polls the keyboard once per frame. A cancel ends without renaming, while a finished edit
    /// applies the text and then calls Save_Load.setSave(false).
    /// </summary>
    IEnumerator listenToKeyboard()
    {
        while (!keyboard.done && !keyboard.wasCanceled)
        {
            yield return 0;
        }
        if (keyboard.done)
        {
            applyName(keyboard.text);
            Save_Load.setSave(false);
            manager.updateInfo();
        }
        yield return 0;
    }
    /// <summary>
    /// Renames the pop-up's entry and its button label; objBtnIndexClicked must already point at
    /// the intended entry.
    /// </summary>
    public void applyName(string n)
    {
        string name = n;
        objects[objBtnIndexClicked].go.name = name;
        objListBtn[objBtnIndexClicked].transform.GetChild(0).gameObject.GetComponent<Text>().text = name;
    }

    /// <summary>
    /// index -1 is the pop-up path and acts on the pop-up's entry; any other value acts on the
    /// current selection.
    /// </summary>
    public void subdevideMesh(int index = -1)
    {
        int i;
        if (index == -1)
        {
            i = objBtnIndexClicked;
            // The pop-up's object is selected first, so Subdevide records it as the current one.
            setCurrentObject(i, false, false);
            for (int k = 0; k < objListBtn.Count; k++)
            {
                objListBtn[k].transform.GetChild(2).gameObject.SetActive(k == i);
            }
        }
        else
        {
            i = currentSculpterIndex;
        }
        sculpter.Subdevide(objects[i].go);
    }

    public void deleteObject()
    {
        // deleteObjectNow runs only as the confirmation's callback.
        new Message("Delete " + objects[objBtnIndexClicked].go.name, "Are you sure you want to delete this Object?", Message.type.yes_no, "No", "Yes", Message.icon.confirm, null, () => deleteObjectNow());
    }

    /// <summary>
    /// Soft delete: the object and its mirror are hidden and flagged, and a type 0 snapshot is
    /// taken with the deleted flag set, so undo can bring the object back. The entry stays in
    /// objects until addData drops its history. A non-negative index overrides the pop-up's entry.
    /// When a selection exists, the newest history entry now belongs to a deleted object, so
    /// undoRedo(0), reached through setCurrentObject, moves the selection to the first entry not
    /// deleted, or to -1 when none is left.
    /// </summary>
    public void deleteObjectNow(int index = -1)
    {
        if (index > -1)
        {
            objBtnIndexClicked = index;
        }
        objects[objBtnIndexClicked].go.SetActive(false);
        if (objects[objBtnIndexClicked].mirrorAxes > -1)
        {
            if (objects[objBtnIndexClicked].mirror)
            {
                objects[objBtnIndexClicked].mirror.SetActive(false);
            }
        }
        objects[objBtnIndexClicked].deleted = true;
        objects[objBtnIndexClicked].newMeshData(0);
        if (currentSculpterIndex > objects.Count - 1)
        {
            currentSculpterIndex = objects.Count - 1;
        }
        if (currentSculpterIndex > -1)
        {
            setCurrentObject(currentSculpterIndex, false, true);
        }
        else
        {
            undoRedo(0);
        }
        if (currentSculpterIndex < 0)
        {
            objectNameText.text = "";
        }
        undoStack.instance.Update_();
        setUplist();
        updateGround();
        
    }

    /// <summary>
    /// Toggles the objects list panel from its current visibility and stores the result in visible.
    /// </summary>
    public void showHide()
    {
        visible = !objectsListobj.gameObject.activeInHierarchy;
        if (visible)
        {
            scrollToCurrentObjBtn();
        }
        objectsListobj.gameObject.SetActive(visible);
    }

    public void showHide2(bool e)
    {
        showHide();
    }
    void scrollToCurrentObjBtn()
    {
    }

    /// <summary>
    /// Registers a snapshot in the global history. Entries after currentDataIndex are redo steps
    /// that a new action invalidates. They are removed newest first, each together with the last
    /// snapshot in its owner's track, and an owner flagged deleted is destroyed and removed from
    /// objects. Example: with five entries and currentDataIndex 2, entries 4 and 3 go and the new
    /// one lands at index 3. Objects.newMeshData calls this before appending to its own track, so
    /// the trimming never removes the new snapshot.
    /// </summary>
    public void addData(Objects.meshData om, Objects o)
    {
        if (currentDataIndex < globalMeshData.Count - 1)
        {
            int num = 0;
            for (int i = globalMeshData.Count - 1; i > currentDataIndex; i--)
            {
                num++;
                var d = globalMeshData[i].data;
                var obj = globalMeshData[i].object_;
                // Each discarded global entry takes the last snapshot of its owner's track with
                // it, so the two histories are trimmed in step.
                obj.dataTrack.RemoveAt(obj.dataTrack.Count - 1);
                obj.dataTrackIndex = obj.dataTrack.Count - 1;
                
                if (obj.deleted)
                {
                    int li = objects.IndexOf(obj);
                    Destroy(obj.go);
                    Destroy(obj.mat);
                    if (obj.mirror != null)
                    {
                        Destroy(obj.mirror);
                    }
                    objects.Remove(obj);
                    // Removing an earlier entry shifts later indices down by one, so the selection
                    // index follows its object.
                    if (currentSculpterIndex > li)
                        currentSculpterIndex--;
                    setUplist();
                    Debug.Log("Object deleted");
                }
                    globalMeshData.RemoveAt(i);
            }
            currentDataIndex = globalMeshData.Count - 1;
            Debug.Log("removed redos: "+ num);
        }
        globalMeshData.Add(new GlobalMeshData(om, o));
        currentDataIndex++;

        // Past the undo stack length, the oldest entry is dropped. Its owner is destroyed only if
        // it is flagged deleted and no later entry still refers to it.
        if (globalMeshData.Count > undoStack.instance.stackLength)
        {
            Debug.Log("removed first undo");
            currentDataIndex--;
            var obj = globalMeshData[0].object_;
            if (obj.deleted)
            {
                var d = obj;
                bool t = true;
                for (int i = 1; i < globalMeshData.Count; i++)
                {
                    if(globalMeshData[i].object_ == d)
                    {
                        t = false;
                        break;
                    }
                }
                if (t)
                {
                    int li = objects.IndexOf(obj);
                    Destroy(obj.go);
                    Destroy(obj.mat);
                    if (obj.mirror != null)
                    {
                        Destroy(obj.mirror);
                    }
                    objects.Remove(obj);
                    if (currentSculpterIndex > li)
                    {
                        currentSculpterIndex--;
                        setCurrentObject(currentSculpterIndex);
                        sculpter.setCurrentObject();
                    }
                    setUplist();
                    Debug.Log("Object deleted");
                }
            }
            globalMeshData.RemoveAt(0);
        }
    }

    /// <summary>
    /// state 0 only refreshes, -1 undoes one global step and 1 redoes one. Undo at an object's
    /// track entry 0 restores no snapshot; it marks the object deleted and hides it, and redo
    /// revives such an object the same way. Example: create (entry 0), then sculpt (entry 1), with
    /// currentDataIndex 1. Undo steps the object's track from 1 to 0 and sets currentDataIndex to
    /// 0. Undo again hides it (-1). Redo revives it (0), and redo again steps its track back to 1.
    /// </summary>
    public void undoRedo(int state = 0)
    {
        // Without a selection, state 0 only refreshes the buttons, ground, menu and undo stack,
        // then returns before anything is restored or selected.
        if (state == 0 && currentSculpterIndex == -1)
        {
            updateUndoBtns();
            updateGround();
            MeshManager.instance.meshMenu.SetActive(false);
            undoStack.instance.Update_();
            return;
        }
        if (state == -1 && currentDataIndex <= -1)
        {
            return;
        }
        if (state == 1 && currentDataIndex >= globalMeshData.Count - 1)
        {
            return;
        }
        if (state == 1)
        {
            currentDataIndex++;
            // A deleted object still at its first snapshot was hidden by undoing its creation, so
            // redo revives it instead of stepping its track.
            if (globalMeshData[currentDataIndex].object_.dataTrackIndex == 0 && globalMeshData[currentDataIndex].object_.deleted)
            {
                globalMeshData[currentDataIndex].object_.deleted = false;
                globalMeshData[currentDataIndex].object_.go.SetActive(true);
            }
            else
            {
                globalMeshData[currentDataIndex].object_.Redo();
            }
            Objects o = globalMeshData[currentDataIndex].object_;
            // A mirrored object's mirror is matched to the object's new visibility.
            if (o.mirrorAxes > -1)
            {
                if (o.mirror.activeInHierarchy != o.go.activeInHierarchy)
                {
                    o.mirror.SetActive(o.go.activeInHierarchy);
                }
            }
            updateGround();
        }
        else if (state == -1 && currentDataIndex > -1)
        {
            // The object's own track index, not the global index, decides whether this step undoes
            // a creation.
            if (globalMeshData[currentDataIndex].object_.dataTrackIndex == 0)
            {
                    globalMeshData[currentDataIndex].object_.deleted = true;
                    globalMeshData[currentDataIndex].object_.go.SetActive(false);
            }
            else
            {
                globalMeshData[currentDataIndex].object_.Undo();
            }
            Objects o = globalMeshData[currentDataIndex].object_;
            if (o.mirrorAxes > -1)
            {
                if (o.mirror.activeInHierarchy != o.go.activeInHierarchy)
                {
                    o.mirror.SetActive(o.go.activeInHierarchy);
                }
            }
            currentDataIndex--;
            updateGround();
        }
        Save_Load.setSave(false);
        MeshManager.instance.updateTransformInput();
        // After an undo or redo, the selection moves to the owner of the entry now at
        // currentDataIndex; on a refresh it moves only when that owner is deleted. A deleted or
        // missing owner gives way to the first entry not deleted, or -1 when none is left.
        if (currentDataIndex > -1)
        {
            if (state != 0 || globalMeshData[currentDataIndex].object_.deleted)
            {
                int index = objects.IndexOf(globalMeshData[currentDataIndex].object_);
                if (globalMeshData[currentDataIndex].object_.deleted)
                {
                    index = -1;
                }
                if (index == -1)
                {
                    for (int i = 0; i < objects.Count; i++)
                    {
                        if (!objects[i].deleted)
                        {
                            index = i;
                            break;
                        }
                    }
                }
                currentSculpterIndex = index;
            }
        }

        // undoredo is false here, which stops setCurrentObject from calling back into this method.
        setCurrentObject(currentSculpterIndex, false, true, false);
        if(currentSculpterIndex > -1)
            MirrorManager.LateUpdate();
        sculpter.setCurrentObject();
        manager.updateInfo();
        if (currentSculpterIndex > -1)
        {
            GizmosManager.positionGizmos();
        }
        setUplist();
        updateUndoBtns();
        undoStack.instance.Update_();
    }
    /// <summary>
    /// Undo is enabled whenever entries exist and currentDataIndex is 0 or more. Redo is enabled
    /// whenever currentDataIndex is below the last index; with three entries and currentDataIndex
    /// 2, undo is on and redo is off.
    /// </summary>
    void updateUndoBtns()
    {
        SetButton.State(undoBtn, currentDataIndex > 0 || (globalMeshData.Count > 0 && currentDataIndex == 0), true);
        SetButton.State(redoBtn, currentDataIndex < globalMeshData.Count - 1  || (globalMeshData.Count > 0 && currentDataIndex == -1), true);
    }

    /// <summary>
    /// last 0 destroys every object, and a positive last destroys only that many objects from the
    /// end. The whole history is cleared either way and the selection is reset. A new icosphere is
    /// then created unless Preferences.startWithEmptyScene is set or createObj is false, and its
    /// creation becomes the only history entry.
    /// </summary>
    public void clearALl(bool createObj = true, int last = 0)
    {
        int start = 0;
        if (last != 0)
        {
            start = objects.Count - last;
        }
        for (int i = objects.Count - 1; i >= start; i--)
        {
            Destroy(objects[i].go);
            if (objects[i].mirror != null)
            {
                Destroy(objects[i].mirror);
            }
            Destroy(objects[i].mat);
            objects.RemoveAt(i);
        }
        globalMeshData.Clear();
        currentDataIndex = -1;
        setUplist();
        currentSculpter = null;
        currentSculpterIndex = -1;
        colorPicker.setColor(colorPicker.startingColor);

        if (!Preferences.startWithEmptyScene)
            if (createObj)
                CreateNewObject(0);
        Save_Load.setSave(true);
        undoRedo(0);
    }

    /// <summary>
    /// Removes str_ repeatedly until none remains, which also catches occurrences that a removal
    /// creates: "aabb" with "ab" becomes "ab" and then "". str_ must be non-empty, since
    /// string.Replace throws for an empty old value.
    /// </summary>
    static string ReplaceAll(string str, string str_)
    {
        int pdIndex = str.IndexOf(str_);
        while (pdIndex >= 0)
        {
            str = str.Replace(str_, "");
            pdIndex = str.IndexOf(str_);
        }

        return str;
    }

    /// <summary>
    /// Wraps one sculpt GameObject with its mesh, colliders, material, cached transform, color and
    /// material index, plus its own snapshot track for undo. deleted is a soft-delete flag that
    /// hides the object while keeping the entry. active is the user's show/hide choice, kept
    /// separate so that restoring a snapshot that is not deleted brings that choice back.
    /// </summary>
    [Serializable]
        public class Objects
        {
            public Color keyColor = Color.white;
            public bool deleted = false;
            public GameObject go, mirror;
            /// <summary>
            /// -1 means no mirror; any higher value makes undo, redo and setData keep mirror's
            /// visibility in step with go.
            /// </summary>
            public int mirrorAxes = -1;
            /// <summary>
            /// Cached transform that snapshots record and setData writes back onto go; it must be
            /// updated before newMeshData for a change to be recorded.
            /// </summary>
            public Vector3 Scale, Position, Rotation;
            public Mesh mesh;
            public MeshCollider meshCol;
            public MyMeshCollider myMeshCol;
            public Material mat;
            public Color color = Color.white;
        public int matIndex, playerID;
        public bool active;

        /// <summary>
        /// One snapshot of an object's mesh arrays, transform and deleted flag. The arrays are
        /// cloned, so later edits to the mesh do not change a stored snapshot. With vertsOnly true,
        /// only the vertices are kept and the other arrays stay null. Callers here tag it 0 after
        /// mesh edits and deletion, 1 after transform resets and 2 for an initial state.
        /// </summary>
        [Serializable]
        public class meshData
        {
            int objectIndex;
            public bool delete;
            public int meshDataOrTransform;
            public bool vertsOnly;
            public Vector3[] verts;
            public Vector3[] normals;
            public int[] tris;
            public Color[] colors;
            public Vector3 scale, position, rotation;
            public meshData(int meshDataOrTransform_, bool vertsOnly_, Vector3[] v, Vector3[] n, int[] t, Vector2[] uv_, Vector3 s, Vector3 p, Vector3 r, Color[] c, bool d)
            {
                delete = d;
                meshDataOrTransform = meshDataOrTransform_;
                vertsOnly = vertsOnly_;
                verts = (Vector3[])v.Clone();
                if (!vertsOnly)
                {
                    normals = (Vector3[])n.Clone();
                    tris = (int[])t.Clone();
                    colors = (Color[])c.Clone();
                }
                scale = s;
                position = p;
                rotation = r;
            }
        }
        /// <summary>
        /// Per-object history; dataTrackIndex points at the applied snapshot and is -1 before the
        /// first.
        /// </summary>
        public List<meshData> dataTrack = new List<meshData>();
        public int dataTrackIndex = -1;
        /// <summary>
        /// Per-vertex table with up to cols entries in each row of indexs; count holds how many
        /// entries each row uses.
        /// </summary>
        public class Nears
        {
            public int[,] indexs;
            public int[] count;
            public Nears(int rows,int cols)
            {
                indexs = new int[rows, cols];
                count = new int[rows];
            }
        }
        public int[,] nears;
        public bool flatShaded = false;
        public Objects.Nears nears_;
        public Color[] meshColors;
        private Color [] cols = new Color[] {Color.red, Color.blue, Color.cyan, Color.green, Color.magenta, Color.yellow};
        /// <summary>
        /// Missing vertex colors, or a color array of the wrong length, are replaced by white for
        /// every vertex and written back, so the mesh always has one color per vertex; a 100-vertex
        /// mesh without colors gets 100 white entries.
        /// </summary>
        public Objects(GameObject go_, Mesh mesh_, MeshCollider meshCol_, MyMeshCollider myMeshCol_, Material mat_, Vector3 scale, Vector3 position, Vector3 rot)
        {
            go = go_;
            Scale = scale;
            Position = position;
            Rotation = rot;
            mesh = mesh_;
            meshCol = meshCol_;
            myMeshCol = myMeshCol_;
            mat = mat_;
            color = Color.white;
            active = true;
            if (mesh_.colors == null || mesh_.colors.Length != mesh.vertices.Length)
            {
                meshColors = new Color[mesh.vertices.Length];
                for (int i = 0; i < meshColors.Length; i++)
                {
                    meshColors[i] = Color.white;
                }
            }
            else
            {
                meshColors = mesh_.colors;
            }
            mesh.colors = meshColors;
            setNears();
        }

        /// <summary>
        /// Records, for each vertex, the triangles that use it, as each triangle's offset into the
        /// index array, up to six per vertex. Unused slots hold -1, and further triangles are
        /// dropped. Example: indices [0,1,2, 2,1,3] give vertex 2 the offsets 0 and 3, and vertex 3
        /// only the offset 3.
        /// </summary>
        public void setNears()
        {
            Vector3[] verts = mesh.vertices;
            nears_ = new Nears(verts.Length, 6);
            int[] tri = mesh.triangles;
            for (int i = 0; i < verts.Length; i++)
                for (int i2 = 0; i2 < 6; i2++)
                {
                    nears_.indexs[i, i2] = -1;
                }
            for (int i = 0; i < tri.Length; i += 3)
                    for (int i2 = 0; i2 < 3; i2++)
                    {
                        if (nears_.count[tri[i + i2]] < 6)
                        {
                            nears_.indexs[tri[i + i2], nears_.count[tri[i + i2]]] = i;
                            nears_.count[tri[i + i2]]++;
                        }
                    }
        }

        /// <summary>
        /// Takes a fresh type 2 snapshot of the current state, then deletes every older one. This
        /// leaves a single entry at index 0, so canUndo returns false for this object.
        /// </summary>
        public void clearePreviousMeshData()
        {
            newMeshData(2);
            for (int i = dataTrack.Count - 2; i >= 0; i--)
            {
                dataTrack.RemoveAt(i);
            }
            dataTrackIndex = dataTrack.Count - 1;
            canUndo();
        }

        /// <summary>
        /// Takes a snapshot of the current mesh, cached transform and deleted flag. addData runs
        /// first, so it can trim this object's redo snapshots before the new one is appended. Once
        /// dataTrackIndex exceeds the undo stack length, the oldest snapshot is dropped; with a
        /// length of 20, the 22nd snapshot brings the track back to 21 entries.
        /// </summary>
        public void newMeshData(int meshDataOrTransform, bool vertsOnly = false)
        {
            meshData t = new meshData(meshDataOrTransform, vertsOnly, mesh.vertices, mesh.normals, mesh.triangles, mesh.uv, Scale, Position, Rotation, mesh.colors, deleted);
            ObjectsManager.dis.addData(t, this);
            dataTrack.Add(t);
            dataTrackIndex++;
            undoStack.instance.Update_();
            if (dataTrackIndex > undoStack.instance.stackLength)
            {
                dataTrack.RemoveAt(0);
                dataTrackIndex--;
            }
        }

        public bool canUndo()
        {
            return dataTrackIndex > 0;
        }
        public bool canRedo()
        {
            return dataTrackIndex < dataTrack.Count - 1;
        }

        /// <summary>
        /// Steps back one snapshot and applies it; at index 0 nothing happens, and undoRedo handles
        /// that case itself as a deletion.
        /// </summary>
        public void Undo()
        {
            if (!canUndo())
            {
            return;
            }
            dataTrackIndex--;
            isUndo = true;
            setData();
            return;
        }

        public void Redo()
        {
            if (!canRedo())
            {
                return;
            }
            dataTrackIndex++;
            isUndo = false;
            setData();
            return;
        }
        bool isUndo = false;

        /// <summary>
        /// Applies dataTrack[dataTrackIndex]. The mesh arrays are restored, and the bounds,
        /// normals, tangents, neighbor table and custom collider are rebuilt; then the cached
        /// transform is written back to go. A snapshot flagged deleted hides the object; otherwise
        /// its visibility returns to the active flag. The mirror follows go, and the ground is
        /// refit.
        /// </summary>
        void setData()
        {
            int i = dataTrackIndex;
            {
                mesh.Clear();
                mesh.vertices = dataTrack[i].verts;
                mesh.normals = dataTrack[i].normals;
                mesh.triangles = dataTrack[i].tris;
                mesh.colors = dataTrack[i].colors;
              
                mesh.RecalculateBounds();
                mesh.RecalculateNormals();
                mesh.RecalculateTangents();
                setNears();
                myMeshCol.recalculateCollider();
            }
            {
                Scale = dataTrack[i].scale;
                Position = dataTrack[i].position;
                Rotation = dataTrack[i].rotation;
                go.transform.position = Position;
                go.transform.localScale = Scale;
                go.transform.eulerAngles = Rotation;

                deleted = dataTrack[i].delete;
                if (!dataTrack[i].delete)
                {
                    if(go.activeInHierarchy != active)
                    {
                        go.SetActive(active);
                    }
                }
                else
                {
                    if (go.activeInHierarchy)
                        go.SetActive(false);
                }
                if (mirrorAxes > -1)
                {
                    if (mirror)
                    {
                        mirror.SetActive(go.activeInHierarchy);
                    }
                    Mirror.dis.LateUpdate();
                }
                ObjectsManager.dis.updateGround();
                return;
            }
        }
    }
    
    /// <summary>
    /// Pairs a snapshot with its owning object, so undoRedo knows which object's track to step;
    /// holding the reference keeps entries valid when objects are reordered.
    /// </summary>
    [Serializable]
        public class GlobalMeshData
        {
            public Objects.meshData data;
            public Objects object_;
            public GlobalMeshData(Objects.meshData om, Objects o)
            {
                data = om;
                object_ = o;
            }
        }



}
