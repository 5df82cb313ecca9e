/*
 * Runs the mesh panel for the selected sculpt object. Its transform is shown in three Input3
 * fields, and edits are written back both to the scene transform and to the matching entry in
 * ObjectsManager.objects, followed by an undo step. Other operations rewrite the current mesh's
 * vertex colors: RGB holds paint and alpha holds the mask, where createMeshFromMask treats alpha
 * under 0.5 as masked. Foldable sections found under contentHolder at Start are kept in subsList
 * and toggled by fold. Most methods read ObjectsManager.currentSculpter and currentSculpterIndex,
 * so they expect an object to be selected.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class MeshManager : MonoBehaviour
{

	/// <summary>
	/// Set in the constructor, so it points at the most recently constructed MeshManager before its
	/// Start runs.
	/// </summary>
	public static MeshManager instance;
	public GameObject contentHolder;
	public Vector2 subFoldedSize;
	/// <summary>
	/// The position, scale and rotation fields each hold x, y and z values; updateTransformInput
	/// fills them from the selected transform.
	/// </summary>
	public Input3 positionInput;
	public Input3 scaleInput;
	public Input3 rotationInput;
	public Sculpter Sculpter;
	public ObjectsManager ObjectsManager;
	public GameObject meshMenu;
	public Camera camera;
	public Material sculptMat;
	public GameObject waitingScreen;
	public ComputeShader computeShader;

	/// <summary>
	/// Only RunShader reads or writes this buffer and the kernel index below.
	/// </summary>
	ComputeBuffer outputbuffer;
	int _Kernal;

	/// <summary>
	/// Hides the menu, then turns each direct child of contentHolder whose name starts with "Sub"
	/// into a Sub entry. The entry keeps the child's expanded sizeDelta so fold can restore it.
	/// </summary>
	void Start()
	{
		meshMenu.SetActive(false);

		subsList = new List<Sub>();

		// count starts at -1, so after each Add it equals the index of the entry just added.
		int count = -1;
		for (int i = 0; i < contentHolder.transform.childCount; i++)
		{
			var child = contentHolder.transform.GetChild(i).gameObject;
			if (child.name.StartsWith("Sub"))
			{
				count++;
				subsList.Add(new Sub());

				subsList[count].holder = child;
				subsList[count].size = child.GetComponent<RectTransform>().sizeDelta;
				// Expects child 0 of each section to carry the Button, and child 1 of that button
				// to be the arrow icon.
				subsList[count].button = child.transform.GetChild(0).GetComponent<Button>();
				subsList[count].icon = subsList[count].button.transform.GetChild(1).gameObject;

				// The listener captures idx, a fresh copy per section; capturing count would give
				// every button the last section's index.
				int idx = count;
				subsList[count].button.onClick.AddListener(() =>
				{
					fold(idx);
				});

			}
		}
	}


	public MeshManager()
	{
		instance = this;
	}

	public static bool threadDone = true;

	/// <summary>
	/// With no object selected, the menu is closed and nothing else happens; otherwise the input
	/// fields are refreshed.
	/// </summary>
	public void setCurrentObject()

	{
		if (meshMenu.activeInHierarchy && ObjectsManager.currentSculpter == null)
		{
			meshMenu.SetActive(false);

		}

		if (ObjectsManager.currentSculpter == null)
		{
			return;
		}

		updateTransformInput();

	}
	/// <summary>
	/// The Unity object test also treats a destroyed object as none. eulerAngles reports angles in
	/// 0..360, so a rotation entered as -90 reads back as 270.
	/// </summary>
	public void updateTransformInput()
	{
		if (!ObjectsManager.currentSculpter)
		{
			return;
		}
		var pos = ObjectsManager.currentSculpter.transform.position;
		var scale = ObjectsManager.currentSculpter.transform.localScale;
		var rotation = ObjectsManager.currentSculpter.transform.eulerAngles;

		positionInput.setValues(pos.x, pos.y, pos.z);
		scaleInput.setValues(scale.x, scale.y, scale.z);
		rotationInput.setValues(rotation.x, rotation.y, rotation.z);
	}

	/// <summary>
	/// Updates the scene transform and the stored Position together so both agree before saveState
	/// records the change.
	/// </summary>
	public void updatePos(float value1, float value2, float value3)
	{
		var pos = new Vector3(value1, value2, value3);
		ObjectsManager.currentSculpter.transform.position = pos;
		ObjectsManager.objects[ObjectsManager.currentSculpterIndex].Position = pos;
		saveState();
	}

	/// <summary>
	/// Negative components become positive, so (-2, 1, 1) becomes (2, 1, 1). The field is then
	/// rewritten so the UI shows the corrected value.
	/// </summary>
	public void updateScale(float value1, float value2, float value3)
	{
		Vector3 scale = new Vector3(value1, value2, value3);
		scale.x = Mathf.Abs(scale.x);
		scale.y = Mathf.Abs(scale.y);
		scale.z = Mathf.Abs(scale.z);

		scaleInput.setValues(scale.x, scale.y, scale.z);

		ObjectsManager.currentSculpter.transform.localScale = scale;
		ObjectsManager.objects[ObjectsManager.currentSculpterIndex].Scale = scale;
		saveState();
	}

	public void updateRotation(float value1, float value2, float value3)
	{

		var rot = new Vector3(value1, value2, value3);
		// Resetting to zero first makes the typed angles an absolute rotation rather than one
		// added to the current orientation.
		ObjectsManager.currentSculpter.transform.eulerAngles = Vector3.zero;
		ObjectsManager.currentSculpter.transform.Rotate(rot);

		// Stores the typed vector as given, not the transform's normalized eulerAngles.
		ObjectsManager.objects[ObjectsManager.currentSculpterIndex].Rotation = rot;
		saveState();
	}

	/// <summary>
	/// Runs after every transform edit: records mesh data, adds an undo step, turns the object off
	/// and on again, then updates the ground.
	/// </summary>
	void saveState()
	{
		ObjectsManager.objects[ObjectsManager.currentSculpterIndex].newMeshData(0);
		ObjectsManager.undoRedo(0);
		ObjectsManager.currentSculpter.SetActive(false);
		ObjectsManager.currentSculpter.SetActive(true);
		ObjectsManager.updateGround();
	}

	/// <summary>
	/// One collapsible UI section. size is its expanded size captured at Start, and folded tracks
	/// its current state.
	/// </summary>
	class Sub
	{
		public GameObject holder;
		public Button button;
		public GameObject icon;
		public Vector2 size;
		public bool folded;
	}

	List<Sub> subsList = new List<Sub>();
	/// <summary>
	/// Scaling the icon by -1 on y turns the arrow upside down while its section is folded.
	/// </summary>
	Vector3 iconFliped = new Vector3(1, -1, 1);

	/// <summary>
	/// Toggles section index between subFoldedSize and its stored size, flipping its icon. With
	/// foldAll, every other section is forced folded. For example, fold(2, true) with four sections
	/// toggles section 2 and folds sections 0, 1 and 3.
	/// </summary>
	void fold(int index, bool foldAll = false)
	{
		for (int i = 0; i < subsList.Count; i++)
		{
			if (i == index)
			{
				subsList[index].folded = !subsList[index].folded;
				subsList[i].holder.GetComponent<RectTransform>().sizeDelta = (subsList[index].folded ? subFoldedSize : subsList[i].size);
				subsList[i].icon.transform.localScale = (subsList[index].folded ? iconFliped : Vector3.one);
			}
			else if (foldAll)
			{
				subsList[i].holder.GetComponent<RectTransform>().sizeDelta = subFoldedSize;
				subsList[i].folded = true;
				subsList[i].icon.transform.localScale = iconFliped;
			}
		}
	}

	/// <summary>
	/// Inverts each vertex's mask alpha, so 0.2 becomes 0.8 and masked areas swap with unmasked
	/// ones. A mesh without colors gives an empty array and nothing changes.
	/// </summary>
	public void flipMask()
	{
		var mesh = ObjectsManager.currentSculpter.GetComponent<MeshFilter>().mesh;
		var colors = mesh.colors;

		for (int i = 0; i < colors.Length; i++)
		{
			colors[i].a = 1 - colors[i].a;
		}

		mesh.colors = colors;
		ObjectsManager.objects[ObjectsManager.currentSculpterIndex].newMeshData(0);
		Sculpter.maskOpsPanel.SetActive(false);
	}

	/// <summary>
	/// Gives every vertex the paint color but keeps its own alpha, so the mask survives the fill.
	/// </summary>
	public void fillcolor()
	{
		var mesh = ObjectsManager.currentSculpter.GetComponent<MeshFilter>().mesh;
		var colors = mesh.colors;
		var color = Sculpter.paintColor.Color;

		for (int i = 0; i < colors.Length; i++)
		{
			color.a = colors[i].a;
			colors[i] = color;
		}

		mesh.colors = colors;
		ObjectsManager.objects[ObjectsManager.currentSculpterIndex].newMeshData(0);
	}

	/// <summary>
	/// Same as fillcolor with white, again keeping each vertex's alpha so the mask is unchanged.
	/// </summary>
	public void clearcolor()
	{
		var mesh = ObjectsManager.currentSculpter.GetComponent<MeshFilter>().mesh;
		var colors = mesh.colors;
		var clearColor = Color.white;

		for (int i = 0; i < colors.Length; i++)
		{
			clearColor.a = colors[i].a;
			colors[i] = clearColor;
		}

		mesh.colors = colors;
		ObjectsManager.objects[ObjectsManager.currentSculpterIndex].newMeshData(0);
	}


	/// <summary>
	/// Sets every alpha to 1, which leaves no vertex masked. newMeshData is recorded only when
	/// register is true.
	/// </summary>
	public void clearMask(bool register = false)
	{
		var mesh = ObjectsManager.currentSculpter.GetComponent<MeshFilter>().mesh;
		var colors = mesh.colors;

		for (int i = 0; i < colors.Length; i++)
		{
			colors[i].a = 1;
		}

		mesh.colors = colors;
		if (register)
		{
			ObjectsManager.objects[ObjectsManager.currentSculpterIndex].newMeshData(0);
		}
		Sculpter.maskOpsPanel.SetActive(false);
	}

	/// <summary>
	/// Copies the triangles whose three corners are masked (alpha under 0.5) into a new object
	/// placed like the current one; the copy starts unmasked.
	/// </summary>
	public void createMeshFromMask()
	{
		var mesh = ObjectsManager.currentSculpter.GetComponent<MeshFilter>().mesh;
		var vertices = mesh.vertices;
		var normals = mesh.normals;
		var colors = mesh.colors;
		var triangles = mesh.triangles;
		// Maps an old vertex index to its new index so shared corners are copied once. Two masked
		// triangles sharing an edge give 4 new vertices, not 6.
		var map = new Dictionary<int, int>();
		var newVertices = new List<Vector3>();
		var newNormals = new List<Vector3>();
		var newColors = new List<Color>();
		var newTriangles = new List<int>();

		for (int i = 0; i < triangles.Length; i += 3)
		{
			// One corner at 0.5 or above is enough to leave out the whole triangle.
			if (colors[triangles[i]].a >= 0.5f || colors[triangles[i + 1]].a >= 0.5f || colors[triangles[i + 2]].a >= 0.5f)
				continue;
			for (int k = 0; k < 3; k++)
			{
				int z = triangles[i + k];
				if (!map.ContainsKey(z))
				{
					map[z] = newVertices.Count;
					newVertices.Add(vertices[z]);
					newNormals.Add(normals[z]);
					var color = colors[z];
					color.a = 1;
					newColors.Add(color);
				}
				newTriangles.Add(map[z]);
			}
		}

		// With no masked triangle, an alert is shown and no object is created.
		if (newTriangles.Count == 0)
		{
			popMessage.show("Nothing is masked", popMessage.type.alert);
			return;
		}
		var newMesh = new Mesh();
		newMesh.setIndex();
		newMesh.vertices = newVertices.ToArray();
		newMesh.normals = newNormals.ToArray();
		newMesh.colors = newColors.ToArray();
		newMesh.triangles = newTriangles.ToArray();
		Sculpter.maskOpsPanel.SetActive(false);
		ObjectsManager.objectFromMesh(newMesh);
	}

	/// <summary>
	/// Sets the _hideMask shader value to 1 or 0 on every object's material, not just the selected
	/// one.
	/// </summary>
	public void hideMask(bool on)
	{
		for (int i = 0; i < ObjectsManager.objects.Count; i++)
		{
			ObjectsManager.objects[i].mat.SetFloat("_hideMask", on ? 1 : 0);
		}
	}

	/// <summary>
	/// axes 0, 1 and 2 negate x, y or z in the mesh's local space; for example, axes 1 gives the
	/// factor (1, -1, 1). Any other value leaves the factor at (1, 1, 1), so only the normals are
	/// recalculated.
	/// </summary>
	public void flipMesh(int axes)
	{
		var flip = new Vector3(axes == 0 ? -1 : 1, axes == 1 ? -1 : 1, axes == 2 ? -1 : 1);
		var obj = ObjectsManager.objects[ObjectsManager.currentSculpterIndex];
		var mesh = obj.go.gameObject.GetComponent<MeshFilter>().mesh;
		var vertices = mesh.vertices;

		for (int i = 0; i < vertices.Length; i++)
		{
			vertices[i] = Vector3.Scale(vertices[i], flip);
		}

		mesh.vertices = vertices;
		// Negating one axis turns the surface inside out; reversing the winding keeps it facing out.
		if (flip.x * flip.y * flip.z < 0)
		{
			var triangles = mesh.triangles;
			// Reversing the whole index array turns each triple (a, b, c) into (c, b, a) while
			// keeping it one triangle, because the length is a multiple of three.
			Array.Reverse(triangles);
			mesh.triangles = triangles;
		}
		// Normals are rebuilt from the new positions and winding.
		mesh.RecalculateNormals();
		ObjectsManager.updateGround();
		obj.newMeshData(0);
		Sculpter.setCurrentObject();
	}

	public void showMeshMenu()
	{
		Manager.setMenu(0);
		if (ObjectsManager.currentSculpter == null)
		{
			meshMenu.SetActive(false);
		}
	}

	/// <summary>
	/// Layer 11 is where Mirror places its copies. Turning solo on XORs that bit in the culling
	/// mask; turning it off sets the bit so the layer is drawn.
	/// </summary>
	public void soloView(bool on)
	{
		if (on)
		{
			camera.cullingMask ^= 1 << 11;
			return;
		}
		camera.cullingMask |= 1 << 11;
	}

	public void subdevideMesh()
	{
		ObjectsManager.subdevideMesh(ObjectsManager.currentSculpterIndex);
	}

	/// <summary>
	/// Gives each vertex a random opaque color and walks the triangles listed for it in nears.
	/// Every corner whose normal is within 5 degrees of that vertex's normal takes the color. Later
	/// vertices overwrite earlier colors, and only colors are written back.
	/// </summary>
	public void remesh()
	{
		var obj = ObjectsManager.objects[ObjectsManager.currentSculpterIndex];
		var mesh = obj.go.GetComponent<MeshFilter>().mesh;
		var vertices = mesh.vertices;
		var normals = mesh.normals;
		var triangles = mesh.triangles;
		var colors = mesh.colors;
		var nears = obj.nears_;

		for (int i = 0; i < vertices.Length; i++)
		{
			var groupColor = new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), 1);

			for (int j = 0; j < nears.count[i]; j++)
			{
				for (int k = 0; k < 3; k++)
				{
					// indexs holds a triangle's start offset into triangles, so adding k reaches
					// each of its three corners.
					int other = triangles[nears.indexs[i, j] + k];
					if (Vector3.Angle(normals[i], normals[other]) < 5)
					{
						colors[other] = groupColor;
					}
				}
			}
		}

		mesh.colors = colors;
	}

	/// <summary>
	/// Delegates the reset to ObjectsManager, then reloads the fields so they show the new
	/// transform.
	/// </summary>
	public void resetTransform(int op)
	{
		ObjectsManager.resetObject(op, ObjectsManager.currentSculpterIndex);
		updateTransformInput();
	}


	/// <summary>
	/// Returns early on hardware without compute support. Stride 12 is three 4-byte floats per
	/// Vector3. The dispatch launches 200 thread groups of CSMain, reads the buffer back and
	/// disposes it.
	/// </summary>
	private void RunShader()
	{
		Debug.Log("supportsComputeShaders: " + (SystemInfo.supportsComputeShaders ? "yes" : "no"));
		if (SystemInfo.supportsComputeShaders == false)
			return;

		_Kernal = computeShader.FindKernel("CSMain");

		var datag = new Vector3[200];
		datag[0] = Vector3.zero;

		Debug.Log($"data_a: " + datag[0]);

		outputbuffer = new ComputeBuffer(datag.Length, 12);
		outputbuffer.SetData(datag);

		computeShader.SetBuffer(_Kernal, "output", outputbuffer);

		computeShader.Dispatch(_Kernal, datag.Length, 1, 1);

		var data = new Vector3[200];
		Debug.Log("data_a: " + data[0]);
		outputbuffer.GetData(data);
		outputbuffer.Dispose();
	}


	/// <summary>
	/// Waits one frame, shows the waiting screen and waits another frame so it is drawn before
	/// RunShader blocks, then hides it.
	/// </summary>
	IEnumerator checkCore()
	{
		yield return 0;

		waitingScreen.SetActive(true);
		yield return 0;

		RunShader();
		waitingScreen.SetActive(false);
		yield return 0;
	}

	private void union()
	{
	}
}
