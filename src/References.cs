/*
 * Manages three reference images, each shown on a pair of scene planes, and the UI panel that
 * edits them. The flat references array holds two texture slots per reference (slot ref*2 for the
 * first plane, ref*2+1 for the second), the same indexing used by referencePlanes. setUp copies
 * those textures into each Ref and its two materials and reapplies scale, position and visibility,
 * while setRef copies the selected Ref's values into the UI widgets. Loading runs LoadRef, then
 * the file dialog's callback setRefImage, then setUp and setRef. Start must run first, because it
 * creates the Ref objects through setUp and records the planes' starting positions.
 */
using UnityEngine;
using UnityEngine.UI;

public class References : MonoBehaviour
{
	/// <summary>
	/// State for one reference: the fields without a 2 belong to its first plane and the fields
	/// with a 2 belong to its second plane; width, height and offset are shared by both planes.
	/// </summary>
	public class Ref
	{
		public Texture2D image;
		public Texture2D image2;
		public string path;
		public string path2;
		public float width;

		public float height;
		public Material mat;
		public Material mat2;
		public bool active = true;
		public bool active2 = true;
		public Vector2 offset;
		public Vector3 defaultScale;
		public Vector3 defaultScale2;
	}

	public int index_;
	public Texture2D[] references;
	public Texture2D noRef;
	public Dropdown selection;
	public Button refDisplay;
	public Button refDisplay2;
	public InputField widthField;
	public InputField heightField;
	public InputField offsetXField;
	public InputField offsetYField;
	public Ref[] refs;
	public Shader backShader;
	public Shader frontShader;
	public Dropdown renderMode;
	/// <summary>
	/// Starting world positions of the six planes, taken in Start before any offset is applied;
	/// every offset is added to these values.
	/// </summary>
	private Vector3[] refsPoses;
	public myToggle enableTog;
	public myToggle enableTog2;
	public Button removeBtn;
	public Button removeBtn2;
	public GameObject ReferencesHolder;
	public GameObject refsMenu;
	public int currentRefIndex;
	public Material refMat;
	public GameObject[] referencePlanes;

	/// <summary>
	/// index is 0 or 1, choosing which plane of the current reference gets the image; it is kept in
	/// index_ because the callback only receives the path.
	/// </summary>
	public void LoadRef(int index)
	{
		index_ = index;

		FileManager.instance.getPath
		(
			"Select an image reference",
			setRefImage, "", false, ".jpg,.jpeg,.png", false, false, "Save"
		);
	}

	public void setRefImage(string path)
	{
		if
		(
			path == ""
			|| path == "null"
		)
		{
			return;
		}

		// Texture2D.LoadImage resizes the 2x2 placeholder to the decoded image's dimensions.
		byte[]
			fileData = System.IO.File.ReadAllBytes(path);
		Texture2D
			tex = new Texture2D(2, 2);
		tex.LoadImage(fileData);

		// Only the texture array is written here; setUp copies it into the Ref and its materials.
		// A texture already in the slot is released first.
		if (references[currentRefIndex * 2 + index_])
			Destroy(references[currentRefIndex * 2 + index_]);
		// For example, with currentRefIndex 1 and index_ 1 the texture goes into slot 3, the
		// second plane of the middle reference.
		references[currentRefIndex * 2 + index_] = tex;
		if (index_ == 0)
		{
			refs[currentRefIndex].path = path;
		}
		else
		{
			refs[currentRefIndex].path2 = path;
		}

		setUp();
		setRef(currentRefIndex);
	}

	/// <summary>
	/// Destroys every loaded texture and resets all three references to width 1, height 1, zero
	/// offset, both planes enabled and no image, then rebuilds the scene and the panel from that
	/// state.
	/// </summary>
	public void allClear()
	{
		foreach (Texture2D tex in references)
		{
			if (tex != null)
			{
				Destroy(tex);
			}
		}
		// A fresh array of the same length leaves every slot null, so the following setUp sees
		// every slot as empty.
		references = new Texture2D[references.Length];

		foreach (Ref rfs in refs)
		{
			rfs.path = "";
			rfs.path2 = "";
			// An empty slot's image is the shared noRef, which stays.
			if (rfs.image != null && rfs.image != noRef)
			{
				Destroy(rfs.image);
			}

			if (rfs.image2 != null && rfs.image2 != noRef)
			{
				Destroy(rfs.image2);
			}

			rfs.width = 1;
			rfs.height = 1;
			rfs.active = true;
			rfs.active2 = true;
			rfs.offset = Vector2.zero;
			rfs.mat.mainTexture = null;
			rfs.mat.SetFloat("_hasRef", 0);
			rfs.mat2.mainTexture = null;
			rfs.mat2.SetFloat("_hasRef", 0);
		}

		setUp();
		setRef(currentRefIndex);
		setUp();
	}

