/*
 * Drives the editor's orbit camera and its render mode. The camera sits under a parent pivot:
 * panning, orbiting, quick-nav touches and the transform inputs move or rotate the parent, while
 * zoom slides the camera along its local z, kept at or below zero. render() toggles render mode,
 * copying the main camera's pose onto RenderCam, drawing one frame into the shared rt and reading
 * it into tex_render. saveRender later passes that frame through hsvRenderMat, may stamp the logo
 * and writes a PNG or JPG, which sharing and uploadRender reuse as a temporary file. The static
 * dis and cam_ expose the instance once Start has run.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;


public class Cam : MonoBehaviour {
	public Vector3[] rotations;
	public float zoomSpeed;
	bool zoomin;
	float zoomSpeed_ = 1;

	/// <summary>
	/// An index at or past the end of rotations picks no preset; it replaces the pivot rotation
	/// with its inverse, flipping the current view.
	/// </summary>
	public void setViewRotaion(int index) {
		if (index >= rotations.Length)
			transform.parent.rotation = Quaternion.Inverse(transform.parent.rotation);
		else
			transform.parent.rotation = Quaternion.Euler(rotations[index]);
	}



	/// <summary>
	/// A nonzero dir restarts the speed multiplier at 4 and starts zoomCor; dir 0 only clears
	/// zoomin, which ends the running loop on its next frame.
	/// </summary>
	public void zoomInOut(int dir) {
		if (dir != 0) {
			zoomin = true;
			zoomSpeed_ = 4;
			StartCoroutine(zoomCor(dir));
		} else
			zoomin = false;
	}

	/// <summary>
	/// The multiplier grows by deltaTime/1.5 each frame and is capped at 10, so from the starting 4
	/// it reaches the cap after about 9 seconds of holding. Clamping z to at most 0 keeps the
	/// camera from passing through the pivot.
	/// </summary>
	IEnumerator zoomCor(float dir) {
		while (zoomin) {
			zoomSpeed_ += Time.deltaTime / 1.5f;
			zoomSpeed_ = Mathf.Min(zoomSpeed_, 10);
			Vector3 pos = transform.localPosition;
			pos.z += zoomSpeed * Time.deltaTime * dir * zoomSpeed_;
			pos.z = Mathf.Min(pos.z, 0);
			transform.localPosition = pos;
			yield return 0;
		}
		yield return null;
	}

	public GizmosManager GizmosManager;
	public static Cam dis;
	Color32[] texcols;
	public Camera cam;
	public static Camera cam_;
	public bool rendering = true;
	public Light light;
	public Camera RenderCam;
	public RawImage RenderImage;
	public RenderTexture mainCam_rt;
	public RawImage renderImage;
	public SpriteRenderer prespectiveLayer;
	public static string currentTempRenderPath;

	bool sharing;
	public void saveRenderNow() {
		StartCoroutine(saveRender(false, Preferences.renderWatermark));
	}

	public void shareRenderNow() {
		sharing = true;
		StartCoroutine(saveRender(true, Preferences.renderWatermark));
	}
	public Texture2D logo;
	public Texture2D logo2;
	ScreenOrientation SO;
	/// <summary>
	/// Needs render mode, because tex_render and rt only exist after renderNow; the early exit
	/// covers the case where rendering is off. The 0.3 second wait lets the waiting screen appear
	/// before the blocking work.
	/// </summary>
	public IEnumerator saveRender(bool temp_ = false, bool waterMark = true) {
		if (!rendering)
			yield break;
		Sculpter.dis.waitingScreen.SetActive(true);
		yield return new WaitForSeconds(0.3f);
		int renderId = PlayerPrefs.GetInt("renderId", 1);
		string path = "";
		if (temp_)
			path = Application.persistentDataPath + FileManager.splitChar;
		else
			path = Preferences.rendersPath;
		if (!Directory.Exists(path))
			Directory.CreateDirectory(path);
		RenderTexture.active = null;
		// The stored frame is copied and blitted through hsvRenderMat into rt so the hue,
		// saturation, brightness and contrast settings apply, then read back into the copy;
		// tex_render itself stays unfiltered, so the effects can be changed and saved again.
		Texture2D myTex2D = new Texture2D(tex_render.width, tex_render.height, tex_render.format, false);
		myTex2D.SetPixels(tex_render.GetPixels());
		myTex2D.Apply();
		Graphics.Blit(myTex2D, rt, hsvRenderMat);
		RenderTexture.active = rt;
		myTex2D.ReadPixels(new Rect(0, 0, myTex2D.width, myTex2D.height), 0, 0);
		myTex2D.Apply();
		// The logo is skipped for transparent renders, which are saved as PNG to keep the alpha
		// channel that JPG would drop.
		if (waterMark && !transparentTog.isOn)
			AddLogo(myTex2D);
		byte[] bytes = transparentTog.isOn ? myTex2D.EncodeToPNG() : myTex2D.EncodeToJPG();
		Destroy(myTex2D);
		string currentProject = Save_Load.getProjectName(Save_Load.currentProject);
		string addProjectName = Save_Load.currentProject == "" ? "untitled_" : currentProject + "_";
		path = path + addProjectName + (temp_ ? "temp_" : "") + "Render_";
		string extension = transparentTog.isOn ? ".png" : ".jpg";
		string savePath;
		// Saved renders count up from the stored renderId and skip names already on disk: with
		// renderId 7 and untitled_Render_00007.jpg present, the file becomes
		// untitled_Render_00008.jpg and 9 is stored for next time. Temporary renders always reuse
		// one name and overwrite it.
		if (!temp_) {
			savePath = path + renderId.ToString("00000") + extension;
			while (File.Exists(savePath)) {
				renderId++;
				savePath = path + renderId.ToString("00000") + extension;
			}
		} else {
			savePath = path + extension;
		}
		File.Create(savePath).Dispose();
		// save render

		File.WriteAllBytes(savePath, bytes);
		// currentTempRenderPath is what sharing, uploadRender and deleteTempRend read afterwards.
		if (temp_)
			currentTempRenderPath = savePath;
		if (!temp_)
			PlayerPrefs.SetInt("renderId", renderId + 1);

		Sculpter.dis.waitingScreen.SetActive(false);
		yield return 0;
		// Only shareRenderNow sets sharing, so the temporary saves made by uploadRender never call
		// shareFile.
		if (temp_ && sharing) {
			try {
				Native.dis.shareFile(currentTempRenderPath, "My creation", "Made using Sculpt+ app");
			} catch (Exception e) {
				new Message("sharing", e.Message + "\n" + e.Message, Message.type.ok, "yes", "no");
			}
			sharing = false;
		}
		yield return 0;
		if (!temp_)
			popMessage.show("Render has been saved", popMessage.type.normal);
	}

	/// <summary>
	/// The logo is shrunk to 1/2.5 of its size, scaled by the render's width against 720 for
	/// portrait or its height against 1280 for landscape, and placed in the bottom-right corner.
	/// For a 1080x1920 render and a 500x200 logo, 200x80 becomes 300x120 and xoff is
	/// floor(25*1080/720) = 37 (Ratio cancels), so the logo covers x 743..1042 and y 0..119.
	/// </summary>
	public void AddLogo(Texture2D render, bool useratio = true) {
		Vector2 imgsize = new Vector2(logo.width / 2.5f, logo.height / 2.5f);
		if (render.width < render.height) imgsize *= ((float)render.width / 720);
		else imgsize *= ((float)render.height / 1280);
		float screenRes = render.width < render.height ? render.width : render.height;
		float ratio = render.width < render.height ? 720 : 1280;
		int imgStartY = 0;
		int xoff = Mathf.FloorToInt(25 * (useratio ? Ratio : 1) * ((screenRes / (useratio ? Ratio : 1)) / ratio));
		int startPosX = render.width - (int)imgsize.x - xoff;
		int endPosX = render.width - xoff;
		int startPosY = imgStartY;
		int endPosY = (int)imgsize.y + imgStartY;
		float scalX = (float)logo.width / imgsize.x;
		float scalY = logo.height / imgsize.y;
		for (int x = startPosX; x < endPosX; x++) {
			for (int y = startPosY; y < endPosY; y++) {
				Color mcol = render.GetPixel(x, y);
				Color col = logo.GetPixel(Mathf.FloorToInt((x - startPosX) * scalX), Mathf.FloorToInt(y * scalY));
				// Halving the logo's alpha makes it half as opaque; each covered pixel is a
				// straight alpha blend over the render, and the result is always fully opaque.
				col.a /= 2;
				Color col2 = new Color(1, 1, 1, 1);
				col2.r = (col.r * col.a + mcol.r * (1 - col.a));
				col2.g = (col.g * col.a + mcol.g * (1 - col.a));
				col2.b = (col.b * col.a + mcol.b * (1 - col.a));

				render.SetPixel(x, y, col2);
			}
		}
		render.Apply();
	}

	public GameObject opsPanel, editingPanel;
	bool editing;
	public void editRender() {
		editing = !editing;
		opsPanel.SetActive(!editing);
		editingPanel.SetActive(editing);
	}

	public GameObject boxBoundsObj;
	public void ShowObjectBounds(bool ison) {
		boxBoundsObj.SetActive(ison);
	}
	public GameObject boundsPlaneObj;
	public static bool planeBoundsIsOn;
	/// <summary>
	/// The ground is refreshed before the plane is shown, so the plane matches the current objects.
	/// </summary>
	public void ShowBoundsPlane(bool ison) {
		planeBoundsIsOn = ison;
		if (planeBoundsIsOn) objectsManager.updateGround(true);
		boundsPlaneObj.SetActive(ison);
	}

	void LoadSettings() {
	}


	/// <summary>
	/// Order matters: cam must be set before setFieldOfView, and rendering is forced true so that
	/// render() toggles it off, leaving the scene in normal editing mode at start. lockRotation
	/// likewise toggles lockRotationOn from its default false to true.
	/// </summary>
	void Start() {
		camMenu.SetActive(false);
		dis = GetComponent<Cam>();
		cam = GetComponent<Camera>();
		cam_ = cam;
		setFieldOfView(60);
		if (Application.platform == RuntimePlatform.Android) {
			isPhone = true;
		}
		rendering = true;
		render();
		lockRotation();

		LoadSettings();
		SO = Screen.orientation;
		setHue();
		updateTransformInput();

		setUpColorEffectInputs();
	}

	void checkScreen() {
	}

	void setRenderImage() {
		mainCam_rt = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.ARGB32);
		cam.targetTexture = mainCam_rt;
		renderImage.texture = mainCam_rt;
		renderImage.color = Color.white;
	}


	public void centerToCurrent() {
		if (objectsManager.currentSculpter != null) {
			transform.parent.position = objectsManager.currentSculpter.transform.position;
		}
	}

	/// <summary>
	/// Moves the pivot back to the world origin while keeping the camera's distance from it; the
	/// camera ends up camDist behind the pivot along its local z axis.
	/// </summary>
	public void resetPosition() {
		float camDist = Vector3.Distance(transform.position, transform.parent.transform.position);
		Vector3 camPos = transform.position;
		transform.parent.transform.position = Vector3.zero;
		transform.position = camPos;
		transform.localPosition = new Vector3(0, 0, -camDist);
	}

	/// <summary>
	/// Restricts the camera to viewport rectangle r, in 0..1 units, while the image stays laid out
	/// as if it filled the screen, so r crops rather than squeezes. Out-of-range edges are trimmed
	/// first: x -0.2 with width 0.5 becomes x 0 with width 0.3, and the width is then capped so x
	/// plus width is at most 1.
	/// </summary>
	public static void SetScissorRect(Camera cam, Rect r) {
		cam.rect = new Rect(0, 0, 1, 1);
		cam.ResetProjectionMatrix();

		// force values in range
		if (r.x < 0) {
			r.width += r.x;
			r.x = 0;
		}

		if (r.y < 0) {
			r.height += r.y;
			r.y = 0;
		}

		r.width = Mathf.Min(1 - r.x, r.width);
		r.height = Mathf.Min(1 - r.y, r.height);

		// Matrix that transforms from far camera's screenspace to its camera space (0..1)
		// because of the scissor, we have to correct its projection matrix first
		Matrix4x4 p1 = cam.projectionMatrix;

		// set the scissor rect
		cam.rect = r;

		// Matrix that scales and translates scene so it only fills the scissor rect
		Matrix4x4 S = Matrix4x4.TRS(
			new Vector3(r.x, r.y, 0),
			Quaternion.identity,
			new Vector3(r.width, r.height, 1));

		// Matrix that scales -1..1 to 0..1 (because we add the camera rotation, GL.Scale won't work here)
		Matrix4x4 P = Matrix4x4.TRS(
			new Vector3(1 / r.width - 1, 1 / r.height - 1, 0),
			Quaternion.identity,
			new Vector3(1 / r.width, 1 / r.height, 1));

		// Matrix that translates camera space (-1..1) to x(0...1),y(0...1),z(-1...1)
		Matrix4x4 bias = Matrix4x4.TRS(
			new Vector3(-r.x * 2 / r.width, -r.y * 2 / r.height, 0),
			Quaternion.identity,
			Vector3.one);

		// relative scissor projection matirx applied onto far camera's existing projection matrix

		try { cam.projectionMatrix = bias * P * p1; } catch (Exception e) { }
	}
	public bool autoRotate, lockRotationOn;
	public float rotSpeed;
	Vector3 mouseDelta;
	public Toggle autoRotateToggle;

	public void AutoRotate() {
		autoRotate = autoRotateToggle.isOn;
	}
	public ObjectsManager objectsManager;
	public Button renderBtn;
	public GameObject RenderObj;
	Coroutine renderCoroutine;
	public Canvas backgroundCanvas;
	bool wasOrtho;
	public myToggle transparentTog;
	RenderTexture rt;
	/// <summary>
	/// Toggles render mode. On entry it remembers whether the main camera was orthographic, since
	/// renderNow always makes it perspective, and disables it so only RenderCam draws; on exit it
	/// restores the projection and re-enables it.
	/// </summary>
	public void render() {

		rendering = !rendering;
		RenderObj.gameObject.SetActive(rendering);
		if (rendering) {

			wasOrtho = cam.orthographic;
			// For an opaque render the background canvas draws into RenderCam and its clear colour
			// is made opaque; for a transparent one the canvas stays on the main camera and
			// RenderCam clears to zero alpha, so the frame's alpha marks the objects only.
			if (!transparentTog.isOn) {
				backgroundCanvas.worldCamera = RenderCam;
				Color col_ = RenderCam.backgroundColor;
				col_.a = 1f;
				RenderCam.backgroundColor = col_;
				RenderCam.clearFlags = cam.clearFlags;
			} else {
				backgroundCanvas.worldCamera = cam;
				Color col_ = RenderCam.backgroundColor;
				col_.a = 0f;
				RenderCam.backgroundColor = col_;
				RenderCam.clearFlags = CameraClearFlags.SolidColor;
			}

			editing = false;
			opsPanel.SetActive(!editing);
			editingPanel.SetActive(editing);
			prepareMats(true);
			RenderImage.color = Color.clear;
			cam.enabled = false;
			renderNow();
		} else {
			prepareMats(false);
			cam.enabled = true;
			cam.orthographic = wasOrtho;
			backgroundCanvas.worldCamera = cam;
			RenderImage.color = Color.clear;
		}
	}


	/// <summary>
	/// Re-enters render mode with the current settings: rendering is forced false so render()
	/// switches it on, and editing is forced false so editRender() turns it on and shows the
	/// editing panel.
	/// </summary>
	public void setRenderTrans(bool on) {
		rendering = false;
		render();
		editing = false;
		editRender();
	}



	/// <summary>
	/// The _render float on every object material switches its shader between the render and
	/// editing look.
	/// </summary>
	void prepareMats(bool rendering) {
		for (int i = 0; i < objectsManager.objects.Count; i++) {
			objectsManager.objects[i].mat.SetFloat("_render", rendering ? 1 : 0);
		}
	}

	public void colorsInSculptMode(bool on) {
		for (int i = 0; i < objectsManager.objects.Count; i++) {
			// Vertex paint mode turns vertex colours on regardless of on.
			objectsManager.objects[i].mat.SetFloat("_vertColors", on || Mode.CurrentMode == Mode.modes.vertexpaint ? 1 : 0);
		}
	}

	/// <summary>
	/// Copies the main camera's pose and projection to RenderCam, renders one frame into rt and
	/// reads it into tex_render, which RenderImage then shows.
	/// </summary>
	void renderNow() {
		RenderImage.gameObject.SetActive(false);
		RenderCam.transform.position = cam.transform.position;
		RenderCam.transform.rotation = cam.transform.rotation;
		RenderCam.fieldOfView = cam.fieldOfView;
		RenderCam.orthographicSize = cam.orthographicSize;
		RenderCam.orthographic = cam.orthographic;

		Vector2 res = new Vector2(Screen.width, Screen.height);
		int rw = (int)res.x;
		int rh = (int)res.y;
		// rt and tex_render are reallocated only when the screen size differs from rt's, as after
		// a rotation; otherwise the same textures are reused.
		if (rt != null) {
			rw = rt.width;
			rh = rt.height;
		}
		int h = Mathf.FloorToInt((int)res.x / res.x * res.y);
		if (rt == null || (res.x != rw || res.y != rh)) {
			// The textures of the old size are released first.
			if (rt != null) {
				rt.Release();
				Destroy(rt);
				Destroy(tex_render);
			}
			rt = new RenderTexture((int)res.x, (int)res.y, 24, RenderTextureFormat.ARGB32);
			tex_render = new Texture2D((int)res.x, (int)res.y, TextureFormat.ARGB32, false);
		}
		RenderCam.targetTexture = rt;
		RenderCam.Render();
		RenderTexture.active = rt;

		tex_render.ReadPixels(new Rect(0, 0, res.x, res.y), 0, 0);
		tex_render.Apply();
		RenderTexture.active = null;

		RenderImage.texture = tex_render;

		a_d.showAnAd();
		cam.orthographic = false;
		RenderImage.gameObject.SetActive(true);
		// Clearing the target texture returns RenderCam to drawing on screen.
		RenderCam.targetTexture = null;
	}

	public GameObject backgroundCube;

	public RectTransform Section;
	Texture2D tex, tex_render;

	public InputField[] colorEffectInputs;
	public Slider hueSlider, satSlider, valueSlider, ContrastSlider;

	void setUpColorEffectInputs() {
		Slider[] sliders = new Slider[] { hueSlider, satSlider, valueSlider, ContrastSlider };
		for (int i = 0; i < 4; i++) {
			// idx is copied inside the loop so each listener captures its own index rather than
			// the final value of i. Text that fails to parse becomes 0 and values are clamped to
			// 0..1, so typing 1.7 sets both the field and the slider to 1.
			int idx = i;
			colorEffectInputs[idx].onEndEdit.AddListener((string a) => {
				float val = 0;
				float.TryParse(colorEffectInputs[idx].text, out val);
				val = Mathf.Clamp01(val);
				colorEffectInputs[idx].text = val.ToString();
				sliders[idx].value = val;
			});
		}
	}

	public void resetEffects() {
		// Hue 0 with the other three at 0.5 are the neutral settings; setHue pushes them to the
		// material and the fields.
		hueSlider.value = 0;
		satSlider.value = 0.5f;
		valueSlider.value = 0.5f;
		ContrastSlider.value = 0.5f;
		setHue();
	}

	public void setHue() {
		hsvRenderMat.SetFloat("_Hue", hueSlider.value);
		hsvRenderMat.SetFloat("_Saturation", satSlider.value);
		hsvRenderMat.SetFloat("_Brightness", valueSlider.value);
		hsvRenderMat.SetFloat("_Contrast", ContrastSlider.value);
		// colorEffectInputs is indexed 0..3 as hue, saturation, brightness, contrast, the same
		// order as the slider array in setUpColorEffectInputs.
		colorEffectInputs[0].text = (hueSlider.value).ToString();
		colorEffectInputs[1].text = (satSlider.value).ToString();
		colorEffectInputs[2].text = (valueSlider.value).ToString();
		colorEffectInputs[3].text = (ContrastSlider.value).ToString();
	}

	public Material hsvRenderMat;
	public Toggle wireframToggle;
	public bool isWireFrame;
	public void setWireFrame() {
		isWireFrame = wireframToggle.isOn;
		foreach (ObjectsManager.Objects obj in objectsManager.objects) {
			wireframe wire = obj.go.GetComponent<wireframe>();
			// Objects without a wireframe component are skipped.
			if (wire)
				wire.enabled = isWireFrame;
		}
	}

	public Button[] quickNavButtons;
	bool quickNavOn;
	int QuickNavIndex;
	/// <summary>
	/// Selects the quick-navigation tool that QuickNavUpdate applies: 0 pans, 1 orbits, 2 zooms.
	/// </summary>
	public void QuickNav(int index) {
		quickNavOn = true;
		QuickNavIndex = index;
		Sculpter.setQuickToolDisplay(true, quickNavButtons[index]);
	}

	public void QuickNavOff() {
		quickNavOn = false;
		QuickNavIndex = -1;
		Sculpter.setQuickToolDisplay(false, null);
	}

	void Update() {
		QuickNavUpdate();
	}

	void QuickNavUpdate() {
		int lastTouch = Input.touchCount - 1;
		// Acts only while a tool is selected and exactly two fingers are down, using the second
		// touch's movement.
		if (!quickNavOn || Input.touchCount != 2) {
			return;
		}
		if (QuickNavIndex == 0) {
			Vector2 touchDeltaPosition = Input.GetTouch(lastTouch).deltaPosition;
			// The finger delta is negated and turned into the camera's orientation, so the scene
			// follows the finger, then scaled by frame time.
			Vector3 dPos = (transform.rotation * -touchDeltaPosition) * Time.deltaTime * 0.5f;
			transform.parent.transform.addVector(dPos);
		} else if (QuickNavIndex == 1) {
			Vector3 touchDeltaPosition = Input.GetTouch(lastTouch).deltaPosition;
			// Swapping the axes turns a vertical drag into a pitch about x and a horizontal drag
			// into a yaw about y.
			touchDeltaPosition = new Vector3(-touchDeltaPosition.y, touchDeltaPosition.x, 0);
			transform.parent.Rotate(touchDeltaPosition * Time.deltaTime * rotSpeed);
		} else if (QuickNavIndex == 2) {
			float touchDeltaPosition = Input.GetTouch(lastTouch).deltaPosition.x * Time.deltaTime * 0.5f;

			transform.addVector(new Vector3(0, 0, touchDeltaPosition));
		}
	}


	public Button lockRotationBtn;
	public void lockRotation() {
		lockRotationOn = !lockRotationOn;
	}
	Vector3 oldMousePos;
	float oldAngle;
	public Sculpter Sculpter;

	bool wasOverUi;
	int renderRate = 0;
	void OnPreRender() {
		if (GizmosManager.isGizmos)
			GizmosManager.scaleGizmos();
	}

	bool isPhone;
	float ortho;

	//INPUTS

	public Input3 positionInput;
	public Input3 rotationInput;
	/// <summary>
	/// Mirrors the pivot position, rotation and camera zoom into the input fields; updatePos,
	/// updateRotation and setZoom apply edits back.
	/// </summary>
	public void updateTransformInput() {
		Vector3 pos = transform.parent.transform.position;
		Vector3 rot = transform.parent.transform.eulerAngles;
		float zoom = transform.localPosition.z;
		positionInput.setValues(pos.x, pos.y, pos.z);
		rotationInput.setValues(rot.x, rot.y, rot.z);
		zoomInput.setValue(zoom.ToString());
	}


	public void updatePos(float x, float y, float z) {
		transform.parent.transform.position = new Vector3(x, y, z);
	}

	public Input1 zoomInput;
	public void setZoom(float z) {
		transform.localPosition = new Vector3(0, 0, z);
	}

	public void updateRotation(float x, float y, float z) {
		// Rotation is rebuilt from zero, so the entered angles are absolute rather than added to
		// the current ones.
		transform.parent.transform.eulerAngles = Vector3.zero;
		transform.parent.transform.Rotate(new Vector3(x, y, z));
	}


	static bool camRender;
	public static int renderTime;
	private bool haveToRender;
	public LayerMask layermask;


	Vector3 oldMousePos_;
	bool wasSculpting;
	LayerMask layermaksObjects;
	public static bool WasOverUIStatic;
	Vector3 oldPos;
	Vector3 oldRot;

	public static void CamRender() {
		camRender = true;
	}

	public void showCamMenu(bool show) {
		Manager.setMenu(2);
	}
	public GameObject camMenu;

	public MySlider FieldOfViewSlider;
	public void setFieldOfView(float value) {
		cam.fieldOfView = value;
	}
	public Dropdown projectionDropDown;
	public void setCamMode(int v) {
		bool ortho = (v == 1);
		cam.orthographic = ortho;
	}

	public float Ratio = 3f;
	public int antiAliasing = 5;
	public float perspectiveZoomSpeed = 0.1f;
	public float orthoZoomSpeed = 0.5f;

	/// <summary>
	/// Pinch zoom on the first two touches. Fingers closing from 300 to 200 pixels apart give
	/// difference 100 and an offset of -100 * perspectiveZoomSpeed * deltaTime on z, moving the
	/// camera away from the pivot.
	/// </summary>
	void zoom() {
		Touch touchZero = Input.GetTouch(0);
		Touch touchOne = Input.GetTouch(1);
		Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
		Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

		float prevMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude;
		float currentMagnitude = (touchZero.position - touchOne.position).magnitude;

		float difference = prevMagnitude - currentMagnitude;
		transform.addVector(new Vector3(0, 0, -difference * perspectiveZoomSpeed * Time.deltaTime));
	}



	public Save_Load Save_Load;
	public user user;
	public webData webData;
	/// <summary>
	/// Both warnings can appear together; the upload starts only when the user is connected and the
	/// project has been saved.
	/// </summary>
	public void UploadRender() {
		if (!user.currentUser.connected) {
			popMessage.show("you need to Login before uploading. (Preferences)", popMessage.type.alert);
		}
		if (Save_Load.currentProject == "") {
			popMessage.show("You have to save this project before uploading.", popMessage.type.alert);
		}
		if (!user.currentUser.connected || Save_Load.currentProject == "")
			return;
		StartCoroutine(uploadRender());
	}
	/// <summary>
	/// Runs the connection check, gets a random key, builds the encoded URL, saves a temporary
	/// render without the logo, loads it back and posts it, then deletes the temporary file. The
	/// helper enumerators are advanced by hand, one step per frame, rather than run with
	/// StartCoroutine. Every exit closes the waiting screen.
	/// </summary>
	IEnumerator uploadRender() {
		user.waitingScreen(true, true);
		IEnumerator conn = webData.checkConnection();
		while (conn.MoveNext())
			yield return 0;
		if (webData.timeOut) {
			popMessage.show("connection-timeout", popMessage.type.alert);
			user.waitingScreen(false, true); yield break;
		}
		if (!webData.conn) { user.waitingScreen(false, true); yield break; }
		IEnumerator grk = webData.getRandKey();
		while (grk.MoveNext())
			yield return 0;
		if (!webData.gotRandKey) {
			Debug.Log("failed to get rand_key");
			user.waitingScreen(false, true);
			deleteTempRend();
			yield break;
		}
		var u_info = user.currentUser;
		string url = webData.website + "/sculpt+/gallery/upload.php?username=" + u_info.username +
			"&password=" + u_info.password
			+ "&projectname=" + Save_Load.currentProject;
		string data = webData.encData(url, user.currentUser.key);
		yield return 0;
		// saveRender with temp set and no watermark sets currentTempRenderPath, which is read
		// right after.
		yield return StartCoroutine(saveRender(true, false));
		string filePath = currentTempRenderPath;
		yield return 0;
		WWW localFile = new WWW("file:///" + filePath);
		yield return localFile;
		if (localFile.error == null) {
			Debug.Log("Loaded file successfully");
		} else {
			Debug.Log("Open file error");
			user.waitingScreen(false, true);
			deleteTempRend();
			new Message("Upload failed", "Failed to uploaded Current Render to the gallery. please try again later.", Message.type.ok, "Ok", "", Message.icon.error);
			yield break;
		}
		WWWForm form = new WWWForm();
		form.AddBinaryData("uploaded_file", localFile.bytes, filePath, "text/plain");
		WWW upload = new WWW(data, form);
		yield return upload;
		if (upload.error == null) {
			Message message = new Message("Upload sccess", "Current Render has been uploaded to the gallery!\n",
				Message.type.ok, "Ok", "", Message.icon.success);
			message.hasLink = true;
			message.link = webData.website + "/sculpt+/gallery/?search=" + user.currentUser.username;
			message.linkText = "View your Uploads";
		} else {
			new Message("Upload failed", "Failed to uploaded Current Render to the gallery. please try again later.", Message.type.ok, "Ok", "", Message.icon.error);
		}
		deleteTempRend();
		user.waitingScreen(false, true);
		Debug.Log(upload.text);
	}

	/// <summary>
	/// The file is truncated to zero length before it is deleted.
	/// </summary>
	public void deleteTempRend() {
		if (File.Exists(currentTempRenderPath)) {
			File.Create(currentTempRenderPath).Dispose();
			File.Delete(currentTempRenderPath);
		}
	}
}
