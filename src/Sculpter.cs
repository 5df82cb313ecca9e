/*
 * Drives brush sculpting, vertex painting and masking on the current mesh. Each frame, Update
 * turns pointer input into raycast hits (with optional mirror or radial copies) and queues stroke
 * samples at the front of the strokes list. When a sample is waiting and no job is running,
 * UpdateSculpting finds the affected vertices on a worker thread and hands them to Sculpt. Sculpt
 * moves or recolours those vertices on a second thread, writes the result back to the mesh and
 * removes the oldest sample. When the queue is empty and the pointer is released, Update saves the
 * edit through objectsManager. The cached vertices, normals, triangles and nears must match the
 * mesh, so setCurrentObject runs after every topology change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Holds brush settings, UI references and per-mesh working buffers shared by the input loop, the
/// two coroutines and the threaded jobs. The flags jobOn and UpdatingSculpting keep at most one
/// sample in flight.
/// </summary>
public class Sculpter : MonoBehaviour
{
	/// <summary>
	/// Assigned in the constructor, so it points to the most recently constructed instance.
	/// </summary>
	public static Sculpter dis;

	/// <summary>
	/// Vertex budgets for subdivision. Index 0 applies when the device lacks 32-bit index buffers,
	/// index 1 otherwise. Subdevide compares vertexCount × 4 against the chosen entry, so a
	/// 20000-vertex mesh (80000) is refused on a 16-bit device but allowed on a 32-bit one.
	/// </summary>
	public static int[] subLimits = new int[]
	{
		65000,
		300000
	};

	/// <summary>
	/// Changed only through setBackfaceCulling in this class; it is static, so all instances share
	/// it.
	/// </summary>
	public static bool backFaceCulling = false;

	/// <summary>
	/// Copied from the rad slider by setRadius. UpdateSculpting turns it into world units using the
	/// camera distance. For example, radius 1 at 10 units from the camera with pressure 1 gives
	/// 1/360 × 100 × 10 ≈ 2.78.
	/// </summary>
	[Range(0f, 2f)]
	public float brushRadius = 1f;

	public sculptToolsSelection sculptToolsSelection;

	public brushSelection brushSelection;

	public GizmosManager gizmosManager;

	public Camera mainCam;

	public Cam cam;

	/// <summary>
	/// Slider value captured when a drag starts; later drag offsets are added to it.
	/// </summary>
	private float dragStartValue;

	/// <summary>
	/// Chooses which slider a drag edits: 0 means strength (set by showStrength) and 1 means size
	/// (set by showSize).
	/// </summary>
	private int stg_size;

	private Vector3 dMousePos;

	public GameObject dragPanel;

	public GameObject stgPanel;

	public GameObject radPanel;

	public Image sizeFill;

	public Image strengthFill;

	public Image sizeFillPressure;

	public Image strengthFillPressure;

	public Text sizeStrengthText;

	public Slider stg;

	public Slider rad;

	public float strength;

	public Shape presureDisplay;

	public GameObject previewBrushTrack;

	private GameObject currentSculpter;

	public ObjectsManager objectsManager;

	private Dictionary<string, int> dic = new Dictionary<string, int>();

	/// <summary>
	/// Hit buffer rebuilt each Update with length 1, 2 or the radial count. Slot 0 is always the
	/// primary camera ray.
	/// </summary>
	private RaycastHit[] Hits = new RaycastHit[2];

	/// <summary>
	/// One entry per Hits slot. Entries whose ray missed keep default values.
	/// </summary>
	private BrushWorldCords[] brushWorldCords;

	/// <summary>
	/// Sample queue. Update inserts the newest sample at index 0, while UpdateSculpting and Sculpt
	/// read and remove the last element, so samples run oldest first.
	/// </summary>
	private List<stroke> strokes;

	/// <summary>
	/// Every sample of the current stroke, newest first. It is cleared on the first hit of a stroke
	/// and replayed by repeatLastStroke.
	/// </summary>
	private List<stroke> lastStroke;

	/// <summary>
	/// Hit data captured on the first frame of a stroke. Its length is the number of rays that hit
	/// on that frame.
	/// </summary>
	public FH[] firstHit;

	public Button paintColorBtn;

	public Button sculptToolsBtn;

	private bool smoothing = true;

	public float quickInvert = 1f;

	/// <summary>
	/// Set in Start and passed to both jobs so they can reach this component.
	/// </summary>
	private Sculpter instance;

	public Vector3 lastSculptPosition;

	public Text currentSymmetryText;

	/// <summary>
	/// -1 means no symmetry. Values 0, 1 and 2 select the object's local x, y or z axis.
	/// </summary>
	private int selectedSymmetry;

	public GameObject symmetryPanel;

	private MeshCollider meshCollider;

	private Mesh mesh;

	private Collider collider;

	private bool wasOverUI;

	private Vector3 oldSculptPos;

	private Vector3 clickedPos;

	private List<Vector3> positions = new List<Vector3>();

	public AnimationCurve curve;

	public GameObject[] brushTracks;

	public bool moving;

	private Transform hitTransform;

	private float idx;

	public GameObject waitingScreen;

	public myToggle smoothAfterSubdiv;

	private bool isInvert;

	/// <summary>
	/// Starts true, but Start calls maskingClick, which flips it, so masking begins off and the
	/// button matches. smoothing starts the same way.
	/// </summary>
	private bool isMasking = true;

	[HideInInspector]
	public int[] foundVerts;

	/// <summary>
	/// Snapshot of the vertices taken at the start of a stroke, used by tools flagged firstVerts
	/// and by stroke types above 1.
	/// </summary>
	private Vector3[] oldVerts;

	[HideInInspector]
	public string[] hitIndexs;

	/// <summary>
	/// dynameshIt splits an edge only when it is at least twice this length, that is 0.8.
	/// </summary>
	private float avrageEdgeLength = 0.4f;

	public Vect2array[] ap__;

	public Vect2array[] strengths;

	/// <summary>
	/// Start indices of triangles that dynameshIt has split. Entries are only added, never removed.
	/// </summary>
	private Dictionary<int, int> splitTriangles = new Dictionary<int, int>();

	private Color32[] cols;

	public int foundVertsCount;

	public int HitsCount;

	private int vcount;

	[Space(20f)]
	private int startingIndex;

	private int endingIndex;

	/// <summary>
	/// True from the start of UpdateSculpting until Sculpt finishes or the preview branch exits.
	/// While it is set, Update skips input handling.
	/// </summary>
	private bool UpdatingSculpting;

	/// <summary>
	/// True while a sample is being processed. Update starts a new sample only when it is false.
	/// </summary>
	private bool jobOn;

	public Vector3 mainCamforward;

	public Quaternion mainCamRot;

	public myToggle dynameshTog;

	public Bezier Falloff;

	public Color32[] colsVerts;

	public int indexOfVerts;

	public UI_ListBox brushNormal;

	public GetColorPicker paintColor;

	public Dropdown mode;

	public myToggle alphaToggle;

	public myToggle falloffToggle;

	public AnimationCurve ac;

	private DynameshJob dj;

	private int strokesC;

	private Vector3 BrushSculptPosition;

	private Vector3 BrushOldSculptPosition;

	private Vector3 sculptPosition;

	public bool wasSculpting;

	public Texture2D tex2;

	public RawImage Go;

	private int lastTriangleIndex;

	public LayerMask sculptMask;

	/// <summary>
	/// Surface normal per hit slot. The array is grown when it is too short and is never shrunk.
	/// </summary>
	private Vector3[] dirs;

	private Vector3[] CastDirs;

	public bool previewBrush;

	public Button previewBrushBtn;

	public GameObject maskOpsPanel;

	public Image quickToolDisplay;

	public bool quickTool;

	public Button smoothingBtn;

	public Button maskingBtn;

	private float quickToolTime;

	public Sprite[] quickInvertSprites;

	public Button quickInvertBtn;

	private bool sculptClick;

	private float avrageHeight;

	public Manager Manager;

	/// <summary>
	/// Working copy of the current mesh positions. Sculpt replaces it with the job output after
	/// each sample.
	/// </summary>
	public Vector3[] vertices;

	public Vector3[] normals;

	/// <summary>
	/// Adjacency for each vertex: count[i] triangles, whose start offsets into the triangle array
	/// are in indexs[i, j].
	/// </summary>
	public ObjectsManager.Objects.Nears nears;

	private int[] triangles;

	public int frameCount;

	/// <summary>
	/// Remaining time in the 0.4 s double-tap window.
	/// </summary>
	private float tapTime;

	private int taps;

	private bool doubleTap;

	private int InputPositions;

	private int strokesCount;

	private Vector3 oldSculptPOs;

	private bool Navigating;

	/// <summary>
	/// Stops Update from disabling the brush tracks again on every idle frame.
	/// </summary>
	private bool brushsOff;

	/// <summary>
	/// Number of frames in the current touch with a primary hit. firstHit is captured only once
	/// this is above zero, and it is reset on commit or cancel.
	/// </summary>
	private int hitsCount;

	private bool firstHitOn;

	private int DynStartIndex;

	public UI_ListBox UsePressure;

	public UI_ListBox radialList;

	public UI_ListBox strokeType;

	public myToggle radialTog;

	/// <summary>
	/// Set after a cancel so that Update ignores input until the mouse button is released.
	/// </summary>
	private bool cancleInput;

	private bool inputCanceld;

	public myToggle cancelStroke;

	public myToggle stylusUsePressure;

	public UIline lazyTouchLine;

	public Input1 lazySteps;

	private bool lazyTouch;

	private Vector3 oldSculptPoint;

	private Vector3 sculptPoint;

	public bool Sculpting;

	public Sculpter()
	{
		dis = this;
	}

	/// <summary>
	/// Called with true when a drag begins and with false while it moves. Horizontal motion maps
	/// 500 px to the full 0–1 range. For example, a start value of 0.3 moved 100 px right gives
	/// 0.5, and the result is clamped to 0–1.
	/// </summary>
	public void dragingValue(bool start)
	{
		if (start)
		{
			dragStartValue = ((stg_size == 0) ? stg.value : rad.value);
			dMousePos = Input.mousePosition;
		}
		else
		{
			float newValue = Mathf.Clamp01((Input.mousePosition.x - dMousePos.x) / 500f + dragStartValue);
			if (stg_size == 0)
			{
				stg.value = newValue;
				setStrength();
			}
			else
			{
				rad.value = newValue;
				setRadius(false);
			}
		}
	}

	/// <summary>
	/// Hides the size and strength panels and the preview, and restores the normal fill bars.
	/// </summary>
	public void endInput()
	{
		dragPanel.SetActive(false);
		stgPanel.SetActive(false);
		radPanel.SetActive(false);
		previewBrushTrack.SetActive(false);
		sizeFill.gameObject.SetActive(true);
		strengthFill.gameObject.SetActive(true);
	}

	/// <summary>
	/// Toggles the size panel. Opening it closes the strength panel and shows the centred preview.
	/// Closing it also hides the drag panel, unless the strength panel is still open.
	/// </summary>
	public void showSize()
	{
		dragPanel.SetActive(true);
		stg_size = 1;
		bool activeSelf = radPanel.activeInHierarchy;
		radPanel.SetActive(!activeSelf);
		if (!activeSelf)
		{
			stgPanel.SetActive(false);
		}
		if (!activeSelf)
		{
			sizeStrengthText.text = "Drag anywhere to change the Size";
			previewBrushTrack.SetActive(true);
			PreviewBrushTrack();
		}
		else if (!stgPanel.activeInHierarchy)
		{
			dragPanel.SetActive(false);
			previewBrushTrack.SetActive(false);
		}
	}

	/// <summary>
	/// Same toggle as showSize for the strength panel. After closing, stgPanel is inactive, so the
	/// drag panel and preview are hidden.
	/// </summary>
	public void showStrength()
	{
		dragPanel.SetActive(true);
		stg_size = 0;
		bool activeSelf = stgPanel.activeInHierarchy;
		stgPanel.SetActive(!activeSelf);
		if (!activeSelf)
		{
			radPanel.SetActive(false);
		}
		if (!activeSelf)
		{
			sizeStrengthText.text = "Drag anywhere to change the Strength";
			previewBrushTrack.SetActive(true);
			PreviewBrushTrack();
		}
		else if (!stgPanel.activeInHierarchy)
		{
			dragPanel.SetActive(false);
			previewBrushTrack.SetActive(false);
		}
	}

	public void setStrength()
	{
		strength = stg.value;
		strengthFill.fillAmount = strength;
		PreviewBrushTrack();
	}

	/// <summary>
	/// The main brush track is drawn at brushRadius × 720 px (0.5 gives 360), and the other tracks
	/// are fixed 8 px markers. Each Shape is rebuilt with Update_ after its size changes.
	/// </summary>
	public void setRadius(bool preview = false)
	{
		brushRadius = rad.value;
		sizeFill.fillAmount = brushRadius;
		int i = 0;
		foreach (GameObject track in brushTracks)
		{
			if (i == 0)
			{
				track.GetComponent<Shape>().size = brushRadius * 720f;
			}
			else
			{
				track.GetComponent<Shape>().size = 8f;
			}
			track.GetComponent<Shape>().Update_();
			i++;
		}
		PreviewBrushTrack();
	}

	/// <summary>
	/// Centres a copy of the main brush circle on screen, at the main brush's size. Multiplying
	/// white by strength scales every channel, including alpha, so a weaker brush looks fainter.
	/// </summary>
	private void PreviewBrushTrack()
	{
		Shape brushShape = brushTracks[0].GetComponent<Shape>();
		Shape previewShape = previewBrushTrack.GetComponent<Shape>();
		previewBrushTrack.GetComponentInChildren<RawImage>().color = Color.white * strength;
		previewShape.size = brushShape.size;
		previewBrushTrack.transform.position = new Vector2(Screen.width / 2f, Screen.height / 2f);
		previewBrushTrack.SetActive(true);
		previewBrushTrack.transform.eulerAngles = Vector3.zero;
		previewShape.Update_();
	}

	/// <summary>
	/// The lists must exist before Update runs, because Update reads strokes.Count on every frame.
	/// </summary>
	private void Start()
	{
		strokes = new List<stroke>();
		lastStroke = new List<stroke>();
		endInput();
		instance = GetComponent<Sculpter>();
		previewBrushTrack.SetActive(false);
		sculptPosition = Inputs.positon;
		setStrength();
		setRadius(false);
		smoothingClick();
		maskingClick();
		previewBrushTrack.SetActive(false);
		sizeFillPressure.fillAmount = 0f;
		strengthFillPressure.fillAmount = 0f;
	}

	/// <summary>
	/// The UI index is shifted down by one, so 0 means off and 1 to 3 pick x, y or z. The label is
	/// empty when symmetry is off.
	/// </summary>
	public void setSymmetry(int index)
	{
		selectedSymmetry = index - 1;
		string[] axisNames = new string[]
		{
			"x",
			"y",
			"z"
		};
		currentSymmetryText.text = ((selectedSymmetry > -1) ? axisNames[selectedSymmetry] : "");
	}

	public void showSymmetry()
	{
		Manager.setMenu(1);
	}

	/// <summary>
	/// Subdivision roughly quadruples the mesh, which is why the estimate is vertexCount × 4. With
	/// no object, nothing happens; over the limit, only a message is shown.
	/// </summary>
	public void Subdevide(GameObject object_ = null)
	{
		if (!object_)
		{
			return;
		}
		if (object_.GetComponent<MeshFilter>().mesh.vertexCount * 4 > subLimits[SystemInfo.supports32bitsIndexBuffer ? 1 : 0])
		{
			popMessage.show("Subdivision limit reached");
		}
		else
		{
			waitingScreen.gameObject.SetActive(true);
			StartCoroutine(subCarountine(object_));
		}
	}

	/// <summary>
	/// The first yield lets the waiting screen draw before the work starts. SubJob runs on its own
	/// thread and is polled once per frame. Its output replaces the shared mesh data, and nears is
	/// rebuilt before any smoothing, because smoothing reads the new adjacency.
	/// </summary>
	private IEnumerator subCarountine(GameObject object_)
	{
		yield return 0;
		SubJob job = new SubJob();
		Mesh mesh = object_.GetComponent<MeshFilter>().sharedMesh;
		MeshHelper.data dataIn = new MeshHelper.data();
		dataIn.vertices_ = mesh.vertices;
		Vector3[] verts = mesh.vertices;
		dataIn.normals_ = mesh.normals;
		dataIn.triangles_ = mesh.triangles;
		dataIn.colors_ = mesh.colors;
		dataIn.uv_ = mesh.uv;
		dataIn.uv1_ = mesh.uv2;
		dataIn.uv2_ = mesh.uv2;
		job.datain = dataIn;
		job.join = false;
		job.Start();
		while (!job.isDone)
		{
			yield return 0;
		}
		MeshHelper.data meshData = job.dataout;
		// Clearing first drops the old triangles, so assigning the larger vertex array and then
		// the new triangles never leaves indices pointing past the vertex array.
		mesh.Clear();
		mesh.vertices = meshData.vertices_;
		mesh.normals = meshData.normals_;
		mesh.colors = meshData.colors_;
		mesh.triangles = meshData.triangles_;
		objectsManager.objects[objectsManager.currentSculpterIndex].mesh = mesh;
		objectsManager.objects[objectsManager.currentSculpterIndex].setNears();
		if (smoothAfterSubdiv.isOn)
		{
			verts = mesh.vertices;
			Vector3[] newVerts = new Vector3[verts.Length];
			int[] tris = mesh.triangles;
			ObjectsManager.Objects.Nears nears_ = objectsManager.objects[objectsManager.currentSculpterIndex].nears_;
			// Each vertex moves to the mean of itself and the other corners of all its adjacent
			// triangles. A shared neighbour is counted once per triangle. With 6 surrounding
			// triangles, that is 12 corner entries plus the vertex itself, so count is 13.
			for (int i = 0; i < verts.Length; i++)
			{
				Vector3 sum = verts[i];
				int count = 1;
				for (int j = 0; j < nears_.count[i]; j++)
				{
					for (int k = 0; k < 3; k++)
					{
						int corner = tris[nears_.indexs[i, j] + k];
						if (corner != i)
						{
							sum += verts[corner];
							count++;
						}
					}
				}
				// count is never below 1, so an isolated vertex stays where it is.
				sum /= count;
				newVerts[i] = sum;
			}
			mesh.vertices = newVerts;
		}
		updateMesh(mesh, null, mesh.vertices, true);
		objectsManager.objects[objectsManager.currentSculpterIndex].newMeshData(0, false);
		objectsManager.undoRedo(0);
		// Refreshes the cached arrays and nears, which are stale after the topology change.
		setCurrentObject();
		waitingScreen.gameObject.SetActive(false);
		a_d.showAnAd();
		yield return null;
	}

	/// <summary>
	/// Splits each triangle into four in place. Original vertices keep their indices, and midpoints
	/// are appended after them. Every midpoint of a triangle takes the normal of that triangle's
	/// first corner.
	/// </summary>
	private void sub(Mesh mesh)
	{
		Vector3[] vertices = mesh.vertices;
		Vector3[] normals = mesh.normals;
		int[] triangles = mesh.triangles;
		int added = 0;
		int indexCount = triangles.Length;
		int vertexCount = vertices.Length;
		bool[] used = new bool[vertexCount];
		// Each source triangle becomes exactly four, so the index count is known in advance.
		int[] newTriangles = new int[indexCount * 4];
		List<Vector3> midpoints = new List<Vector3>();
		List<Vector3> midpointNormals = new List<Vector3>();
		int t = 0;
		for (int i = 0; i < indexCount; i += 3)
		{
			int i0 = triangles[i];
			int i1 = triangles[i + 1];
			int i2 = triangles[i + 2];
			Vector3 v0 = vertices[i0];
			Vector3 v1 = vertices[i1];
			Vector3 v2 = vertices[i2];
			Vector3 normal = normals[i0];
			Vector3 m01 = (v0 + v1) / 2f;
			Vector3 m12 = (v1 + v2) / 2f;
			Vector3 m20 = (v2 + v0) / 2f;
			int i01;
			// Reuse is decided per vertex, not per edge: both ends marked as seen only means some
			// earlier triangle touched them, so IndexOf can return -1 and give index vertexCount-1 if
			// this exact edge midpoint was never added.
			if (used[i0] && used[i1])
			{
				i01 = vertexCount + midpoints.IndexOf(m01);
			}
			else
			{
				i01 = vertexCount + added;
				added++;
				midpoints.Add(m01);
				midpointNormals.Add(normal);
			}
			int i12;
			if (used[i1] && used[i2])
			{
				i12 = vertexCount + midpoints.IndexOf(m12);
			}
			else
			{
				i12 = vertexCount + added;
				added++;
				midpoints.Add(m12);
				midpointNormals.Add(normal);
			}
			int i20;
			if (used[i2] && used[i0])
			{
				i20 = vertexCount + midpoints.IndexOf(m20);
			}
			else
			{
				i20 = vertexCount + added;
				added++;
				midpoints.Add(m20);
				midpointNormals.Add(normal);
			}
			used[i0] = true;
			used[i1] = true;
			used[i2] = true;
			// The three corner triangles keep the source winding, and the last one fills the
			// centre. For triangle (0,1,2) with midpoints a, b, c, the result is (0,a,c), (a,1,b),
			// (b,2,c), (a,b,c).
			newTriangles[t] = i0;
			newTriangles[t + 1] = i01;
			newTriangles[t + 2] = i20;
			t += 3;
			newTriangles[t] = i01;
			newTriangles[t + 1] = i1;
			newTriangles[t + 2] = i12;
			t += 3;
			newTriangles[t] = i12;
			newTriangles[t + 1] = i2;
			newTriangles[t + 2] = i20;
			t += 3;
			newTriangles[t] = i01;
			newTriangles[t + 1] = i12;
			newTriangles[t + 2] = i20;
			t += 3;
		}
		int count = midpoints.Count;
		Vector3[] newVertices = new Vector3[vertexCount + count];
		Vector3[] newNormals = new Vector3[vertexCount + count];
		// Originals are copied first, so existing triangle indices stay valid; the midpoints
		// follow starting at vertexCount.
		for (int j = 0; j < vertexCount; j++)
		{
			newVertices[j] = vertices[j];
			newNormals[j] = normals[j];
		}
		for (int k = 0; k < count; k++)
		{
			newVertices[vertexCount + k] = midpoints[k];
			newNormals[vertexCount + k] = midpointNormals[k];
		}
		mesh.Clear();
		mesh.vertices = newVertices;
		mesh.triangles = newTriangles;
		mesh.normals = newNormals;
	}

	/// <summary>
	/// Processes the oldest queued sample. On the first sample of a stroke, or for tools that are
	/// not moving, GetVerticesJob searches all vertices for those inside the brush. While a moving
	/// tool is held, the search is skipped and the previous foundVerts are reused. Sculpt is then
	/// started on the same buffers.
	/// </summary>
	private IEnumerator UpdateSculpting()
	{
		mainCamforward = mainCam.transform.forward;
		mainCamRot = mainCam.transform.rotation;
		if (foundVerts == null || foundVerts.Length != mesh.vertexCount)
		{
			int vertexCount = mesh.vertexCount;
			foundVerts = new int[vertexCount];
			hitIndexs = new string[vertexCount];
			ap__ = new Vect2array[vertexCount];
			strengths = new Vect2array[vertexCount];
			oldVerts = new Vector3[vertexCount];
			cols = new Color32[vertexCount];
			vcount = vertices.Length;
		}
		UpdatingSculpting = true;
		// The last element is the oldest sample, because Update inserts at index 0.
		stroke strk = strokes[strokes.Count - 1];
		Vector3[] cnav = new Vector3[2];
		if (!moving || strk.first)
		{
			if (previewBrush)
			{
				// A stroke made while previewing is dropped, so the next one can start.
				strokes.RemoveAt(strokes.Count - 1);
				UpdatingSculpting = false;
				jobOn = false;
				yield break;
			}
			// Inverse brush rotations, so the job can map vertices into each brush's frame.
			Quaternion[] reversed = new Quaternion[strk.hitsCount];
			for (int i = 0; i < reversed.Length; i++)
			{
				reversed[i] = Quaternion.Inverse(strk.brushRotation[i]);
			}
			// The snapshot is taken once per stroke, on its first sample, and only for plain
			// sculpting with smoothing and masking off.
			if (strk.first && !smoothing && !moving && Mode.CurrentMode == Mode.modes.sculptmode && !isMasking && (sculptToolsSelection.currentTool.firstVerts || strokeType.selctedIndex > 1))
			{
				oldVerts = (Vector3[])vertices.Clone();
				// Stroke types 0 and 1 switch to moving, so later samples of this stroke skip the
				// vertex search.
				if (strokeType.selctedIndex < 2)
				{
					moving = true;
				}
			}
			jobOn = true;
			GetVerticesJob job = new GetVerticesJob();
			startingIndex = 0;
			endingIndex = vcount;
			job.resetVerts = strokeType.selctedIndex > 1;
			job.oldverts = oldVerts;
			foundVertsCount = 0;
			job.startingIndex = startingIndex;
			job.endingIndex = endingIndex;
			job.foundVerts = foundVerts;
			job.ap__ = ap__;
			job.strengths = strengths;
			job.hitIndexs = hitIndexs;
			job.vertices = vertices;
			job.normals = normals;
			job.HitsCount = strk.hitsCount;
			job.brushPosition = strk.brushPosition;
			job.lastbrushPosition = strk.lastbrushPosition;
			// Pressure scales the radius only for tools without firstVerts, so grab-style tools
			// keep a fixed size.
			if (!sculptToolsSelection.currentTool.firstVerts)
			{
				job.brushRadius = brushRadius / 360f * 100f * Vector3.Distance(strk.brushPosition[0], mainCam.transform.position) * strk.pressure;
			}
			else
			{
				job.brushRadius = brushRadius / 360f * 100f * Vector3.Distance(strk.brushPosition[0], mainCam.transform.position);
			}
			job.reversed = reversed;
			job.hitTransformPos = hitTransform.position;
			job.hitTransformRot = hitTransform.rotation;
			job.hitTransformScale = hitTransform.localScale;
			job.Sculpter = instance;
			job.Start();
			// The thread gets the rest of the frame before Join blocks the main thread until it
			// finishes.
			yield return new WaitForEndOfFrame();
			job.m_Thread.Join();
			cnav = job.normalsAvrage;
		}
		// cnav stays two zero vectors when the search was skipped.
		StartCoroutine(Sculpt(foundVerts, ap__, strengths, foundVertsCount, cnav));
	}

	private static Color Blend(Color color, Color backColor, double amount = 0.1f)
	{
		byte r = (byte)(color.r * amount + backColor.r * (1.0 - amount));
		byte g = (byte)(color.g * amount + backColor.g * (1.0 - amount));
		byte b = (byte)(color.b * amount + backColor.b * (1.0 - amount));
		return new Color(r, g, b);
	}

	public void UsingAlphaFalloff()
	{
		if (alphaToggle.isOn)
		{
			falloffToggle.set(false, false);
		}
		if (falloffToggle.isOn)
		{
			alphaToggle.set(false, false);
		}
	}

	/// <summary>
	/// Copies the sample, tool settings and buffers into SetVerticesJob, runs it on a thread and
	/// joins it on the next frame. Vertices are then written back, along with colours for painting
	/// or masking. The processed sample is removed last, which clears the flags so Update can start
	/// the next one.
	/// </summary>
	private IEnumerator Sculpt(int[] verticesIndexs, Vect2array[] ap_, Vect2array[] strengths, int foundVertsCount, Vector3[] normalsAvg)
	{
		jobOn = true;
		stroke strk = strokes[strokes.Count - 1];
		SetVerticesJob job = new SetVerticesJob();
		job.resetVertices = (strokeType.selctedIndex > 1);
		job.meshColors = mesh.colors;
		job.paintColor = paintColor.Color;
		job.painting = Mode.CurrentMode == Mode.modes.vertexpaint;
		job.masking = isMasking;
		job.ap_ = ap_;
		job.strengths = strengths;
		job.clickedPos = clickedPos;
		job.dirs = dirs;
		job.firstHit = firstHit;
		job.Sculpter = instance;
		job.foundVertsCount = foundVertsCount;
		job.hitIndexs = hitIndexs;
		job.hitTransform = hitTransform;
		job.hitTransformPos = hitTransform.position;
		job.hitTransformRot = hitTransform.rotation;
		job.hitTransformScale = hitTransform.localScale;
		job.isInvert = isInvert;
		job.mainCamPos = mainCam.transform.position;
		job.mainCamRot = mainCam.transform.rotation;
		job.moving = moving;
		job.normals = normals;
		job.triangles = triangles;
		job.nears = nears;
		job.oldVerts = oldVerts;
		job.quickInvert = quickInvert;
		job.selectedToolIndex = sculptToolsSelection.selectedToolIndex;
		job.smoothing = smoothing;
		// As with the radius, pressure scales strength only for tools without firstVerts.
		if (!sculptToolsSelection.currentTool.firstVerts)
		{
			job.strength = strength * strk.pressure;
		}
		else
		{
			job.strength = strength;
		}
		job.strokes = strokes;
		job.vertices = vertices;
		job.verticesIndexs = verticesIndexs;
		job.BrushesAlphas = brushSelection.brushesAlphas[brushSelection.brusheIndex];
		job.usingAlpha = alphaToggle.isOn;
		job.ac = ac;
		job.usingFalloff = falloffToggle.isOn;
		job.Start();
		yield return 0;
		job.m_Thread.Join();
		// Colours are written back only when they can have changed; plain sculpting leaves them
		// alone.
		if (Mode.CurrentMode == Mode.modes.vertexpaint || isMasking)
		{
			mesh.colors = job.meshColors;
		}
		vertices = job.vertices;
		// Normals are recalculated here, but bounds and the collider are left until the stroke is
		// committed.
		updateMesh(mesh, meshCollider, vertices, false);
		wasSculpting = true;
		strokes.RemoveAt(strokes.Count - 1);
		UpdatingSculpting = false;
		jobOn = false;
	}

	public void PreviewBrush(bool state)
	{
		previewBrush = state;
	}

	public void setQuickToolDisplay(bool show, Button btn = null)
	{
		if (show)
		{
			quickToolDisplay.sprite = btn.image.sprite;
			quickToolDisplay.gameObject.SetActive(true);
		}
		else
		{
			quickToolDisplay.gameObject.SetActive(false);
		}
	}

	public void smoothingClick()
	{
		smoothing = !smoothing;
		smoothingBtn.transform.GetChild(0).gameObject.SetActive(smoothing);
	}

	public void showMaskOps()
	{
		maskOpsPanel.SetActive(true);
	}

	public void maskingClick()
	{
		isMasking = !isMasking;
		maskingBtn.transform.GetChild(0).gameObject.SetActive(isMasking);
	}

	/// <summary>
	/// Each call flips isInvert and shows sprite 1 when inverted, 0 otherwise.
	/// </summary>
	public void QuickInvert(bool state)
	{
		isInvert = !isInvert;
		quickInvertBtn.image.sprite = quickInvertSprites[isInvert ? 1 : 0];
	}

	/// <summary>
	/// Reloads the cached mesh, arrays, adjacency and collider from the selected object. With no
	/// selection, the old caches stay as they are.
	/// </summary>
	public void setCurrentObject()
	{
		if (objectsManager.currentSculpter != null)
		{
			mesh = objectsManager.objects[objectsManager.currentSculpterIndex].mesh;
			vertices = mesh.vertices;
			normals = mesh.normals;
			triangles = mesh.triangles;
			nears = objectsManager.objects[objectsManager.currentSculpterIndex].nears_;
			meshCollider = objectsManager.objects[objectsManager.currentSculpterIndex].meshCol;
			Manager.updateInfo();
		}
	}

	private Vector3[] getPositions(Vector3 first, Vector3 sec)
	{
		// Splits a screen-space segment into points about 50 units apart. For example, a distance
		// of 120 gives count = 2 and returns one interior point at 60; the endpoints themselves are
		// not included.
		Vector3 normalized = (sec - first).normalized;
		float step = 50f;
		float distance = Vector3.Distance(first, sec);
		if (distance < step)
		{
			return new Vector3[]
			{
				first,
				sec
			};
		}
		int count = Mathf.FloorToInt(distance / step);
		if (count <= 0)
		{
			return new Vector3[]
			{
				first,
				sec
			};
		}
		Vector3[] points = new Vector3[count - 1];
		for (int i = 0; i < points.Length; i++)
		{
			first += normalized * (distance / count);
			points[i] = first;
		}
		return points;
	}

	/// <summary>
	/// Counts presses within a 0.4 s window. A second press inside it resets the counters and sets
	/// doubleTap, which the next call clears.
	/// </summary>
	private void tap()
	{
		if (doubleTap)
		{
			doubleTap = false;
		}
		if (tapTime <= 0f)
		{
			taps = 0;
		}
		if (Inputs.down && tapTime > 0f)
		{
			taps++;
		}
		if (Inputs.down && tapTime <= 0f)
		{
			taps++;
			tapTime = 0.4f;
		}
		if (tapTime > 0f)
		{
			tapTime -= Time.deltaTime;
		}
		if (taps == 2)
		{
			taps = 0;
			tapTime = 0f;
			doubleTap = true;
		}
	}

	public void setBackfaceCulling(bool on)
	{
		backFaceCulling = on;
	}

	/// <summary>
	/// Performs one local remesh step. It collects the triangles under the hits and around the
	/// found vertices, then picks the first of them whose longest edge is at least 0.8. It finds
	/// the triangle sharing that edge, adds a midpoint vertex and replaces both triangles with four
	/// that meet at the midpoint. At most one edge is split per call, because of the break.
	/// </summary>
	private void dynameshIt()
	{
		int shift = 0;
		Mesh mesh = objectsManager.currentSculpter.GetComponent<MeshFilter>().mesh;
		vertices = mesh.vertices;
		normals = mesh.normals;
		triangles = mesh.triangles;
		Dictionary<int, int> nearTriangles = new Dictionary<int, int>();
		nearTriangles.Add(strokes[strokes.Count - 1].hits[0].triangleIndex, 0);
		if (strokes[0].hitsCount > 1 && !nearTriangles.ContainsKey(strokes[strokes.Count - 1].hits[1].triangleIndex))
		{
			nearTriangles.Add(strokes[strokes.Count - 1].hits[1].triangleIndex, 0);
		}
		for (int i = 0; i < foundVertsCount; i++)
		{
			for (int j = 0; j < triangles.Length; j += 3)
			{
				if (triangles[j] == foundVerts[i] || triangles[j] == foundVerts[i + 1] || triangles[j] == foundVerts[i + 2])
				{
					if (!nearTriangles.ContainsKey(j))
					{
						nearTriangles.Add(j, 0);
					}
					break;
				}
			}
		}
		List<Vector3> newVertices = new List<Vector3>(vertices);
		List<int> newTriangles = new List<int>(triangles);
		int count = vertices.Length;
		bool changed = true;
		// Clamps a stale start index after the triangle count has shrunk.
		if (DynStartIndex >= triangles.Length)
		{
			DynStartIndex = 0;
		}
		changed = false;
		for (int k = 0; k < triangles.Length; k += 3)
		{
			if (!nearTriangles.ContainsKey(k))
			{
				continue;
			}
			Vector3 v0 = vertices[triangles[k]];
			Vector3 v1 = vertices[triangles[k + 1]];
			Vector3 v2 = vertices[triangles[k + 2]];
			bool split = false;
			int edgeStart = 0;
			int edgeEnd = 0;
			int opposite = 0;
			float d01 = Vector3.Distance(v0, v1);
			float d12 = Vector3.Distance(v1, v2);
			float d20 = Vector3.Distance(v2, v0);
			Vector3 midpoint = Vector3.zero;
			// Ties between equal edges fall through to the last branch, which needs only the
			// length test.
			if (d01 >= avrageEdgeLength * 2f && d01 > d12 && d01 > d20)
			{
				edgeStart = k;
				edgeEnd = k + 1;
				opposite = k + 2;
				split = true;
				midpoint = Vector3.Lerp(v0, v1, 0.5f);
			}
			else if (d12 >= avrageEdgeLength * 2f && d12 > d01 && d12 > d20)
			{
				edgeStart = k + 1;
				edgeEnd = k + 2;
				opposite = k;
				split = true;
				midpoint = Vector3.Lerp(v1, v2, 0.5f);
			}
			else if (d20 >= avrageEdgeLength * 2f)
			{
				edgeStart = k + 2;
				edgeEnd = k;
				opposite = k + 1;
				split = true;
				midpoint = Vector3.Lerp(v2, v0, 0.5f);
			}
			if (!split)
			{
				continue;
			}
			int triangle = k;
			int neighbour = -1;
			// Three index patterns are checked to find a triangle sharing this edge. Each match
			// appends two triangles on this side and two on the neighbour's side, all using the
			// new vertex index count.
			for (int l = 0; l < triangles.Length; l += 3)
			{
				if (l == edgeStart)
				{
					continue;
				}
				if (triangles[edgeStart] == triangles[l] && triangles[edgeEnd] == triangles[l + 1])
				{
					neighbour = l;
					newTriangles.Add(triangles[edgeStart]);
					newTriangles.Add(count);
					newTriangles.Add(triangles[opposite]);
					newTriangles.Add(count);
					newTriangles.Add(triangles[edgeEnd]);
					newTriangles.Add(triangles[opposite]);
					newTriangles.Add(triangles[l + 2]);
					newTriangles.Add(count);
					newTriangles.Add(triangles[l]);
					newTriangles.Add(count);
					newTriangles.Add(triangles[l + 2]);
					newTriangles.Add(triangles[l + 1]);
				}
				else if (triangles[edgeStart] == triangles[l + 1] && triangles[edgeEnd] == triangles[l])
				{
					neighbour = l;
					newTriangles.Add(triangles[edgeStart]);
					newTriangles.Add(count);
					newTriangles.Add(triangles[opposite]);
					newTriangles.Add(count);
					newTriangles.Add(triangles[edgeEnd]);
					newTriangles.Add(triangles[opposite]);
					newTriangles.Add(triangles[l + 2]);
					newTriangles.Add(count);
					newTriangles.Add(triangles[l + 1]);
					newTriangles.Add(count);
					newTriangles.Add(triangles[l + 2]);
					newTriangles.Add(triangles[l]);
				}
				else if (triangles[edgeStart] == triangles[l] && triangles[edgeEnd] == triangles[l + 2])
				{
					neighbour = l;
					newTriangles.Add(triangles[edgeStart]);
					newTriangles.Add(count);
					newTriangles.Add(triangles[opposite]);
					newTriangles.Add(count);
					newTriangles.Add(triangles[edgeEnd]);
					newTriangles.Add(triangles[opposite]);
					newTriangles.Add(triangles[l + 1]);
					newTriangles.Add(count);
					newTriangles.Add(triangles[l]);
					newTriangles.Add(count);
					newTriangles.Add(triangles[l + 1]);
					newTriangles.Add(triangles[l + 2]);
				}
				if (neighbour > -1)
				{
					break;
				}
			}
			if (neighbour > -1)
			{
				if (!splitTriangles.ContainsKey(triangle))
				{
					splitTriangles.Add(triangle, 0);
				}
				if (!splitTriangles.ContainsKey(neighbour))
				{
					splitTriangles.Add(neighbour, 0);
				}
				// The higher triangle range is removed first, so the lower index stays correct;
				// shift moves the positions by earlier edits.
				if (triangle < neighbour)
				{
					newTriangles.RemoveRange(shift + neighbour, 3);
					newTriangles.RemoveRange(shift + triangle, 3);
				}
				else
				{
					newTriangles.RemoveRange(shift + triangle, 3);
					newTriangles.RemoveRange(shift + neighbour, 3);
				}
				shift++;
				count++;
				newVertices.Add(midpoint);
				changed = true;
				DynStartIndex = k;
				break;
			}
			changed = false;
		}
		// The mesh is rebuilt only after a split. Otherwise DynStartIndex goes back to 0.
		if (changed)
		{
			Mesh mesh2 = objectsManager.currentSculpter.GetComponent<MeshFilter>().mesh;
			mesh2.Clear(keepVertexLayout: false);
			mesh2.SetVertices(newVertices);
			mesh2.SetTriangles(newTriangles.ToArray(), 0);
			mesh2.RecalculateNormals();
			setCurrentObject();
		}
		else
		{
			DynStartIndex = 0;
		}
	}

	/// <summary>
	/// Runs once per frame in a fixed order: cancel handling; saving a finished stroke; starting
	/// the next queued sample; gating on navigation, UI and gizmos; raycasting with symmetry and
	/// lazy touch; positioning the brush; and queueing a new sample.
	/// </summary>
	private void Update()
	{
		if (cancelStroke.isOn)
		{
			if (Input.GetMouseButtonUp(0))
			{
				cancleInput = false;
			}
			if (cancleInput)
			{
				return;
			}
			// A second finger or Space, after a stroke has changed the mesh and no job is running,
			// restores positions or colours from the current undo entry and drops all queued
			// samples.
			if (wasSculpting && !jobOn && (Input.touchCount > 1 || Input.GetKey(KeyCode.Space)))
			{
				Debug.Log("canceled input");
				ObjectsManager.Objects objects = objectsManager.objects[objectsManager.currentSculpterIndex];
				if (Mode.CurrentMode == Mode.modes.sculptmode)
				{
					objects.mesh.vertices = objects.dataTrack[objects.dataTrackIndex].verts;
				}
				else
				{
					objects.mesh.colors = objects.dataTrack[objects.dataTrackIndex].colors;
				}
				vertices = objects.mesh.vertices;
				updateMesh(mesh, meshCollider, vertices, false);
				strokes.Clear();
				if (Preferences.showBrush)
				{
					for (int i = 0; i < brushTracks.Length; i++)
					{
						brushTracks[i].SetActive(false);
					}
				}
				objectsManager.undoRedo(0);
				objectsManager.updateGround(false);
				wasSculpting = false;
				Sculpting = false;
				firstHitOn = false;
				hitsCount = 0;
				sizeFillPressure.fillAmount = 0f;
				strengthFillPressure.fillAmount = 0f;
				if (lazyTouch && lazyTouchLine.gameObject.activeInHierarchy)
				{
					lazyTouchLine.gameObject.SetActive(false);
				}
				cancleInput = true;
				return;
			}
		}
		// The queue is drained and the pointer is up, so the stroke is finished. Bounds and the
		// collider are rebuilt, and the mesh is recorded once for undo.
		if (strokes.Count == 0 && wasSculpting && !jobOn && mesh != null && !Input.GetMouseButton(0))
		{
			Debug.Log("update mesh");
			updateMesh(mesh, meshCollider, null, true);
			objectsManager.objects[objectsManager.currentSculpterIndex].newMeshData(0, false);
			objectsManager.undoRedo(0);
			objectsManager.updateGround(false);
			wasSculpting = false;
			Sculpting = false;
			firstHitOn = false;
			hitsCount = 0;
			sizeFillPressure.fillAmount = 0f;
			strengthFillPressure.fillAmount = 0f;
			if (lazyTouch && lazyTouchLine.gameObject.activeInHierarchy)
			{
				lazyTouchLine.gameObject.SetActive(false);
			}
		}
		else
		{
			if (strokes.Count > 0 && !jobOn && !UpdatingSculpting)
			{
				Sculpting = true;
				// jobOn is set before the coroutine starts, because the coroutine runs
				// synchronously up to its first yield and may clear it on the preview path.
				jobOn = true;
				StartCoroutine(UpdateSculpting());
			}
			if (UpdatingSculpting)
			{
				return;
			}
			if (!Inputs.hold)
			{
				if (!brushsOff)
				{
					foreach (GameObject track in brushTracks)
					{
						track.SetActive(false);
					}
				}
				brushsOff = true;
				quickTool = false;
				firstHitOn = false;
				InputPositions = 0;
				strokesCount = 0;
				if (Input.touchCount == 0)
				{
					Navigating = false;
				}
				Sculpting = false;
			}
			else
			{
				brushsOff = false;
			}
			if (cam.rendering || Navigating || gizmosManager.isGizmos || PrimitiveManager.isDrag)
			{
				return;
			}
			sculptPosition = Inputs.positon;
			if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began && EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
			{
				wasOverUI = true;
			}
			if (wasOverUI && !Input.GetMouseButton(0))
			{
				wasOverUI = false;
			}
			// For stroke type 0 without lazy touch, pointer moves under 2 px add no sample, which
			// limits samples on slow strokes.
			if (!lazyTouch && strokeType.selctedIndex == 0 && Vector3.Distance(sculptPosition, oldSculptPos) < 2f && Sculpting)
			{
				return;
			}
			frameCount++;
			if (moving && !Input.GetMouseButton(0))
			{
				moving = false;
			}
			if (Input.GetMouseButtonDown(0))
			{
				oldSculptPos = Inputs.positon;
				clickedPos = oldSculptPos;
			}
			currentSculpter = objectsManager.currentSculpter;
			bool fingerBlocked = false;
			if (Preferences.stylusOnlyMode && Input.touchCount > 0)
			{
				fingerBlocked = Inputs.Touches[0].type == Inputs.Touch.Type.finger;
			}
			// Symmetry needs two slots. Radial mode overrides this with radialList index + 2
			// slots, so the first list entry gives 2 copies.
			if (selectedSymmetry > -1)
			{
				Hits = new RaycastHit[2];
			}
			else
			{
				Hits = new RaycastHit[1];
			}
			bool radial = radialTog.isOn;
			int radialCount = radialList.selctedIndex + 2;
			if (radial)
			{
				Hits = new RaycastHit[radialCount];
			}
			Ray ray = mainCam.ScreenPointToRay(sculptPosition);
			// Short-circuit evaluation means the primary raycast runs only when every earlier
			// condition passes. Otherwise Hits[0] stays as the blank value from the fresh array.
			// While moving, a missed ray does not block.
			bool blocked = Navigation.isRotating || Navigation.isNav || Navigation.dis.NavMode || Input.touchCount > 1 || Navigation.isMoving || wasOverUI || !Input.GetMouseButton(0) || (!Physics.Raycast(ray, out Hits[0], 1000f, sculptMask) && !moving);
			if (!blocked && fingerBlocked)
			{
				blocked = true;
			}
			// Lazy touch makes the hit point trail the pointer. With a step of 0.5 and a pointer 2
			// units away, the point advances 0.5 toward it and is re-cast from the camera to land
			// on the surface. Moves shorter than the step add no sample.
			if (!blocked && lazyTouch && (!sculptToolsSelection.currentTool.firstVerts || Mode.CurrentMode == Mode.modes.vertexpaint))
			{
				if (Input.GetMouseButtonDown(0))
				{
					oldSculptPoint = Hits[0].point;
				}
				// float.Parse throws if the field text is not a number, which ends this frame's
				// Update at that point.
				float lazyStep = float.Parse(lazySteps.value);
				if (Vector3.Distance(oldSculptPoint, Hits[0].point) >= lazyStep)
				{
					Hits[0].point = oldSculptPoint + Vector3.ClampMagnitude(Hits[0].point - oldSculptPoint, lazyStep);
					if (!Physics.Raycast(mainCam.transform.position, Hits[0].point - mainCam.transform.position, out Hits[0], 1000f, sculptMask))
					{
						blocked = true;
					}
					if (!blocked)
					{
						// Screen pixels are divided by the canvas scale factor to get canvas units
						// for the line.
						Vector3 lineStart = mainCam.WorldToScreenPoint(oldSculptPoint) / uiCanvas.dis.scaleFactor;
						Vector3 lineEnd = mainCam.WorldToScreenPoint(Hits[0].point) / uiCanvas.dis.scaleFactor;
						Vector3 pointer = Inputs.positon / uiCanvas.dis.scaleFactor;
						Vector2[] points = new Vector2[3]
						{
							lineStart,
							lineEnd,
							pointer
						};
						lazyTouchLine.Points = points;
						lazyTouchLine.SetVerticesDirty();
						if (!lazyTouchLine.gameObject.activeInHierarchy)
						{
							lazyTouchLine.gameObject.SetActive(true);
						}
					}
				}
				else
				{
					blocked = true;
				}
			}
			if (Hits[0].collider != null)
			{
				hitsCount++;
			}
			if (blocked)
			{
				Sculpting = false;
				if (Preferences.showBrush)
				{
					for (int i = 0; i < brushTracks.Length; i++)
					{
						if (brushTracks[i].activeInHierarchy)
						{
							brushTracks[i].SetActive(false);
						}
					}
				}
				return;
			}
			if (Input.touchCount > 0 && stylusUsePressure.isOn && !sculptToolsSelection.currentTool.firstVerts)
			{
				if (UsePressure.selctedIndex == 0 || UsePressure.selctedIndex == 2)
				{
					strengthFillPressure.fillAmount = strength * Inputs.Touches[0].Pressure;
				}
				if (UsePressure.selctedIndex == 1 || UsePressure.selctedIndex == 2)
				{
					sizeFillPressure.fillAmount = brushRadius * Inputs.Touches[0].Pressure;
				}
			}
			hitTransform = objectsManager.currentSculpter.transform;
			lastSculptPosition = Hits[0].point;
			Vector3[] axes = new Vector3[3]
			{
				Vector3.right,
				Vector3.up,
				Vector3.forward
			};
			// Mirror and radial copies are cast only when an axis is selected, because the axis
			// provides the reflection plane or rotation axis. Each copy's ray starts 50 units back
			// along its direction, so it begins outside the surface.
			if (selectedSymmetry > -1)
			{
				if (!radial)
				{
					// The reflection plane passes through the object origin, with its normal along
					// the chosen local axis.
					Vector3 mirrorNormal = hitTransform.rotation * axes[selectedSymmetry];
					Vector3 mirrorOrigin = Hits[0].point - hitTransform.position;
					// radial is always false inside this branch, so the mirror path uses Reflect
					// every time.
					mirrorOrigin = ((!radial) ? Vector3.Reflect(mirrorOrigin, mirrorNormal) : (Quaternion.Euler(axes[selectedSymmetry] * 180f) * mirrorOrigin));
					mirrorOrigin += hitTransform.position;
					Vector3 direction = ((!radial) ? Vector3.Reflect(ray.direction, mirrorNormal) : (Quaternion.Euler(axes[selectedSymmetry] * 180f) * ray.direction));
					mirrorOrigin += -direction.normalized * 50f;
					Physics.Raycast(mirrorOrigin, direction, out Hits[1], 1000f, sculptMask);
				}
				else
				{
					int hitIndex = 1;
					for (int j = 1; j < radialCount; j++)
					{
						Vector3 origin = Hits[0].point - hitTransform.position;
						// The copies are spread evenly: 7 copies give 51.43° steps.
						float angle = 360f / radialCount * j;
						origin = Quaternion.Euler(axes[selectedSymmetry] * angle) * origin;
						origin += hitTransform.position;
						Vector3 direction = Quaternion.Euler(axes[selectedSymmetry] * angle) * ray.direction;
						origin += -direction.normalized * 50f;
						if (Physics.Raycast(origin, direction, out Hits[hitIndex], 1000f, sculptMask))
						{
							// hitIndex advances only on a hit, so successful copies are packed at
							// the front and unused slots have no collider.
							hitIndex++;
						}
					}
				}
			}
			// While a moving tool is held, the brush frames from the previous frame are kept.
			if (!Input.GetMouseButton(0) || !moving)
			{
				HitsCount = 0;
				brushWorldCords = new BrushWorldCords[Hits.Length];
				if (dirs == null || dirs.Length < Hits.Length)
				{
					dirs = new Vector3[Hits.Length];
				}
				for (int k = 0; k < Hits.Length; k++)
				{
					brushWorldCords[k] = new BrushWorldCords();
					if (Hits[k].collider == null)
					{
						continue;
					}
					// HitsCount counts only slots that hit. The stroke constructor reads that many
					// entries from the front.
					HitsCount++;
					dirs[k] = Hits[k].normal;
					if (Preferences.showBrush && k < brushTracks.Length)
					{
						brushTracks[k].transform.position = mainCam.WorldToScreenPoint(Hits[k].point);
						brushTracks[k].transform.forward = Quaternion.Inverse(mainCam.transform.rotation) * -dirs[k];
						if (!radial || k == 0)
						{
							brushTracks[k].SetActive(Hits[k].collider != null);
						}
					}
					brushWorldCords[k] = new BrushWorldCords();
					brushWorldCords[k].pos = Hits[k].point;
					brushWorldCords[k].forward = -dirs[k];
					brushWorldCords[k].rot = Quaternion.LookRotation(-dirs[k]);
				}
			}
			// Tools 5 and 6 align the brush outline with the stroke's first hit normal instead of
			// the current one.
			if (Preferences.showBrush && (sculptToolsSelection.selectedToolIndex == 5 || sculptToolsSelection.selectedToolIndex == 6) && firstHit.Length > 1 && Mode.CurrentMode != Mode.modes.vertexpaint)
			{
				brushTracks[0].transform.forward = cam.transform.InverseTransformDirection(firstHit[0].normal);
			}
			bool firstSample = false;
			// The first hit of a stroke resets lastStroke and records each hit in world and object
			// space. For tool 5, the recorded point is pushed inward along the normal by the
			// strength value.
			if (!firstHitOn && hitsCount > 0)
			{
				Debug.Log("firsthit");
				lastStroke.Clear();
				firstSample = true;
				firstHitOn = true;
				firstHit = new FH[HitsCount];
				for (int l = 0; l < HitsCount; l++)
				{
					if (Hits[l].collider != null)
					{
						firstHit[l] = new FH(Hits[l].point, hitTransform.InverseTransformPoint(Hits[l].point), Hits[l].normal, Hits[l].triangleIndex, brushWorldCords[l].rot);
						if (sculptToolsSelection.selectedToolIndex == 5)
						{
							firstHit[l].point -= dirs[l].normalized * Mathf.Abs(strength);
							firstHit[l].pointLocal = hitTransform.InverseTransformPoint(firstHit[l].point);
						}
					}
				}
			}
			if (firstHitOn)
			{
				float pressure = 1f;
				if (stylusUsePressure.isOn)
				{
					pressure = Inputs.Touches[0].Pressure;
				}
				Vector3[] brushPositions = new Vector3[brushWorldCords.Length];
				for (int m = 0; m < brushWorldCords.Length; m++)
				{
					brushPositions[m] = brushWorldCords[m].pos;
				}
				// At this point, lastStroke[0] is still the previous sample, so its positions
				// become this sample's lastbrushPosition. On the first sample, the current
				// positions are used instead.
				strokes.Insert(0, new stroke(Hits, firstHit, HitsCount, brushWorldCords, firstSample, pressure, (lastStroke.Count <= 0) ? brushPositions : lastStroke[0].brushPosition));
				lastStroke.Insert(0, new stroke(Hits, firstHit, HitsCount, brushWorldCords, firstSample, pressure, new Vector3[0]));
				firstSample = false;
				oldSculptPOs = Inputs.positon;
				frameCount = 0;
			}
			// frameCount is reset after a queued sample and capped at 1 otherwise.
			if (frameCount > 1)
			{
				frameCount = 0;
			}
			oldSculptPos = Inputs.positon;
			oldSculptPoint = Hits[0].point;
			lastTriangleIndex = Hits[0].triangleIndex;
			sculptClick = false;
		}
	}

	public void setLazyTouch(bool on)
	{
		lazyTouch = on;
	}

	/// <summary>
	/// Replays the recorded samples. lastStroke is newest first and the queue is consumed from the
	/// end, so they run in their original order. The waiting screen stays up until Update drains
	/// the queue.
	/// </summary>
	public void repeatLastStroke()
	{
		strokes = new List<stroke>(lastStroke);
		UpdatingSculpting = false;
		StartCoroutine(lastStrokeCore());
	}

	private IEnumerator lastStrokeCore()
	{
		waitingScreen.SetActive(true);
		while (strokes.Count > 0)
		{
			yield return 0;
		}
		yield return 0;
		waitingScreen.SetActive(false);
		yield return 0;
	}

	private static void SimpleMethod(int index)
	{
		int num = 1;
		int num2 = index / num;
	}

	/// <summary>
	/// A null mesh falls back to the object's shared mesh. Given vertices are assigned and normals
	/// recalculated. With update true, bounds and the collider are rebuilt too. The ground is
	/// refreshed in every case except when no object is selected.
	/// </summary>
	public void updateMesh(Mesh mesh, MeshCollider meshCollider, Vector3[] verts = null, bool update = false)
	{
		if (!currentSculpter)
		{
			return;
		}
		if (mesh == null)
		{
			mesh = currentSculpter.GetComponent<MeshFilter>().sharedMesh;
		}
		if (verts != null)
		{
			mesh.vertices = verts;
			mesh.RecalculateNormals();
		}
		if (update)
		{
			mesh.RecalculateBounds();
			objectsManager.objects[objectsManager.currentSculpterIndex].myMeshCol.recalculateCollider();
		}
		objectsManager.updateGround(false);
	}

	/// <summary>
	/// Builds the collider on a worker thread and joins it at the end of the frame.
	/// </summary>
	private IEnumerator updateCOllcore()
	{
		updateColliderJob job = new updateColliderJob();
		job.meshCollider = meshCollider;
		job.Mesh = mesh;
		job.Start();
		yield return new WaitForEndOfFrame();
		job.m_Thread.Join();
		yield return 0;
	}
    /// <summary>
    /// One queued brush sample. Clone copies the arrays themselves, so RaycastHit structs are
    /// copied by value, while FH entries are references still shared with firstHit.
    /// </summary>
    [System.Serializable]
	public class stroke
	{
		public RaycastHit[] hits;

		public FH[] firstHits;

		public int hitsCount;

		public Vector3[] brushPosition;

		public Vector3[] brushForward;

		public Quaternion[] brushRotation;

		public Vector3[] lastbrushPosition;

		public bool first;

		public float pressure;

		/// <summary>
		/// Per-brush data is copied only for the first hc entries, so brushWorldCords must have at
		/// least that many.
		/// </summary>
		public stroke(RaycastHit[] h, FH[] fh, int hc, BrushWorldCords[] brushWorldCords, bool first_, float pressure_, Vector3[] lastbrushPosition_)
		{
			hits = (RaycastHit[])h.Clone();
			firstHits = (FH[])fh.Clone();
			// The count is hc, the entries whose raycast hit.
			hitsCount = hc;
			brushPosition = new Vector3[hitsCount];
			brushRotation = new Quaternion[hitsCount];
			brushForward = new Vector3[hitsCount];
			pressure = pressure_;
			for (int i = 0; i < hitsCount; i++)
			{
				brushPosition[i] = brushWorldCords[i].pos;
				brushRotation[i] = brushWorldCords[i].rot;
				brushForward[i] = brushWorldCords[i].forward;
			}
			first = first_;
			lastbrushPosition = lastbrushPosition_;
		}
	}

	/// <summary>
	/// World-space brush frame for one hit: the contact point, the facing direction (against the
	/// normal) and the matching rotation.
	/// </summary>
	public class BrushWorldCords
	{
		public Vector3 pos;

		public Vector3 forward;

		public Quaternion rot;
	}
    /// <summary>
    /// Stroke anchor. pointLocal is in object space, so it stays tied to the mesh if the object's
    /// transform changes during the stroke.
    /// </summary>
    [System.Serializable]
	public class FH
	{
		public Vector3 point;

		public Vector3 pointLocal;

		public Vector3 normal;

		public int triIndex;

		public Quaternion brushRot;

		public FH(Vector3 p, Vector3 pl, Vector3 n, int t, Quaternion br)
		{
			point = p;
			pointLocal = pl;
			normal = n;
			triIndex = t;
			brushRot = br;
		}
	}

	/// <summary>
	/// Wraps a Vector2 array so per-vertex lists can be stored in an array Unity can serialize;
	/// Unity does not serialize nested arrays directly.
	/// </summary>
	[Serializable]
	public class Vect2array
	{
		public Vector2[] Vect = new Vector2[0];
	}
}