	/// <summary>
	/// The order matters: positions are recorded before setUp moves the planes, refs must be
	/// allocated as nulls so that setUp creates each Ref, and setRef(0) needs those Refs to exist.
	/// </summary>
	void Start()
	{
		// Sized for the six planes, two per reference.
		refsPoses = new Vector3[6];

		for (int i = 0; i < referencePlanes.Length; i++)
		{
			refsPoses[i] = referencePlanes[i].transform.position;
		}

		widthField.onEndEdit.AddListener
		(
			(string a) =>
			{
				updateSize();
			}
		);

		heightField.onEndEdit.AddListener
		(
			(string a) =>
			{
				updateSize();
			}
		);

		offsetXField.onEndEdit.AddListener
		(
			(string a) =>
			{
				updateOffset();
			}
		);

		offsetYField.onEndEdit.AddListener
		(
			(string a) =>
			{
				updateOffset();
			}
		);

		ReferencesHolder.SetActive(false);
		refDisplay.GetComponent<Button>().onClick.AddListener
		(
			() =>
			{
				LoadRef(0);
			}
		);
		refDisplay2.GetComponent<Button>().onClick.AddListener
		(
			() =>
			{
				LoadRef(1);
			}
		);

		// A new array of nulls makes setUp build three new Refs with their own material copies.
		refs = new Ref[3];
		setUp();
		setRef(0);

		selection.onValueChanged.AddListener
		(
			(int a) =>
			{
				setRef(selection.value);
			}
		);

		for (int i = 0; i < 3; i++)
		{
			// Render mode 0 picks backShader with render queue 3001, and any other value picks
			// frontShader with render queue 3005, on all six materials.
			refs[i].mat.shader = (renderMode.value == 0) ? backShader : frontShader;
			refs[i].mat.renderQueue = (renderMode.value == 0) ? 3001 : 3005;
			refs[i].mat2.shader = (renderMode.value == 0) ? backShader : frontShader;
			refs[i].mat2.renderQueue = (renderMode.value == 0) ? 3001 : 3005;
			// These scales are read after setUp has set width 1 and height 1, so they are (-1, 1,
			// -1) for the first plane and (1, 1, -1) for the second.
			refs[i].defaultScale = referencePlanes[i * 2].transform.localScale;
			refs[i].defaultScale2 = referencePlanes[i * 2 + 1].transform.localScale;
		}

		renderMode.onValueChanged.AddListener
		(
			(int a) =>
			{
				for (int i = 0; i < 3; i++)
				{
					refs[i].mat.shader = (renderMode.value == 0) ? backShader : frontShader;
					refs[i].mat.renderQueue = (renderMode.value == 0) ? 3001 : 3005;
					refs[i].mat2.shader = (renderMode.value == 0) ? backShader : frontShader;
					refs[i].mat2.renderQueue = (renderMode.value == 0) ? 3001 : 3005;
				}
			}
		);
	}

	public void enableRef(int index, bool on)
	{
		refs[index].active = on;
		referencePlanes[index * 2].SetActive(on);
	}

	public void enableRef2(int index, bool on)
	{
		refs[index].active2 = on;
		referencePlanes[index * 2 + 1].SetActive(on);
	}

	/// <summary>
	/// Same as enableRef and enableRef2 below, but these act on the selected reference, so they fit
	/// callbacks that pass only a bool.
	/// </summary>
	public void enableRefTog(bool on)
	{
		refs[currentRefIndex].active = on;
		referencePlanes[currentRefIndex * 2].SetActive(on);
	}

	public void enableRefTog2(bool on)
	{
		refs[currentRefIndex].active2 = on;
		referencePlanes[currentRefIndex * 2 + 1].SetActive(on);
	}

