/*
 * Builds the player's two scenes and its prefabs in code: every scene component gets its own
 * object, the child hierarchies that components read by index or path are built by hand, and the
 * remaining references are filled in by Wiring.Wire. Register adds the scene builders and the
 * prefab and matcap resources. The static constructor first sets the list sizes and per-type
 * builders that Wiring uses. MainScene then creates the cameras and components, fills the
 * hand-made structures, calls Wiring.Wire, hooks up change events, and hides the panels that open
 * later. Some steps depend on order: Structures runs before Wire, and Events runs after it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The two scenes and the prefabs, put together as the editor would have saved them: an object per
/// component, the hand-made child structures that code reads by index or path, then Wiring for the
/// rest.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Copied into webData.website each time MainScene is built, so it has to be set before the
    /// scene loads.
    /// </summary>
    public static string website = "";

    /// <summary>
    /// Runs once at startup: the scenes register in the order Loader then Main, and all resource
    /// registration happens between Engine.Defer and Engine.Release.
    /// </summary>
    public static void Register()
    {
        Engine.scenes.Add(("Loader", LoaderScene));
        Engine.scenes.Add(("Main", MainScene));
        Engine.Defer();
        Resources.Register("Prefabs/UI/Message", MessagePrefab());
        Resources.Register("Prefabs/UI/ColorPicker", ColorPickerPrefab());
        for (int i = 0; i < 4; i++)
            Resources.Register("Matcaps/matcap" + i, Placeholders.Texture("matcap" + i));
        Engine.Release();
    }

    static GameObject Canvas()
    {
        // Each scene gets a new canvas and a root EventSystem, so the pointer commands always have
        // an EventSystem to use.
        GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler), typeof(uiCanvas));
        new GameObject("EventSystem", typeof(EventSystem));
        return canvas;
    }

    /// <summary>One object per component, under parent (on the canvas for UI).</summary>
    static T Add<T>(Transform parent) where T : Component
    {
        // The object takes the type's name, for example "Sculpter", which is the name the Find
        // command uses to reach it.
        GameObject g = new GameObject(typeof(T).Name, typeof(RectTransform));
        // false keeps local values, so the new RectTransform sits at its defaults under the
        // parent.
        g.transform.SetParent(parent, false);
        T added = (T)Wiring.Add(g, typeof(T));
        // Every added component is listed in Wiring.instances, which the scene builders clear at
        // the start of each build.
        Wiring.instances.Add(added);
        return added;
    }

    /// <summary>
    /// Runs before any scene is built, so every Wire call sees these sizes and builders.
    /// </summary>
    static Scenes()
    {
        foreach (string size in new[] { "Cam.colorEffectInputs 4", "Cam.quickNavButtons 4", "GizmosManager.toolButtons 3", "Input3.boxes 3", "Input3.valueText 3",
            "ObjectsManager.showHideSprites 2", "ObjectsManager.showHideTex 2", "PrimitiveManager.mirrorButtons 3", "References.refs 3", "References.references 6",
            "References.referencePlanes 6", "Sculpter.quickInvertSprites 2", "user.signuploginImgs 2" })
            Wiring.sizes[size.Split(' ')[0]] = int.Parse(size.Split(' ')[1]);
        // A list box's items are its child buttons.
        Wiring.builders[typeof(UI_ListBox)] = c =>
        {
            // Five items per list box: for a box named "Files" they are Files0 to Files4, labelled
            // "Files 0" to "Files 4".
            for (int i = 0; i < 5; i++)
                UI.Build(c.transform, c.name + i + ":Button+Image{Text:Text}").GetComponentInChildren<Text>().text = c.name + " " + i;
        };
        Wiring.builders[typeof(myToggle)] = c =>
        {
            myToggle toggle = (myToggle)c;
            toggle.thisRect = (RectTransform)c.transform;
            // An 80 by 40 track with a Handle image child, which the builder also stores as the
            // toggle's handle.
            toggle.thisRect.sizeDelta = new Vector2(80, 40);
            toggle.handle = (RectTransform)UI.Build(c.transform, "Handle:Image").transform;
        };
    }

    /// <summary>
    /// The first scene: preferences and the exception handler on their own root objects, then Main,
    /// AssetsLoader and Loader on the canvas.
    /// </summary>
    static void LoaderScene()
    {
        Wiring.instances.Clear();
        new GameObject("LocalPrefs").AddComponent<LocalPrefs>();
        new GameObject("exceptionManager").AddComponent<exceptionManager>();
        GameObject canvas = Canvas();
        // Renamed to "Main" although the Add helper already names objects after their type.
        Add<Main>(canvas.transform).gameObject.name = "Main";
        Add<AssetsLoader>(canvas.transform);
        Add<Loader>(canvas.transform);
        // Wire runs last, once every object it searches exists.
        Wiring.Wire(Engine.Roots());
    }

    /// <summary>
    /// Builds the whole editor scene; its steps run in the order the comments below explain.
    /// </summary>
    static void MainScene()
    {
        Wiring.instances.Clear();
        GameObject canvas = Canvas();
        Transform c = canvas.transform;
        // MyPrefabs is added first, then given the canvas and its CanvasScaler.
        MyPrefabs prefabs = Add<MyPrefabs>(c);
        prefabs.Canvas = canvas;
        prefabs.CanvasScaler = canvas.GetComponent<CanvasScaler>();

        GameObject pivot = new GameObject("CamPivot");
        // The camera starts first: Cam.dis is read when Manager's Start makes the first object.
        pivot.transform.SetAsFirstSibling();
        GameObject camObject = new GameObject("MainCamera") { tag = "MainCamera" };
        camObject.transform.SetParent(pivot.transform, false);
        // The camera is a child of the pivot and sits 10 units behind it, so rotating the pivot
        // orbits the camera around it.
        camObject.transform.localPosition = new Vector3(0, 0, -10);
        Camera mainCam = camObject.AddComponent<Camera>();
        Wiring.instances.Add(camObject.AddComponent<Cam>());
        Wiring.instances.Add(camObject.AddComponent<Navigation>());
        Camera renderCam = new GameObject("RenderCam").AddComponent<Camera>();
        // The render camera stays disabled, so it only draws when code renders through it.
        renderCam.enabled = false;
        // Wiring gives any Camera field whose name contains "render", case-insensitively, the
        // render camera; every other Camera field gets the main camera.
        Wiring.choose[typeof(Camera)] = name => name.ToLower().Contains("render") ? renderCam : mainCam;

        popMessage pop = Add<popMessage>(c);
        pop.Canvas = canvas;
        // The pop message prefab is built here and not registered as a resource like Message and
        // ColorPicker.
        pop.popMessagePrefab = PopMessagePrefab();

        Add<Preferences>(c);
        Add<Inputs>(c);
        Add<NativeNative>(c).gameObject.name = "NativeNative";
        Add<Native>(c);
        Add<Mode>(c);
        Add<ModeSelection>(c);
        Add<undoStack>(c);
        Add<MatSelection>(c);
        Add<Mirror>(c);
        Add<MeshManager>(c);
        Add<References>(c);
        Add<FileManager>(c);
        Add<PrimitiveManager>(c);
        Add<GizmosManager>(c);
        Add<uiGizmos>(c);
        Add<sculptToolsSelection>(c);
        Add<brushSelection>(c);
        Add<Falloffs>(c);
        Add<Sculpter>(c);
        Add<Save_Load>(c);
        Add<ObjectsManager>(c);
        Add<RenderEditing>(c);
        Add<GifRecorder>(c);
        Add<ImageViewer>(c);
        Add<webData>(c).website = website;
        Add<user>(c);
        Add<RenderImagesManager>(c);
        Add<LoadWork>(c);
        Add<a_d>(c);
        Add<banner>(c);
        Add<Reward_ed>(c);
        // Manager is added last among the components.
        Add<Manager>(c);

        // The hand-made children have to exist before Wire runs, because Wire fills in what
        // Structures leaves unset.
        Structures(c, camObject);
        Cam cam = camObject.GetComponent<Cam>();
        // Six fixed view rotations: front, back (180 about Y), the two sides (±90 about Y) and top
        // and bottom (±90 about X).
        cam.rotations = new[] { Vector3.zero, new Vector3(0, 180, 0), new Vector3(0, 90, 0), new Vector3(0, -90, 0), new Vector3(90, 0, 0), new Vector3(-90, 0, 0) };
        // Start toggles the lock once, so the scene holds it on for the camera to start free.
        cam.lockRotationOn = true;
        cam.rotSpeed = 10;
        cam.zoomSpeed = 2;
        camObject.GetComponent<Navigation>().rotSpeed = 10;
        // One 250 by 100 texture serves as both logo and logo2.
        cam.logo = cam.logo2 = new Texture2D(250, 100) { name = "logo" };
        cam.cam = mainCam;
        cam.RenderCam = renderCam;
        // Every GifRecorder in the scene gets the same two cameras.
        foreach (GifRecorder gif in Object.FindObjectsOfType<GifRecorder>())
        {
            gif.mainCamera = mainCam;
            gif.renderCamera = renderCam;
        }
        Wiring.Wire(Engine.Roots());
        // Events reads fields such as cam.zoomInput that Structures never sets, so it has to come
        // after Wire.
        Events(cam);
        // The file view, image viewer, feed and reward panels open on demand.
        Of<FileManager>().gameObject.SetActive(false);
        Of<ImageViewer>().gameObject.SetActive(false);
        Of<LoadWork>().gameObject.SetActive(false);
        Of<Reward_ed>().gameObject.SetActive(false);
        // Manager shows the welcome when the preference says so; the progress panel shows while a
        // project loads or saves; the lazy line while a lazy stroke trails.
        Of<Save_Load>().welcome.SetActive(false);
        // The project progress panel starts hidden.
        Of<Save_Load>().slp_panel.SetActive(false);
        Of<Sculpter>().lazyTouchLine.gameObject.SetActive(false);
        // Panels read the last tap's time before Inputs (early on, as Sculpter reads its touches)
        // restarts it for this frame.
        Of<Manager>().menu.transform.SetAsFirstSibling();
    }

    /// <summary>
    /// Returns the first loaded component of that type; used wherever the scene has a single
    /// instance.
    /// </summary>
    static T Of<T>() where T : Component
    {
        return Object.FindObjectOfType<T>();
    }

    /// <summary>A list inside its own scroll view, as the lists code refreshes through their parent.</summary>
    static GameObject InView(Transform c, string outline)
    {
        // The outline's leading name becomes the scroll view's name: "ModeList{…}" gives a
        // "ModeListView" ScrollRect with the list inside it.
        return UI.Build(UI.Build(c, outline.Split(':', '{')[0] + "View:ScrollRect").transform, outline);
    }

    /// <summary>The child structures that code reads by index or path.</summary>
    static void Structures(Transform c, GameObject camObject)
    {
        // Navigation's mode button has an "On" image child.
        camObject.GetComponent<Navigation>().NavModeBtn = UI.Build(c, "NavModeBtn:Button+Image{On:Image}").GetComponent<Button>();

        Mode mode = Of<Mode>();
        UI.Build(mode.transform, "Label:Text");
        UI.Build(mode.transform, "Icon:Image");
        // Three mode buttons, each with a Text as child 0 and an Icon as child 1.
        mode.container = InView(c, "ModeList{Sculpt:Button+Image{Text:Text;Icon:Image};Paint:Button+Image{Text:Text;Icon:Image};Transform:Button+Image{Text:Text;Icon:Image}}");
        string[] modes = { "Sculpt", "Vertex Paint", "Transform" };
        // Replaces each button's label, child 0, with the display name; so the second button is
        // named "Paint" but reads "Vertex Paint".
        for (int i = 0; i < 3; i++)
            mode.container.transform.GetChild(i).GetChild(0).GetComponent<Text>().text = modes[i];

        ModeSelection modeSelection = Of<ModeSelection>();
        UI.Build(modeSelection.transform, "ModeTemplate:Image+EventTrigger{Text:Text;Icon:Image}");
        modeSelection.modeNames = modes;
        // One placeholder sprite per display name, in the same order as modeNames.
        modeSelection.modeSprites = modes.Select(Placeholders.Sprite).ToArray();

        Falloffs falloffs = Of<Falloffs>();
        UI.Build(falloffs.transform, "FalloffTemplate:RawImage+Button");
        // Three falloff curves, all running from (0,0) to (1,1): a linear one, one with default
        // keys, and one whose first key has tangents of 2.
        falloffs.falloffsList = new[] { AnimationCurve.Linear(0, 0, 1, 1), new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)), new AnimationCurve(new Keyframe(0, 0, 2, 2), new Keyframe(1, 1)) };

        FileManager files = Of<FileManager>();
        // File rows and favourite rows each come from a template row inside their own scroll view.
        files.container = InView(c, "FileList{FileTemplate:Button+Image{Name:Text;Icon:Image}}");
        files.favsContainer = InView(c, "Favourites{FavTemplate:Button+Image{Name:Text}}");
        files.warningText = UI.Build(c, "Warning{Text:Text}");
        files.selectBtn = UI.Build(c, "SelectButton:Button+Image{Text:Text}");
        // The select button calls FileManager.selectFile through a persistent listener.
        files.selectBtn.GetComponent<Button>().onClick.AddPersistentListener(files, "selectFile");
        files.imageDisplay = UI.Build(c, "ImageDisplay:Image{Image:RawImage}");
        files.backButton = UI.Build(files.transform, "BackButton:Button+Image");

        LoadWork work = Of<LoadWork>();
        // Each feed post holds a clickable image with a spinner, a flair, an author and a score.
        work.contentHolder = InView(c, "Feed{PostTemplate:Image{Frame{Image:RawImage+Button;Spinner:Image};Flair:Text;Author:Text;Score{Text:Text}}}");

        Manager manager = Of<Manager>();
        // New and Open sit directly on the menu, while Save and Export share a Row child.
        manager.menu = UI.Build(c, "Menu:Image{New:Button+Image;Open:Button+Image;Row{Save:Button+Image;Export:Button+Image}}");
        string[] menus = { "Objects", "Mesh", "Materials", "Render", "Preferences" };
        // The viewport gets one image child per menu, in the order of menus, and each menu also
        // gets its own button, for example "ObjectsMenuButton".
        manager.MenusViewport = UI.Build(c, "MenusViewport:RectMask2D{" + string.Join(";", menus.Select(m => m + ":Image")) + "}");
        manager.menuButtons = menus.Select(m => UI.Build(c, m + "MenuButton:Button+Image")).ToArray();

        MatSelection mats = Of<MatSelection>();
        // Matcap entries are laid out by a GridLayoutGroup inside their scroll view.
        mats.container = InView(c, "Matcaps:GridLayoutGroup{MatTemplate{Button:Button+Image{Image:RawImage}}}");

        MeshManager meshManager = Of<MeshManager>();
        // Both content holders hold collapsible sections, each with a button carrying a label and
        // an arrow.
        meshManager.contentHolder = InView(c, "MeshMenuContent{SubTransform:Image{Button:Button+Image{Text:Text;Arrow:Image}};SubMirror:Image{Button:Button+Image{Text:Text;Arrow:Image}};SubMask:Image{Button:Button+Image{Text:Text;Arrow:Image}}}");
        RenderEditing renderEditing = Of<RenderEditing>();
        renderEditing.contentHolder = InView(c, "RenderContent{SubEffects:Image{Button:Button+Image{Text:Text;Arrow:Image}};SubLight:Image{Button:Button+Image{Text:Text;Arrow:Image}}}");

        ObjectsManager objects = Of<ObjectsManager>();
        // One picker sets the selected object's colour.
        GetColorPicker objectColor = (GetColorPicker)Wiring.Add(UI.Build(c, "ObjectColor"), typeof(GetColorPicker));
        // The same picker object is shared by ObjectsManager, Manager and Save_Load.
        objects.colorPicker = manager.colorPicker = Of<Save_Load>().ColorPicker = objectColor;
        // Each object row has a name, a show/hide button, a selected marker and a more button.
        objects.objectsListContainer = InView(c, "ObjectsList{ObjectTemplate:Button+Image{Name:Text;ShowHide:Button+Image;Selected:Image;More:Button+Image}}");
        // The camera's pivot, whose child 0 is the camera, is what "go to" and centring move.
        objects.camAxes = camObject.transform.parent.gameObject;
        // One ground object, placed by ObjectsManager and shown or hidden by Cam.
        objects.groundObj = camObject.GetComponent<Cam>().boundsPlaneObj = new GameObject("Ground");

        Preferences preferences = Of<Preferences>();
        // Two placeholder background textures.
        preferences.backgrounds = new[] { Placeholders.Texture("background0"), Placeholders.Texture("background1") };
        // Three brush track images under one holder; Sculpter takes children 0 to 2 as its
        // brushTracks, so the order matters.
        preferences.brushTracksHolder = UI.Build(c, "BrushTracks{Track0:RawImage+Shape;Track1:RawImage+Shape;Track2:RawImage+Shape}");
        Sculpter sculpter = Of<Sculpter>();
        sculpter.brushTracks = Enumerable.Range(0, 3).Select(i => preferences.brushTracksHolder.transform.GetChild(i).gameObject).ToArray();
        sculpter.previewBrushTrack = UI.Build(c, "PreviewBrushTrack:Shape+RawImage{Image:RawImage}");
        // The line Sculpter draws for lazy touch is the one Preferences colours.
        sculpter.lazyTouchLine = preferences.lazyLine = UI.Build(c, "LazyTouchLine:UIline").GetComponent<UIline>();
        // Layer 10 holds the selected object, 11 the others and the mirrors.
        sculpter.sculptMask = 1 << 10;
        // 1 << 10 is 1024 and 1 << 11 is 2048: Sculpter hits only the selected layer, while
        // PrimitiveManager and Cam see both.
        Of<PrimitiveManager>().sculptMask = (1 << 10) | (1 << 11);
        camObject.GetComponent<Cam>().layermask = (1 << 10) | (1 << 11);
        sculpter.stg = UI.Build(c, "StrengthSlider:Slider").GetComponent<Slider>();
        // Strength starts at 0.5 and size at 0.1.
        sculpter.stg.value = 0.5f;
        sculpter.rad = UI.Build(c, "SizeSlider:Slider").GetComponent<Slider>();
        sculpter.rad.value = 0.1f;
        // Both toggle buttons carry an "On" image child.
        sculpter.smoothingBtn = UI.Build(c, "SmoothingButton:Button+Image{On:Image}").GetComponent<Button>();
        sculpter.maskingBtn = UI.Build(c, "MaskingButton:Button+Image{On:Image}").GetComponent<Button>();

        PrimitiveManager primitives = Of<PrimitiveManager>();
        primitives.primsContainer = InView(c, "Prims{PrimTemplate{Selected:Image;Button:Button+Image;Name{Text:Text}}}");
        // A white unit cube named "Base" and stored with Engine.Store; it is the only prim given a
        // mesh filter, the others get null.
        GameObject baseMesh = Prims.Cube.Create(Vector3.zero, 1, null, Color.white);
        baseMesh.name = "Base";
        Engine.Store(baseMesh);
        // Five prims, each with a placeholder sprite under its own name.
        primitives.prims = new[] { "Sphere", "Plane", "Cube", "Torus", "Base" }
            .Select(n => new PrimitiveManager.prim { name = n, sprite = Placeholders.Sprite(n), meshFilter = n == "Base" ? baseMesh.GetComponent<MeshFilter>() : null }).ToArray();

        ImageViewer viewer = Of<ImageViewer>();
        viewer.imageDisplay = UI.Build(viewer.transform, "Image:RawImage").GetComponent<RawImage>();
        // The viewer keeps both the RawImage and its RectTransform.
        viewer.imageDisplayRect = viewer.imageDisplay.rectTransform;

        RenderImagesManager renders = Of<RenderImagesManager>();
        // Upload rows each have a clickable image, a title and a delete button.
        renders.rendersContainerUploads = InView(c, "Uploads{UploadTemplate:Image{Frame{Image:RawImage+Button};Title{Text:Text};Buttons{Delete:Button+Image}}}");

        References references = Of<References>();
        // Six reference planes, ReferencePlane0 to 5, one per entry of the six-entry size set in
        // the static constructor.
        references.referencePlanes = Enumerable.Range(0, 6).Select(i =>
        {
            GameObject plane = Prims.Plane.Create(Vector3.zero, 1, 1, 2, 2, null, Color.white);
            plane.name = "ReferencePlane" + i;
            // Removing the MeshCollider means physics raycasts pass through reference planes.
            Object.Destroy(plane.GetComponent<MeshCollider>());
            return plane;
        }).ToArray();

        // Two reference displays, each a button on a RawImage.
        references.refDisplay = UI.Build(c, "RefDisplay:Button+RawImage").GetComponent<Button>();
        references.refDisplay2 = UI.Build(c, "RefDisplay2:Button+RawImage").GetComponent<Button>();

        brushSelection brushes = Of<brushSelection>();
        // Four placeholder alpha textures, alpha0 to alpha3.
        brushes.alphas = Enumerable.Range(0, 4).Select(i => Placeholders.Texture("alpha" + i)).ToArray();
        brushes.alphasContainer = InView(c, "Alphas{AlphaTemplate:Button+Image{Image:RawImage}}");
        // The tools menu, closed until ShowsculpttoolsMenu opens it: a button a tool.
        manager.sculpttoolsMenu = UI.Build(c, "!SculptToolsMenu:Image{" + string.Join(";", Enumerable.Range(0, 10).Select(i => "Tool" + i + ":Button+Image")) + "}");
        sculptToolsSelection tools = Of<sculptToolsSelection>();
        for (int i = 0; i < 10; i++)
            manager.sculpttoolsMenu.transform.GetChild(i).GetComponent<Button>().onClick.AddPersistentListener(tools, "selectTool", i);
        manager.loadingSlider = UI.Build(c, "LoadingSlider:Slider").GetComponent<Slider>();
        // The loading slider runs from its default minimum up to 100.
        manager.loadingSlider.maxValue = 100;

        // Widgets comes before Gizmos and Tube, and all three run before Wire.
        Widgets(c, manager, camObject);
        Gizmos();
        Tube();

        user account = Of<user>();
        // The login panel has Tabs, Signup and Login children.
        account.loginsigneupPanel = UI.Build(c, "LoginSignup:Image{Tabs;Signup;Login}");
        account.stayLoggedIn = UI.Build(c, "StayLoggedIn:Toggle").GetComponent<Toggle>();
        account.waitingscrren = UI.Build(c, "WaitingScreen:Image");
        account.signuploginBtn = UI.Build(c, "SignupLoginButton:Button+Image{Text:Text}");

        Save_Load saveLoad = Of<Save_Load>();
        // Recent and loaded projects use the same row outline: a clickable name and a more button.
        saveLoad.recentProjectsHolder = InView(c, "RecentProjects{ProjectTemplate:Button+Image{Name:Text+Button;More:Button+Image}}");
        saveLoad.loadProjectsHolder = InView(c, "LoadProjects{ProjectTemplate:Button+Image{Name:Text+Button;More:Button+Image}}");
        // The save menu holds an InputField under an inner Menu object.
        saveLoad.SaveProjectMenu = UI.Build(c, "SaveProjectMenu{Menu{InputField:InputField+Image{Text:Text}}}");
    }

    /// <summary>
    /// The transform gizmos: move, scale and rotate handles (layer 8, tagged Gm, Gs, Gr), one along
    /// each axis of the holder.
    /// </summary>
    static void Gizmos()
    {
        // Builds three holders, for move, scale and rotate, each with one handle per axis, plus a
        // centre sphere, all under one root.
        GizmosManager gizmos = Of<GizmosManager>();
        gizmos.gizmosHolder = new GameObject("GizmosHolder");
        gizmos.GizmosObjectsHolders = new List<GameObject>();
        Vector3[] axes = { Vector3.right, Vector3.up, Vector3.forward };
        // The handle along x is red, along y blue and along z green.
        Color[] colors = { Color.red, Color.blue, Color.green };
        string[] kinds = { "Gm", "Gs", "Gr" };
        List<GameObject>[] handles = new List<GameObject>[3];
        for (int k = 0; k < 3; k++)
        {
            GameObject holder = new GameObject(kinds[k] + "Holder");
            holder.transform.SetParent(gizmos.gizmosHolder.transform, false);
            gizmos.GizmosObjectsHolders.Add(holder);
            handles[k] = new List<GameObject>();
            for (int a = 0; a < 3; a++)
            {
                GameObject handle = Prims.Cube.Create(Vector3.zero, 1, new Material(Shader.Find("gizmo")), colors[a]);
                // Names combine kind and axis: "Gm" along y gives "Gmy", and the tag is the kind
                // alone.
                handle.name = kinds[k] + "xyz"[a];
                handle.tag = kinds[k];
                // All handles and the centre are on layer 8.
                handle.layer = 8;
                handle.transform.SetParent(holder.transform, false);
                // Move and scale handles point along their axis; a rotate ring faces its axis.
                handle.transform.localRotation = Quaternion.FromToRotation(k == 2 ? Vector3.forward : Vector3.up, axes[a]);
                // Each handle sits 1.2 units out along its axis and is scaled to a 0.3 by 1.5 by
                // 0.3 bar.
                handle.transform.localPosition = axes[a] * 1.2f;
                handle.transform.localScale = new Vector3(0.3f, 1.5f, 0.3f);
                handles[k].Add(handle);
            }
        }
        // The centre piece is no handle: a press on it goes to the on-screen control.
        GameObject centre = Prims.IcoSphere.Create(Vector3.zero, 1, 0.4f, new Material(Shader.Find("gizmo")), Color.white);
        centre.name = "GizmoCentre";
        centre.layer = 8;
        centre.transform.SetParent(gizmos.gizmosHolder.transform, false);
        // Holders 0, 1 and 2 are move, scale and rotate, matching handles[0..2]; the scale and
        // rotate sets use the same handle list for Axis and Pointers.
        gizmos.movingAxis = new GizmosManager.MovingAxis { Holder = gizmos.GizmosObjectsHolders[0], Axis = handles[0] };
        gizmos.scalers = new GizmosManager.Scalers { Holder = gizmos.GizmosObjectsHolders[1], Axis = handles[1], Pointers = handles[1] };
        gizmos.rotaters = new GizmosManager.Scalers { Holder = gizmos.GizmosObjectsHolders[2], Axis = handles[2], Pointers = handles[2] };
    }

    /// <summary>A tube between two ZSpheres spheres.</summary>
    static void Tube()
    {
        // A ZSpheres component on its own object, and a tube object with mesh filter and renderer.
        ZSpheres spheres = new GameObject("ZSpheres").AddComponent<ZSpheres>();
        Cylender tube = new GameObject("Tube", typeof(MeshFilter), typeof(MeshRenderer)).AddComponent<Cylender>();
        tube.ZSpheres = spheres;
        // The two spheres sit 6 units apart on x, at z = 5.
        tube.sph1_ = new ZSpheres.Sph { Object = Prims.IcoSphere.Create(new Vector3(-3, 0, 5), 1, 0.5f, null, Color.white) };
        tube.sph2_ = new ZSpheres.Sph { Object = Prims.IcoSphere.Create(new Vector3(3, 0, 5), 1, 0.5f, null, Color.white) };
        tube.sph1_.Object.name = "ZSphere1";
        tube.sph2_.Object.name = "ZSphere2";
        // Both spheres are also registered as ZSpheres' hit spheres.
        spheres.hitSpheres = new[] { tube.sph1_, tube.sph2_ };
    }

    /// <summary>What the scene's fields and sliders call when they change.</summary>
    static void Events(Cam cam)
    {
        ObjectsManager objects = Of<ObjectsManager>();
        // A colour change in the shared picker calls ObjectsManager.updateMatColor.
        objects.colorPicker.Onchange.AddPersistentListener(objects, "updateMatColor");
        Sculpter sculpter = Of<Sculpter>();
        // Lazy steps start at "0.05" and remesh at "0.1", both with a minimum of 0.01.
        Number(sculpter.lazySteps, "0.05", 0.01f);
        Number(objects.remeshinput, "0.1", 0.01f);
        // The camera sits at or behind its pivot: zoom values stop at 0.
        cam.zoomInput.isNumber = cam.zoomInput.hasRange = cam.zoomInput.hasMaxRange = true;
        // Both toggles call UsingAlphaFalloff and ignore the new state.
        sculpter.alphaToggle.Onchange.AddListener(on => sculpter.UsingAlphaFalloff());
        sculpter.falloffToggle.Onchange.AddListener(on => sculpter.UsingAlphaFalloff());
        // Hue, saturation, value and contrast all call the same setHue on any change.
        foreach (Slider effect in new[] { cam.hueSlider, cam.satSlider, cam.valueSlider, cam.ContrastSlider })
            effect.onValueChanged.AddListener(v => cam.setHue());
        // Named methods go through AddPersistentListener, while lambdas go through AddListener.
        cam.transparentTog.Onchange.AddPersistentListener(cam, "setRenderTrans");
        cam.wireframToggle.onValueChanged.AddListener(on => cam.setWireFrame());
        MeshManager mesh = Of<MeshManager>();
        mesh.positionInput.Onchange.AddPersistentListener(mesh, "updatePos");
        mesh.scaleInput.Onchange.AddPersistentListener(mesh, "updateScale");
        mesh.rotationInput.Onchange.AddPersistentListener(mesh, "updateRotation");
        cam.positionInput.Onchange.AddPersistentListener(cam, "updatePos");
        cam.rotationInput.Onchange.AddPersistentListener(cam, "updateRotation");
        // Zoom listens on OnchangeNumber instead of Onchange.
        cam.zoomInput.OnchangeNumber.AddPersistentListener(cam, "setZoom");
        cam.FieldOfViewSlider.Onchange.AddPersistentListener(cam, "setFieldOfView");
        cam.projectionDropDown.onValueChanged.AddPersistentListener(cam, "setCamMode");
        // Option 0 is Perspective and option 1 is Orthographic, the indices setCamMode receives.
        cam.projectionDropDown.AddOptions(new List<string> { "Perspective", "Orthographic" });
        Preferences preferences = Of<Preferences>();
        preferences.orientation.Onchange.AddPersistentListener(preferences, "orientationChanged");
        preferences.background.Onchange.AddPersistentListener(preferences, "backgroundChanged");
        References references = Of<References>();
        // The dropdown options are added in code: Front, Side and Top; Behind and In front; Date
        // and Name.
        references.selection.AddOptions(new List<string> { "Front", "Side", "Top" });
        references.renderMode.AddOptions(new List<string> { "Behind", "In front" });
        Of<Save_Load>().orderDrop.AddOptions(new List<string> { "Date", "Name" });
    }

    /// <summary>A number field with its starting value and its lowest value.</summary>
    static void Number(Input1 field, string value, float min)
    {
        // Marks the field as numeric with a lower bound only.
        field.isNumber = field.hasRange = field.hasMinRange = true;
        field.value = value;
        // The start value is set as text and the minimum as a float.
        field.minRange = min;
    }

    /// <summary>The small behaviours that sit on panels, buttons and images.</summary>
    static void Widgets(Transform c, Manager manager, GameObject camObject)
    {
        // The main menu hides on Backspace and on a click outside its own rect.
        events menuEvents = manager.menu.AddComponent<events>();
        menuEvents.hideOnBackspace = true;
        menuEvents.hideOnClickOutside = true;
        menuEvents.containerRect = (RectTransform)manager.menu.transform;
        // The menus holder closes on a click outside its rect, through OutEvent.
        manager.menusHolder = UI.Build(c, "MenusHolder:Image+MenuAnimate+OutEvent");
        OutEvent outEvent = manager.menusHolder.GetComponent<OutEvent>();
        outEvent.hideOnClickOutside = true;
        outEvent.containerRect = (RectTransform)manager.menusHolder.transform;

        // A floating panel whose Header drags the Content child; Blink, Pointer and Log children
        // carry their own behaviours.
        GameObject panel = UI.Build(c, "FloatingPanel:Image+clickEvent{Header:Image+DragHeader+alphaCast;Content:Image+resetScroll;Blink:Image+UIblink;Pointer:Button+Image+PointerEvents;Log:Image+Debugger{Text:Text}}");
        // The header moves the Content rect, gets a close button, and uses a new TopLayer object
        // as its lastSiblingObject.
        DragHeader header = UI.At<DragHeader>(panel, "Header");
        header.Container = (RectTransform)panel.transform.Find("Content");
        header.lastSiblingObject = UI.Build(c, "TopLayer");
        header.hasCloseButton = true;
        ((RectTransform)panel.transform).sizeDelta = new Vector2(400, 300);
        ((RectTransform)header.transform).sizeDelta = new Vector2(400, 40);
        // The panel's Log Debugger writes into its Text child.
        UI.At<Debugger>(panel, "Log").textContent = UI.At<Text>(panel, "Log/Text");

        // eventIni sits on the canvas and Points on the camera.
        c.gameObject.AddComponent<eventIni>();
        camObject.AddComponent<Points>();
        // Each behaviour gets its own canvas object named after its type, for example "Pen".
        foreach (System.Type t in new[] { typeof(hideGizmos), typeof(MenuFade), typeof(Pen), typeof(MySlider_), typeof(Compiler), typeof(Sculpt) })
            UI.Build(c, t.Name + ":" + t.Name);
        GameObject axes = new GameObject("Axes");
        // AxesLabel, carrying lookRot, is a child of the Axes root.
        new GameObject("AxesLabel").AddComponent<lookRot>().transform.SetParent(axes.transform, false);
    }

    static GameObject MessagePrefab()
    {
        // A message box with icon, link, title and body under Bg, and Yes, No and Cancel under
        // Buttons.
        GameObject msg = UI.Build(null, "Message:Message+Image{Bg:Image{icon{Image:Image};!Link:Button+Image{Text:Text};Title:Text;Body:Text};Buttons{Yes:Button+Image{Text:Text};No:Button+Image{Text:Text};Cancel:Button+Image{Text:Text}}}");
        Message m = msg.GetComponent<Message>();
        m.title = UI.At<Text>(msg, "Bg/Title");
        m.message = UI.At<Text>(msg, "Bg/Body");
        // Four placeholder icon sprites, icon0 to icon3.
        m.icons = Enumerable.Range(0, 4).Select(i => Placeholders.Sprite("icon" + i)).ToArray();
        foreach (string b in new[] { "Yes", "No", "Cancel" })
            UI.At<Button>(msg, "Buttons/" + b).onClick.AddPersistentListener(m, "close");
        return msg;
    }

    static GameObject ColorPickerPrefab()
    {
        // A picker with a header, a colour preview, R, G and B sliders and a Done button.
        GameObject picker = UI.Build(null, "ColorPicker:CustomColorPicker{Header:Text;Preview:Image;R:Slider;G:Slider;B:Slider;Done:Button+Image{Text:Text}}");
        CustomColorPicker p = picker.GetComponent<CustomColorPicker>();
        p.headerText = UI.At<Text>(picker, "Header");
        p.preview = UI.At<Image>(picker, "Preview");
        // The channels follow the order R, G, B.
        p.channels = new[] { UI.At<Slider>(picker, "R"), UI.At<Slider>(picker, "G"), UI.At<Slider>(picker, "B") };
        // Done calls the picker's done method.
        UI.At<Button>(picker, "Done").onClick.AddPersistentListener(p, "done");
        return picker;
    }

    static GameObject PopMessagePrefab()
    {
        GameObject pm = UI.Build(null, "PopMessage:popMessageInstance+CanvasGroup{Arrow:Image;Body:Image;Text:Text}");
        // The instance's CanvasGroup is set before the prefab is stored.
        pm.GetComponent<popMessageInstance>().cg = pm.GetComponent<CanvasGroup>();
        // The prefab is stored through Engine.Store and returned for popMessage to use.
        Engine.Store(pm);
        return pm;
    }
}
