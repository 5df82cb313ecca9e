using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Sculpter : MonoBehaviour
{
	public static Sculpter dis;

	public static int[] subLimits = new int[]
	{
		65000,
		300000
	};

	public static bool backFaceCulling = false;

	[Range(0f, 2f)]
	public float brushRadius = 1f;

	public sculptToolsSelection sculptToolsSelection;

	public brushSelection brushSelection;

	public GizmosManager gizmosManager;

	public Camera mainCam;

	public Cam cam;

	private float value;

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

	private RaycastHit[] Hits = new RaycastHit[2];

	private Sculpter.BrushWorldCords[] brushWorldCords;

	private List<Sculpter.stroke> strokes;

	private List<Sculpter.stroke> lastStroke;

	public Sculpter.FH[] firstHit;

	public Button paintColorBtn;

	public Button sculptToolsBtn;

	private bool smoothing = true;

	public float quickInvert = 1f;

	private Sculpter instance;

	public Vector3 lastSculptPosition;

	public Text currentSymmetryText;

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

	private bool isMasking = true;

	[HideInInspector]
	public int[] foundVerts;

	private Vector3[] oldVerts;

	[HideInInspector]
	public string[] hitIndexs;

	private float avrageEdgeLength = 0.4f;

	public Sculpter.Vect2array[] ap__;

	public Sculpter.Vect2array[] strengths;

	private Dictionary<int, int> ex = new Dictionary<int, int>();

	private Color32[] cols;

	public int foundVertsCount;

	public int HitsCount;

	private int vcount;

	[Space(20f)]
	private int startingIndex;

	private int endingIndex;

	private bool UpdatingSculpting;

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

	public Vector3[] vertices;

	public Vector3[] normals;

	public ObjectsManager.Objects.Nears nears;

	private int[] triangles;

	public int frameCount;

	private float tapTime;

	private int taps;

	private bool doubleTap;

	private int InputPositions;

	private int strokesCount;

	private Vector3 oldSculptPOs;

	private bool Navigating;

	private bool brushsOff;

	private int hitsCount;

	private bool firstHitOn;

	private int DynStartIndex;

	public UI_ListBox UsePressure;

	public UI_ListBox radialList;

	public UI_ListBox strokeType;

	public myToggle radialTog;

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

	public void dragingValue(bool start)
	{
		if (start)
		{
			value = ((stg_size == 0) ? stg.value : rad.value);
			dMousePos = Input.mousePosition;
		}
		else
		{
			float num = Mathf.Clamp01((Input.mousePosition.x - dMousePos.x) / 500f + value);
			if (stg_size == 0)
			{
				stg.value = num;
				setStrength();
			}
			else
			{
				rad.value = num;
				setRadius(false);
			}
		}
	}

	public void endInput()
	{
		dragPanel.SetActive(false);
		stgPanel.SetActive(false);
		radPanel.SetActive(false);
		previewBrushTrack.SetActive(false);
		sizeFill.gameObject.SetActive(true);
		strengthFill.gameObject.SetActive(true);
	}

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

	public void setRadius(bool preview = false)
	{
		brushRadius = rad.value;
		sizeFill.fillAmount = brushRadius;
		int num = 0;
		foreach (GameObject gameObject in brushTracks)
		{
			if (num == 0)
			{
				gameObject.GetComponent<Shape>().size = brushRadius * 720f;
			}
			else
			{
				gameObject.GetComponent<Shape>().size = 8f;
			}
			gameObject.GetComponent<Shape>().Update_();
			num++;
		}
		PreviewBrushTrack();
	}

	private void PreviewBrushTrack()
	{
		Shape component = brushTracks[0].GetComponent<Shape>();
		Shape component2 = previewBrushTrack.GetComponent<Shape>();
		previewBrushTrack.GetComponentInChildren<RawImage>().color = Color.white * strength;
		component2.size = component.size;
		((Transform)((RectTransform)previewBrushTrack.transform)).position = new Vector2((float)Screen.width / 2f, (float)Screen.height / 2f);
		previewBrushTrack.SetActive(true);
		previewBrushTrack.transform.eulerAngles = Vector3.zero;
		component2.Update_();
	}

	private void Start()
	{
		strokes = new List<Sculpter.stroke>();
		lastStroke = new List<Sculpter.stroke>();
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

	public void setSymmetry(int index)
	{
		selectedSymmetry = index - 1;
		string[] array = new string[]
		{
			"x",
			"y",
			"z"
		};
		currentSymmetryText.text = ((selectedSymmetry > -1) ? array[selectedSymmetry] : "");
	}

	public void showSymmetry()
	{
		Manager.setMenu(1);
	}

	public void Subdevide(GameObject object_ = null)
	{
		if (!object_)
		{
			return;
		}
		// Subdivision roughly quadruples the vertex count, so that estimate is checked against the
		// 16-bit or 32-bit index limit before any work starts. For example 20000 vertices become
		// an estimated 80000, which passes only on 32-bit index buffers.
		if (object_.GetComponent<MeshFilter>().mesh.vertexCount * 4 > Sculpter.subLimits[UnityEngine.SystemInfo.supports32bitsIndexBuffer ? 1 : 0])
		{
			popMessage.show("Subdivision limit reached", default(popMessage.type?));
		}
		else
		{
			waitingScreen.gameObject.SetActive(true);
			StartCoroutine(subCarountine(object_));
		}
	}

	private IEnumerator subCarountine(GameObject object_)
	{
		// Yields one frame so the waiting screen is drawn before the work begins.
		yield return 0;
		SubJob SubJob = new SubJob();
		Mesh mesh = object_.GetComponent<MeshFilter>().sharedMesh;
		MeshHelper.data a = new MeshHelper.data();
		a.vertices_ = mesh.vertices;
		Vector3[] verts = mesh.vertices;
		a.normals_ = mesh.normals;
		a.triangles_ = mesh.triangles;
		a.colors_ = mesh.colors;
		a.uv_ = mesh.uv;
		a.uv1_ = mesh.uv2;
		// uv2_ is filled from uv2 as well as uv1_; the base uv channel is passed in but never
		// written back below.
		a.uv2_ = mesh.uv2;
		SubJob.datain = a;
		SubJob.join = false;
		SubJob.Start();
		// Polls the background SubJob once per frame rather than blocking the main thread.
		while (!SubJob.isDone)
		{
			yield return 0;
		}
		MeshHelper.data meshData = SubJob.dataout;
		// Clear before assigning, so the larger vertex array and the new triangles do not clash
		// with the old index count.
		mesh.Clear();
		mesh.vertices = meshData.vertices_;
		mesh.normals = meshData.normals_;
		mesh.colors = meshData.colors_;
		mesh.triangles = meshData.triangles_;
		objectsManager.objects[objectsManager.currentSculpterIndex].mesh = mesh;
		// Neighbour tables must be rebuilt for the new topology before the smoothing pass below
		// reads nears_.
		objectsManager.objects[objectsManager.currentSculpterIndex].setNears();
		if (smoothAfterSubdiv.isOn)
		{
			verts = mesh.vertices;
			Vector3[] newVerts = new Vector3[verts.Length];
			int[] tris = mesh.triangles;
			ObjectsManager.Objects.Nears nears_ = objectsManager.objects[objectsManager.currentSculpterIndex].nears_;
			// Laplacian smoothing: each vertex becomes the mean of itself and every other corner
			// of its adjacent triangles. Shared neighbours are counted once per triangle, so they
			// weigh more.
			for (int i = 0; i < verts.Length; i++)
			{
				Vector3 vector = verts[i];
				// Starts at 1 because the vertex itself is already in the sum.
				int num = 1;
				for (int j = 0; j < nears_.count[i]; j++)
				{
					for (int k = 0; k < 3; k++)
					{
						int num2 = tris[nears_.indexs[i, j] + k];
						if (num2 != i)
						{
							vector += verts[num2];
							num++;
						}
					}
				}
				// num is never below 1, so an isolated vertex stays where it is.
				vector /= (float)num;
				newVerts[i] = vector;
			}
			// Results go into a separate array, so every vertex averages the original positions,
			// not ones already moved in this pass.
			mesh.vertices = newVerts;
		}
		MeshCollider meshCollider = null;
		updateMesh(mesh, meshCollider, mesh.vertices, true);
		// After the mesh has changed, it is saved as a new undo state and then the current object
		// references are refreshed.
		objectsManager.objects[objectsManager.currentSculpterIndex].newMeshData(0, false);
		objectsManager.undoRedo(0);
		setCurrentObject();
		waitingScreen.gameObject.SetActive(false);
		a_d.showAnAd();
		yield return null;
	}

	private void sub(Mesh mesh)
	{
		Vector3[] vertices = mesh.vertices;
		Vector3[] normals = mesh.normals;
		int[] triangles = mesh.triangles;
		int num = 0;
		int num2 = triangles.Length;
		int num3 = vertices.Length;
		bool[] array = new bool[num3];
		int num4 = 4;
		int[] array2 = new int[num2 * num4];
		List<Vector3> list = new List<Vector3>();
		List<Vector3> list2 = new List<Vector3>();
		int num6 = 0;
		for (int i = 0; i < num2; i += 3)
		{
			int num7 = triangles[i];
			int num8 = triangles[i + 1];
			int num9 = triangles[i + 2];
			Vector3 vector = vertices[num7];
			Vector3 vector2 = vertices[num8];
			Vector3 vector3 = vertices[num9];
			Vector3 vector4 = normals[num7];
			// Midpoint of edge v0-v1; the other two new points are the midpoints of edges v1-v2
			// and v2-v0.
			Vector3 item = (vector + vector2) / 2f;
			Vector3 item2 = (vector2 + vector3) / 2f;
			Vector3 item3 = (vector3 + vector) / 2f;
			int num10;
			// Reuse is decided per vertex, not per edge: both ends marked as seen only means some
			// earlier triangle touched them, so IndexOf can return -1 and give index num3-1 if
			// this exact edge midpoint was never added.
			if (array[num7] && array[num8])
			{
				// List.IndexOf matches Vector3 with Unity's approximate equality and scans
				// linearly, so this step is O(n) per shared edge.
				int num11 = list.IndexOf(item);
				num10 = num3 + num11;
			}
			else
			{
				num10 = num3 + num;
				num++;
				list.Add(item);
				// Each new midpoint takes the normal of the triangle's first corner, not an
				// average of the edge ends.
				list2.Add(vector4);
			}
			int num12;
			if (array[num8] && array[num9])
			{
				int num13 = list.IndexOf(item2);
				num12 = num3 + num13;
			}
			else
			{
				num12 = num3 + num;
				num++;
				list.Add(item2);
				list2.Add(vector4);
			}
			int num14;
			if (array[num9] && array[num7])
			{
				int num15 = list.IndexOf(item3);
				num14 = num3 + num15;
			}
			else
			{
				num14 = num3 + num;
				num++;
				list.Add(item3);
				list2.Add(vector4);
			}
			array[num7] = true;
			array[num8] = true;
			array[num9] = true;
			// One triangle becomes four: three corner triangles and the centre triangle made of
			// the three midpoints, so the index array is exactly four times the input length.
			array2[num6] = num7;
			array2[num6 + 1] = num10;
			array2[num6 + 2] = num14;
			num6 += 3;
			array2[num6] = num10;
			array2[num6 + 1] = num8;
			array2[num6 + 2] = num12;
			num6 += 3;
			array2[num6] = num12;
			array2[num6 + 1] = num9;
			array2[num6 + 2] = num14;
			num6 += 3;
			array2[num6] = num10;
			array2[num6 + 1] = num12;
			array2[num6 + 2] = num14;
			num6 += 3;
		}
		int count = list.Count;
		// New vertices are appended after the originals, so every original index stays valid; for
		// example 100 vertices and 30 new midpoints give 130 entries, with midpoint k at index 100
		// + k.
		Vector3[] array3 = new Vector3[num3 + count];
		Vector3[] array4 = new Vector3[num3 + count];
		for (int j = 0; j < num3; j++)
		{
			array3[j] = vertices[j];
			array4[j] = normals[j];
		}
		for (int k = 0; k < count; k++)
		{
			array3[num3 + k] = list[k];
			array4[num3 + k] = list2[k];
		}
		// Clear first, so the new triangle indices are never checked against the old, shorter
		// vertex array.
		mesh.Clear();
		mesh.vertices = array3;
		mesh.triangles = array2;
		mesh.normals = array4;
	}

	private IEnumerator UpdateSculpting()
	{
		mainCamforward = mainCam.transform.forward;
		mainCamRot = mainCam.transform.rotation;
		// Per-vertex buffers are reallocated only when the vertex count changes, for example after
		// subdivision or remeshing, so they can be reused between strokes.
		if (foundVerts == null || foundVerts.Length != mesh.vertexCount)
		{
			int vertexCount = mesh.vertexCount;
			foundVerts = new int[vertexCount];
			hitIndexs = new string[vertexCount];
			ap__ = new Sculpter.Vect2array[vertexCount];
			strengths = new Sculpter.Vect2array[vertexCount];
			oldVerts = new Vector3[vertexCount];
			cols = new Color32[vertexCount];
			vcount = vertices.Length;
		}
		UpdatingSculpting = true;
		// Strokes are inserted at index 0 by Update, so the last element is the oldest one still
		// waiting to be processed.
		Sculpter.stroke strk = strokes[strokes.Count - 1];
		Vector3[] cnav = new Vector3[2];
		// The vertex search runs for every stroke except while a move stroke is dragging; once
		// moving, the vertices found by the first stroke are reused.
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
			Quaternion[] array = new Quaternion[strk.hitsCount];
			for (int i = 0; i < array.Length; i++)
			{
				// Inverse brush rotations let the job bring vertices into each brush's local
				// space.
				array[i] = Quaternion.Inverse(strk.brushRotation[i]);
			}
			// The original vertex positions are taken only at the first stroke of a displacing
			// sculpt, because move and reset style strokes measure offsets from that snapshot.
			if (strk.first && !smoothing && !moving && Mode.CurrentMode == Mode.modes.sculptmode && !isMasking && (sculptToolsSelection.currentTool.firstVerts || strokeType.selctedIndex > 1))
			{
				oldVerts = (Vector3[])vertices.Clone();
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
			if (!sculptToolsSelection.currentTool.firstVerts)
			{
				// The screen-space brush size is turned into a world radius that grows with camera
				// distance. For example a radius of 0.5 at distance 10 gives 0.5/360*100*10 ≈
				// 1.39, then scaled by stylus pressure.
				job.brushRadius = brushRadius / 360f * 100f * Vector3.Distance(strk.brushPosition[0], mainCam.transform.position) * strk.pressure;
			}
			else
			{
				job.brushRadius = brushRadius / 360f * 100f * Vector3.Distance(strk.brushPosition[0], mainCam.transform.position);
			}
			job.reversed = array;
			job.hitTransformPos = hitTransform.position;
			job.hitTransformRot = hitTransform.rotation;
			job.hitTransformScale = hitTransform.localScale;
			job.Sculpter = instance;
			job.Start();
			// Waits for the end of the frame so the job thread can overlap rendering; Join then
			// blocks until it has finished.
			yield return new WaitForEndOfFrame();
			job.m_Thread.Join();
			cnav = job.normalsAvrage;
		}
		StartCoroutine(Sculpt(foundVerts, ap__, strengths, foundVertsCount, cnav));
	}

	private static Color Blend(Color color, Color backColor, double amount = 0.1f)
	{
		// Colour channels are cast to bytes, so for colours in the 0-1 range the result is 0 or 1
		// per channel.
		byte num = (byte)((float)color.r * amount + (float)backColor.r * (1.0 - amount));
		byte num2 = (byte)((float)color.g * amount + (float)backColor.g * (1.0 - amount));
		byte num3 = (byte)((float)color.b * amount + (float)backColor.b * (1.0 - amount));
		return new Color((float)num, (float)num2, (float)num3);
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

	private IEnumerator Sculpt(int[] verticesIndexs, Sculpter.Vect2array[] ap_, Sculpter.Vect2array[] strengths, int foundVertsCount, Vector3[] normalsAvg)
	{
		jobOn = true;
		Sculpter.stroke stroke = strokes[strokes.Count - 1];
		SetVerticesJob job = new SetVerticesJob();
		job.resetVertices = (strokeType.selctedIndex > 1);
		// The job gets the mesh colours and mesh buffers directly; results are copied back only
		// after Join.
		job.meshColors = mesh.colors;
		job.paintColor = paintColor.Color;
		job.painting = ((Mode.CurrentMode == Mode.modes.vertexpaint) ? true : false);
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
		if (!sculptToolsSelection.currentTool.firstVerts)
		{
			job.strength = strength * stroke.pressure;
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
		// Colours are written back only in paint or mask mode, because other jobs leave meshColors
		// unchanged.
		if (Mode.CurrentMode == Mode.modes.vertexpaint || isMasking)
		{
			mesh.colors = job.meshColors;
		}
		vertices = job.vertices;
		updateMesh(mesh, meshCollider, vertices, false);
		wasSculpting = true;
		// Removes the oldest stroke that was just applied; Update starts the next one only after
		// jobOn is cleared.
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
		maskOpsPanel.SetActive(value: true);
	}

	public void maskingClick()
	{
		isMasking = !isMasking;
		maskingBtn.transform.GetChild(0).gameObject.SetActive(isMasking);
	}

	public void QuickInvert(bool state)
	{
		isInvert = !isInvert;
		quickInvertBtn.image.sprite = quickInvertSprites[isInvert ? 1 : 0];
	}

	public void setCurrentObject()
	{
		if ((UnityEngine.Object)objectsManager.currentSculpter != null)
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
		// of 120 gives num3 = 2 and returns one interior point at 60; the endpoints themselves are
		// not included.
		Vector3 normalized = (sec - first).normalized;
		float num = 50f;
		float num2 = Vector3.Distance(first, sec);
		if (num2 < num)
		{
			return new Vector3[]
			{
				first,
				sec
			};
		}
		int num3 = Mathf.FloorToInt(num2 / num);
		if (num3 <= 0)
		{
			return new Vector3[]
			{
				first,
				sec
			};
		}
		Vector3[] array = new Vector3[num3 - 1];
		for (int i = 0; i < array.Length; i++)
		{
			first += normalized * (num2 / (float)num3);
			array[i] = first;
		}
		return array;
	}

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
		// Every press inside the 0.4 s window counts, and a second press sets doubleTap for one
		// frame only.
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

	private void dynameshIt()
	{
		int num = 0;
		Mesh mesh = objectsManager.currentSculpter.GetComponent<MeshFilter>().mesh;
		vertices = mesh.vertices;
		normals = mesh.normals;
		triangles = mesh.triangles;
		Dictionary<int, int> dictionary = new Dictionary<int, int>();
		// Collects the triangle start indices near the brush, so only those triangles are checked
		// for long edges.
		dictionary.Add(strokes[strokes.Count - 1].hits[0].triangleIndex, 0);
		if (strokes[0].hitsCount > 1 && !dictionary.ContainsKey(strokes[strokes.Count - 1].hits[1].triangleIndex))
		{
			dictionary.Add(strokes[strokes.Count - 1].hits[1].triangleIndex, 0);
		}
		for (int i = 0; i < foundVertsCount; i++)
		{
			for (int j = 0; j < triangles.Length; j += 3)
			{
				if (triangles[j] == foundVerts[i] || triangles[j] == foundVerts[i + 1] || triangles[j] == foundVerts[i + 2])
				{
					if (!dictionary.ContainsKey(j))
					{
						dictionary.Add(j, 0);
					}
					break;
				}
			}
		}
		List<Vector3> list = new List<Vector3>(vertices);
		List<int> list2 = new List<int>(triangles);
		int count = vertices.Length;
		bool flag = true;
		// Keeps DynStartIndex within range of a mesh that may have shrunk.
		if (DynStartIndex >= triangles.Length)
		{
			DynStartIndex = 0;
		}
		flag = false;
		for (int k = 0; k < triangles.Length; k += 3)
		{
			if (!dictionary.ContainsKey(k))
			{
				continue;
			}
			Vector3 vector = vertices[triangles[k]];
			Vector3 vector2 = vertices[triangles[k + 1]];
			Vector3 vector3 = vertices[triangles[k + 2]];
			bool flag2 = false;
			int num2 = 0;
			int num3 = 0;
			int num4 = 0;
			float num5 = Vector3.Distance(vector, vector2);
			float num6 = Vector3.Distance(vector2, vector3);
			float num7 = Vector3.Distance(vector3, vector);
			Vector3 vector4 = Vector3.zero;
			// An edge is split only if it is at least twice avrageEdgeLength and is the longest of
			// the three sides.
			if (num5 >= avrageEdgeLength * 2f && num5 > num6 && num5 > num7)
			{
				num2 = k;
				num3 = k + 1;
				num4 = k + 2;
				flag2 = true;
				vector4 = Vector3.Lerp(vector, vector2, 0.5f);
			}
			else if (num6 >= avrageEdgeLength * 2f && num6 > num5 && num6 > num7)
			{
				num2 = k + 1;
				num3 = k + 2;
				num4 = k;
				flag2 = true;
				vector4 = Vector3.Lerp(vector2, vector3, 0.5f);
			}
			else if (num7 >= avrageEdgeLength * 2f)
			{
				num2 = k + 2;
				num3 = k;
				num4 = k + 1;
				flag2 = true;
				vector4 = Vector3.Lerp(vector3, vector, 0.5f);
			}
			if (!flag2)
			{
				continue;
			}
			int num8 = k;
			int num9 = -1;
			// Looks for the neighbouring triangle that shares the long edge in either winding.
			// Both triangles are then replaced by four that meet at the new midpoint vertex.
			for (int l = 0; l < triangles.Length; l += 3)
			{
				if (l == num2)
				{
					continue;
				}
				if (triangles[num2] == triangles[l] && triangles[num3] == triangles[l + 1])
				{
					num9 = l;
					list2.Add(triangles[num2]);
					list2.Add(count);
					list2.Add(triangles[num4]);
					list2.Add(count);
					list2.Add(triangles[num3]);
					list2.Add(triangles[num4]);
					list2.Add(triangles[l + 2]);
					list2.Add(count);
					list2.Add(triangles[l]);
					list2.Add(count);
					list2.Add(triangles[l + 2]);
					list2.Add(triangles[l + 1]);
				}
				else if (triangles[num2] == triangles[l + 1] && triangles[num3] == triangles[l])
				{
					num9 = l;
					list2.Add(triangles[num2]);
					list2.Add(count);
					list2.Add(triangles[num4]);
					list2.Add(count);
					list2.Add(triangles[num3]);
					list2.Add(triangles[num4]);
					list2.Add(triangles[l + 2]);
					list2.Add(count);
					list2.Add(triangles[l + 1]);
					list2.Add(count);
					list2.Add(triangles[l + 2]);
					list2.Add(triangles[l]);
				}
				else if (triangles[num2] == triangles[l] && triangles[num3] == triangles[l + 2])
				{
					num9 = l;
					list2.Add(triangles[num2]);
					list2.Add(count);
					list2.Add(triangles[num4]);
					list2.Add(count);
					list2.Add(triangles[num3]);
					list2.Add(triangles[num4]);
					list2.Add(triangles[l + 1]);
					list2.Add(count);
					list2.Add(triangles[l]);
					list2.Add(count);
					list2.Add(triangles[l + 1]);
					list2.Add(triangles[l + 2]);
				}
				if (num9 > -1)
				{
					break;
				}
			}
			if (num9 > -1)
			{
				if (!ex.ContainsKey(num8))
				{
					ex.Add(num8, 0);
				}
				if (!ex.ContainsKey(num9))
				{
					ex.Add(num9, 0);
				}
				// The higher triangle range is removed first, so the lower index stays correct;
				// num shifts the positions by earlier edits.
				if (num8 < num9)
				{
					list2.RemoveRange(num + num9, 3);
					list2.RemoveRange(num + num8, 3);
				}
				else
				{
					list2.RemoveRange(num + num8, 3);
					list2.RemoveRange(num + num9, 3);
				}
				num++;
				count++;
				list.Add(vector4);
				flag = true;
				DynStartIndex = k;
				// Only one edge is split on each call, so the mesh grows slowly over frames.
				break;
			}
			flag = false;
		}
		if (flag)
		{
			Mesh mesh2 = objectsManager.currentSculpter.GetComponent<MeshFilter>().mesh;
			mesh2.Clear(keepVertexLayout: false);
			mesh2.SetVertices(list);
			mesh2.SetTriangles(list2.ToArray(), 0);
			mesh2.RecalculateNormals();
			setCurrentObject();
		}
		else
		{
			DynStartIndex = 0;
		}
	}

	private void Update()
	{
		// Once a cancel has happened, input is ignored until the mouse or finger is released, so
		// the same touch cannot begin a new stroke.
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
			// A second finger or Space rolls the object back to the last saved undo state, for
			// vertices or colours depending on the mode.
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
		// Commits the stroke only after every queued stroke has been applied and the pointer has
		// been released; this recalculates the collider and saves an undo step.
		if (strokes.Count == 0 && wasSculpting && !jobOn && (UnityEngine.Object)mesh != null && !Input.GetMouseButton(0))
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
					GameObject[] array = brushTracks;
					foreach (GameObject gameObject in array)
					{
						gameObject.SetActive(false);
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
			// For plain strokes, moves under 2 pixels are skipped so that a still finger does not
			// stack more and more dabs.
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
			bool flag = false;
			if (Preferences.stylusOnlyMode && Input.touchCount > 0)
			{
				flag = ((Inputs.Touches[0].type == Inputs.Touch.Type.finger) ? true : false);
			}
			if (selectedSymmetry > -1)
			{
				Hits = new RaycastHit[2];
			}
			else
			{
				Hits = new RaycastHit[1];
			}
			bool isOn = radialTog.isOn;
			int num = radialList.selctedIndex + 2;
			if (isOn)
			{
				Hits = new RaycastHit[num];
			}
			Ray ray = mainCam.ScreenPointToRay(sculptPosition);
			// Sculpting is blocked while navigating, with several touches, when the press started
			// over UI, or when the ray misses and no drag is in progress.
			bool flag4 = Navigation.isRotating || Navigation.isNav || Navigation.dis.NavMode || Input.touchCount > 1 || Navigation.isMoving || wasOverUI || !Input.GetMouseButton(0) || (!Physics.Raycast(ray, out Hits[0], 1000f, sculptMask) && !moving);
			if (!flag4 && flag)
			{
				flag4 = true;
			}
			if (!flag4 && lazyTouch && (!sculptToolsSelection.currentTool.firstVerts || Mode.CurrentMode == Mode.modes.vertexpaint))
			{
				if (Input.GetMouseButtonDown(0))
				{
					oldSculptPoint = Hits[0].point;
				}
				// The lazy step is parsed from the input field text; text that is not a number
				// throws here.
				float num2 = float.Parse(lazySteps.value);
				if (Vector3.Distance(oldSculptPoint, Hits[0].point) >= num2)
				{
					// The hit point is clamped to lazySteps from the last point and then ray-cast
					// again so that it sits on the surface. Moves shorter than that step do not
					// sculpt at all.
					Hits[0].point = oldSculptPoint + Vector3.ClampMagnitude(Hits[0].point - oldSculptPoint, num2);
					if (!Physics.Raycast(mainCam.transform.position, Hits[0].point - mainCam.transform.position, out Hits[0], 1000f, sculptMask))
					{
						flag4 = true;
					}
					if (!flag4)
					{
						Vector3 vector = mainCam.WorldToScreenPoint(oldSculptPoint) / uiCanvas.dis.scaleFactor;
						Vector3 vector2 = mainCam.WorldToScreenPoint(Hits[0].point) / uiCanvas.dis.scaleFactor;
						Vector3 vector3 = Inputs.positon / uiCanvas.dis.scaleFactor;
						Vector2[] points = new Vector2[3]
						{
							vector,
							vector2,
							vector3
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
					flag4 = true;
				}
			}
			if (Hits[0].collider != null)
			{
				hitsCount++;
			}
			if (flag4)
			{
				Sculpting = false;
				if (Preferences.showBrush)
				{
					for (int i = 0; i < brushTracks.Length; i++)
					{
						if (brushTracks[i].activeInHierarchy)
						{
							brushTracks[i].SetActive(value: false);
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
			Vector3[] array2 = new Vector3[3]
			{
				Vector3.right,
				Vector3.up,
				Vector3.forward
			};
			if (selectedSymmetry > -1)
			{
				if (!isOn)
				{
					Vector3 vector4 = hitTransform.rotation * array2[selectedSymmetry];
					Vector3 vector5 = Hits[0].point - hitTransform.position;
					// isOn is always false inside this branch, so the mirror path uses Reflect
					// every time.
					vector5 = ((!isOn) ? Vector3.Reflect(vector5, vector4) : (Quaternion.Euler(array2[selectedSymmetry] * 180f) * vector5));
					vector5 += hitTransform.position;
					Vector3 direction = ((!isOn) ? Vector3.Reflect(ray.direction, vector4) : (Quaternion.Euler(array2[selectedSymmetry] * 180f) * ray.direction));
					// The mirrored ray starts 50 units back so that it hits the surface from
					// outside.
					vector5 += -direction.normalized * 50f;
					if (Physics.Raycast(vector5, direction, out Hits[1], 1000f, sculptMask))
					{
					}
				}
				else
				{
					int num3 = 1;
					for (int j = 1; j < num; j++)
					{
						Vector3 vector6 = Hits[0].point - hitTransform.position;
						// The copies are spread evenly: 7 copies give 51.43° steps.
						float angle = 360f / (float)num * (float)j;
						vector6 = Quaternion.Euler(array2[selectedSymmetry] * angle) * vector6;
						vector6 += hitTransform.position;
						Vector3 vector7 = Quaternion.Euler(array2[selectedSymmetry] * angle) * ray.direction;
						vector6 += -vector7.normalized * 50f;
						if (Physics.Raycast(vector6, vector7, out Hits[num3], 1000f, sculptMask))
						{
							num3++;
						}
					}
				}
			}
			// While a move stroke is being dragged, the brush positions stay fixed at the first
			// hit.
			if (!Input.GetMouseButton(0) || !moving)
			{
				HitsCount = 0;
				brushWorldCords = new Sculpter.BrushWorldCords[Hits.Length];
				if (dirs == null || dirs.Length < Hits.Length)
				{
					dirs = new Vector3[Hits.Length];
				}
				for (int k = 0; k < Hits.Length; k++)
				{
					brushWorldCords[k] = new Sculpter.BrushWorldCords();
					if (!(Hits[k].collider != null))
					{
						continue;
					}
					HitsCount++;
					dirs[k] = Hits[k].normal;
					if (Preferences.showBrush && k < brushTracks.Length)
					{
						brushTracks[k].transform.position = mainCam.WorldToScreenPoint(Hits[k].point);
						brushTracks[k].transform.forward = Quaternion.Inverse(mainCam.transform.rotation) * -dirs[k];
						if (!isOn || k == 0)
						{
							brushTracks[k].SetActive(Hits[k].collider != null);
						}
					}
					brushWorldCords[k] = new Sculpter.BrushWorldCords();
					brushWorldCords[k].pos = Hits[k].point;
					brushWorldCords[k].forward = -dirs[k];
					brushWorldCords[k].rot = Quaternion.LookRotation(-dirs[k]);
				}
			}
			if (Preferences.showBrush && (sculptToolsSelection.selectedToolIndex == 5 || sculptToolsSelection.selectedToolIndex == 6) && firstHit.Length > 1 && Mode.CurrentMode != Mode.modes.vertexpaint)
			{
				brushTracks[0].transform.forward = cam.transform.InverseTransformDirection(firstHit[0].normal);
			}
			bool flag5 = false;
			// The first hits are recorded once per stroke. The snake hook style tool (index 5)
			// moves its anchor into the surface by the strength value.
			if (!firstHitOn && hitsCount > 0)
			{
				Debug.Log("firsthit");
				lastStroke.Clear();
				flag5 = true;
				firstHitOn = true;
				firstHit = new Sculpter.FH[HitsCount];
				for (int l = 0; l < HitsCount; l++)
				{
					if (!(Hits[l].collider == null))
					{
						firstHit[l] = new Sculpter.FH(Hits[l].point, hitTransform.InverseTransformPoint(Hits[l].point), Hits[l].normal, Hits[l].triangleIndex, brushWorldCords[l].rot);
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
				Vector3[] array3 = new Vector3[brushWorldCords.Length];
				for (int m = 0; m < brushWorldCords.Length; m++)
				{
					array3[m] = brushWorldCords[m].pos;
				}
				// Each stroke takes the previous sample's positions as its last position, and its
				// own positions when it is the first sample.
				strokes.Insert(0, new Sculpter.stroke(Hits, firstHit, HitsCount, brushWorldCords, flag5, pressure, (lastStroke.Count <= 0) ? array3 : lastStroke[0].brushPosition));
				lastStroke.Insert(0, new Sculpter.stroke(Hits, firstHit, HitsCount, brushWorldCords, flag5, pressure, new Vector3[0]));
				flag5 = false;
				oldSculptPOs = Inputs.positon;
				frameCount = 0;
			}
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

	public void repeatLastStroke()
	{
		// The saved samples are queued again so that Update plays them through the normal sculpt
		// pipeline.
		strokes = new List<Sculpter.stroke>(lastStroke);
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

	public void updateMesh(Mesh mesh, MeshCollider meshCollider, Vector3[] verts = null, bool update = false)
	{
		// Does nothing until Update has set currentSculpter.
		if (!currentSculpter)
		{
			return;
		}
		if ((UnityEngine.Object)mesh == null)
		{
			mesh = currentSculpter.GetComponent<MeshFilter>().sharedMesh;
		}
		// Normals are recalculated only when new positions are given; collider and bounds updates
		// are left for the update flag, which is the costly part.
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
    [System.Serializable]
	public class stroke
	{
		public RaycastHit[] hits;

		public Sculpter.FH[] firstHits;

		public int hitsCount;

		public Vector3[] brushPosition;

		public Vector3[] brushForward;

		public Quaternion[] brushRotation;

		public Vector3[] lastbrushPosition;

		public bool first;

		public float pressure;

		public stroke(RaycastHit[] h, Sculpter.FH[] fh, int hc, Sculpter.BrushWorldCords[] brushWorldCords, bool first_, float pressure_, Vector3[] lastbrushPosition_)
		{
			hits = (RaycastHit[])h.Clone();
			firstHits = (Sculpter.FH[])fh.Clone();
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

	public class BrushWorldCords
	{
		public Vector3 pos;

		public Vector3 forward;

		public Quaternion rot;
	}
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

	[Serializable]
	public class Vect2array
	{
		public Vector2[] Vect = new Vector2[0];
	}
}