	/// <summary>
	/// Clears one plane of the selected reference (index 0 or 1): its path, its texture slot, its
	/// Ref image, and its material, setting _hasRef to 0.
	/// </summary>
	public void remove(int index)
	{
		if (index == 0)
		{
			refs[currentRefIndex].path = "";
		}
		else
		{
			refs[currentRefIndex].path2 = "";
		}

		if (references[currentRefIndex * 2 + index])
		{
			Destroy(references[currentRefIndex * 2 + index]);
		}

		if (index == 0)
		{
			refs[currentRefIndex].image = null;
		}
		else
		{
			refs[currentRefIndex].image2 = null;
		}

		if (index == 0)
		{
			refs[currentRefIndex].mat.mainTexture = null;
			refs[currentRefIndex].mat.SetFloat("_hasRef", 0);
		}
		else
		{
			refs[currentRefIndex].mat2.mainTexture = null;
			refs[currentRefIndex].mat2.SetFloat("_hasRef", 0);
		}

		setRef(currentRefIndex);
	}

	public void setRefOn(bool on)
	{
		ReferencesHolder.SetActive(on);
	}

	/// <summary>
	/// Applies the same opacity to all six materials.
	/// </summary>
	public void chnageOpacity(float value)
	{
		for (int i = 0; i < 3; i++)
		{
			refs[i].mat.SetFloat("_opacityValue", value);
			refs[i].mat2.SetFloat("_opacityValue", value);
		}
	}

	public void showRefsMenu()
	{
		setUp();
		Manager.setMenu(3);
	}

	/// <summary>
	/// Copies one reference's stored values into the panel and makes it the target of later edits;
	/// it does not move or rescale any plane.
	/// </summary>
	public void setRef(int index)
	{
		currentRefIndex = index;
		// After setUp, image holds noRef whenever a slot is empty, and remove leaves it null.
		refDisplay.GetComponent<RawImage>().texture = refs[index].image;
		refDisplay2.GetComponent<RawImage>().texture = refs[index].image2;
		// A dark tint (24, 24, 25) marks an empty slot and white marks a loaded image.
		refDisplay.GetComponent<RawImage>().color = refs[index].image == null || refs[index].image == noRef
			? new Color32(24, 24, 25, 255)
			: new Color32(255, 255, 255, 255);
		refDisplay2.GetComponent<RawImage>().color = refs[index].image2 == null || refs[index].image2 == noRef
			? new Color32(24, 24, 25, 255)
			: new Color32(255, 255, 255, 255);
		widthField.text = refs[index].width.ToString();
		heightField.text = refs[index].height.ToString();
		offsetXField.text = refs[index].offset.x.ToString();
		offsetYField.text = refs[index].offset.y.ToString();

		enableTog.set(refs[index].active);
		enableTog2.set(refs[index].active2);

		removeBtn.interactable = refs[index].image != null && refs[index].image != noRef;
		removeBtn2.interactable = refs[index].image2 != null && refs[index].image2 != noRef;
	}

	/// <summary>
	/// Rebuilds the scene from the references array and the Ref fields for all three references,
	/// creating any missing Ref with two copies of refMat assigned to its planes.
	/// </summary>
	void setUp()
	{
		// Each reference's planes share one _Axes value: 0 for reference 0, 1 for reference 1 and
		// 2 for reference 2.
		int[] axes = new int[] { 0, 0, 1, 1, 2, 2 };
		int[]
			scales = new int[] { -1, 1, -1, 1, -1, 1 };
		for (int i = 0; i < 3; i++)
		{
			int
				first = i * 2,
				second = i * 2 + 1;
			if (refs[i] == null)
			{
				refs[i] = new Ref();
				refs[i].mat = new Material(refMat);
				refs[i].mat2 = new Material(refMat);
				referencePlanes[first].GetComponent<MeshRenderer>().material = refs[i].mat;
				referencePlanes[second].GetComponent<MeshRenderer>().material = refs[i].mat2;
				refs[i].width = 1;
				refs[i].height = 1;
				refs[i].offset = Vector2.zero;
			}

			refs[i].image = references[first] == null ? noRef : references[first];
			refs[i].image2 = references[second] == null ? noRef : references[second];

			referencePlanes[i * 2].transform.localScale =
				new Vector3(refs[i].width * scales[i * 2], 1, -refs[i].height);
			referencePlanes[i * 2 + 1].transform.localScale =
				new Vector3(refs[i].width * scales[i * 2 + 1], 1, -refs[i].height);

			// Each reference maps its 2D offset onto a different world plane: reference 0 uses x
			// and y, reference 1 puts offset.x on z and offset.y on y, and reference 2 puts
			// offset.x on x and offset.y on z.
			if (i == 0)
			{
				referencePlanes[i * 2].transform.position =
					new Vector3(refs[i].offset.x, refs[i].offset.y, 0) + refsPoses[i * 2];
				referencePlanes[i * 2 + 1].transform.position =
					new Vector3(refs[i].offset.x, refs[i].offset.y, 0) + refsPoses[i * 2 + 1];
			}
			else if (i == 1)
			{
				referencePlanes[i * 2].transform.position =
					new Vector3(0, refs[i].offset.y, refs[i].offset.x) + refsPoses[i * 2];
				referencePlanes[i * 2 + 1].transform.position =
					new Vector3(0, refs[i].offset.y, refs[i].offset.x) + refsPoses[i * 2 + 1];
			}
			else
			{
				referencePlanes[i * 2].transform.position =
					new Vector3(refs[i].offset.x, 0, refs[i].offset.y) + refsPoses[i * 2];
				referencePlanes[i * 2 + 1].transform.position =
					new Vector3(refs[i].offset.x, 0, refs[i].offset.y) + refsPoses[i * 2 + 1];
			}

			enableRef(i, refs[i].active);
			enableRef2(i, refs[i].active2);

			refs[i].mat.mainTexture = references[first];
			// _hasRef is 1 only when the slot holds a texture.
			refs[i].mat.SetFloat("_hasRef", references[first] == null ? 0 : 1);
			refs[i].mat.SetFloat("_Axes", axes[first]);
			refs[i].mat2.mainTexture = references[second];
			refs[i].mat2.SetFloat("_hasRef", references[second] == null ? 0 : 1);
			refs[i].mat2.SetFloat("_Axes", axes[second]);
		}
	}

	/// <summary>
	/// Rescales only the selected reference's two planes, using the same sign pattern as setUp;
	/// float.Parse throws on text it cannot parse, such as an empty field.
	/// </summary>
	public void updateSize()
	{
		int
			index = currentRefIndex;
		refs[index].width = float.Parse(widthField.text);
		refs[index].height = float.Parse(heightField.text);
		int[]
			scales = new int[] { -1, 1, -1, 1, -1, 1 };
		referencePlanes[index * 2].transform.localScale =
			new Vector3(refs[index].width * scales[index * 2], 1, -refs[index].height);
		referencePlanes[index * 2 + 1].transform.localScale =
			new Vector3(refs[index].width * scales[index * 2 + 1], 1, -refs[index].height);
	}

	/// <summary>
	/// Moves only the selected reference's planes, using the same per-reference axis mapping as
	/// setUp; for example, reference 1 with offset (0.5, 2) moves both planes by (0, 2, 0.5) from
	/// their start positions.
	/// </summary>
	public void updateOffset()
	{
		int
			index = currentRefIndex;
		refs[index].offset.x = float.Parse(offsetXField.text);
		refs[index].offset.y = float.Parse(offsetYField.text);

		if (currentRefIndex == 0)
		{
			referencePlanes[index * 2].transform.position =
				new Vector3(refs[index].offset.x, refs[index].offset.y, 0) + refsPoses[index * 2];
			referencePlanes[index * 2 + 1].transform.position =
				new Vector3(refs[index].offset.x, refs[index].offset.y, 0) + refsPoses[index * 2 + 1];
		}
		else if (currentRefIndex == 1)
		{
			referencePlanes[index * 2].transform.position =
				new Vector3(0, refs[index].offset.y, refs[index].offset.x) + refsPoses[index * 2];
			referencePlanes[index * 2 + 1].transform.position =
				new Vector3(0, refs[index].offset.y, refs[index].offset.x) + refsPoses[index * 2 + 1];
		}
		else
		{
			referencePlanes[index * 2].transform.position =
				new Vector3(refs[index].offset.x, 0, refs[index].offset.y) + refsPoses[index * 2];
			referencePlanes[index * 2 + 1].transform.position =
				new Vector3(refs[index].offset.x, 0, refs[index].offset.y) + refsPoses[index * 2 + 1];
		}
	}
}
