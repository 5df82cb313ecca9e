/*
 * Runs a radial pop-up menu for choosing a mode. Start clones a hidden template child once per
 * mode name, places the clones at fixed offsets and wires pointer events to hover, cancel and
 * setMode. show and hide run short coroutine animations guarded by the showin_ and hidin_ flags,
 * so neither can start while the other runs. A press outside every option closes the menu, and
 * setMode passes the choice to Mode.dis and updates the current-mode image.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class ModeSelection : MonoBehaviour {

    /// <summary>
    /// Set from the constructor, so it points at the last ModeSelection created.
    /// </summary>
    public static ModeSelection dis;

	public string[] modeNames;
	public Sprite[] modeSprites;
	public Image currentModeImage;

	[System.Serializable]
	private class md{
		public GameObject Object;
		public Vector2 pos;

	}
	/// <summary>
	/// Holds one entry per clone, in modeNames order; an entry's index is the mode index passed to
	/// setMode.
	/// </summary>
	private List<md> mds = new List<md>();

	GameObject modeObj;
	bool isShowing;
	public RectTransform[] containerRects;
	/// <summary>
	/// Static and 0 by default, so it is shared by all instances; Start applies mode 0.
	/// </summary>
	public static int currentMode;

    public ModeSelection() {
        dis = this;
    }

	// Use this for initialization
	void Start () {
        // Child 0 is only a template: it stays inactive and is copied once for each mode.
        modeObj = transform.GetChild(0).gameObject;
        modeObj.SetActive(false);

        // Offsets for three options: above, left and right of the centre; each is scaled by 0.9
        // when stored.
        Vector2[] poss = new Vector2[]{new Vector2(0,180),new Vector2(-140,90),new Vector2(140,90)};

        containerRects = new RectTransform[modeNames.Length];
        for (int i = 0; i < modeNames.Length; i++) {
            GameObject o = Instantiate (modeObj);
            // false keeps the template's local layout instead of its world position.
            o.transform.SetParent(transform,false);
            o.transform.GetChild(0).transform.GetComponent<Text>().text = modeNames[i];
            o.transform.GetChild(1).transform.GetComponent<Image>().sprite = modeSprites[i];

            md m = new md();
            m.Object = o;
            m.pos = poss[i]*0.9f;
            mds.Add(m);

            o.GetComponent<RectTransform>().anchoredPosition = m.pos;

            containerRects[i] = o.GetComponent<RectTransform>();

            // A copy made in each iteration, because the lambdas would otherwise all capture the
            // single loop variable i and see its final value.
            int idx = i;

            EventTrigger trigger = o.GetComponent<EventTrigger>();
            var entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerClick;
			// Clicking applies the mode at once and closes the menu.
			entry.callback.AddListener((data)=>{
                setMode(idx);
                hide();
			});
			trigger.triggers.Add(entry);

			entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerEnter;
			entry.callback.AddListener((data)=>{hover(idx);});
			trigger.triggers.Add(entry);

			entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerDown;
			entry.callback.AddListener((data)=>{hover(idx);});
			trigger.triggers.Add(entry);

			entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerUp;
			entry.callback.AddListener((data)=>{
                cancel(idx);
			});
			trigger.triggers.Add(entry);

			entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerExit;
			entry.callback.AddListener((data)=>{
                cancel(idx);
			});
			trigger.triggers.Add(entry);
        }

        setMode(0);
    }

    void LateUpdate() {
        // Only a fully open menu, with no animation running, closes on a press outside.
        if(isShowing && !showin_ && !hidin_){
			if(Input.GetMouseButtonDown(0)){
				bool isIn = false;
				for(int i=0;i<containerRects.Length;i++){
					// Only active clones count, and a press inside any one of them keeps the menu
					// open.
					isIn = isIn||(containerRects[i].gameObject.activeInHierarchy && RectTransformUtility.RectangleContainsScreenPoint(containerRects[i],Input.mousePosition));
				}
				if(!isIn){
					hide();
				}
			}
		}
    }
	
    public void show(){
		if(!isShowing && !showin_ && !hidin_){
			isShowing = true;
			hiding = false;
			StartCoroutine(showE());
		}
	}


    public void hide() {
        // isShowing is not checked, so this also runs on a closed menu, as long as no animation is
        // running.
        if (showin_ || hidin_)return;
        isShowing = false;
        // While hiding is true, cancel does nothing, so a hover made before hiding keeps its
        // selection.
        hiding = true;
        StartCoroutine(hideE());
    }

    public void setMode(int idx) {
        // Gizmos are switched on only when moving into or out of mode 2: 0 to 2 or 2 to 1 calls
        // it, 2 to 2 or 0 to 1 does not.
        if (currentMode == 2 || idx == 2) {
            if (currentMode != idx) {
                GizmosManager.dis.setGizmosOn();
            }

        }
        Mode.dis.setMode(idx);
        currentModeImage.sprite = modeSprites[idx];
        currentMode = idx;
    }


    bool hiding;
    /// <summary>
    /// True from the end of the show animation until the hide animation finishes; hover acts only
    /// while it is set.
    /// </summary>
    bool showin;
    bool showin_;
    bool hidin_;


    IEnumerator showE() {
        showin_ = true;
        selected = false;

        for (int i = 0; i < mds.Count; i++) {
            // Options start collapsed at the centre with the normal colour.
            mds[i].Object.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            cancel(i);
            mds[i].Object.SetActive(true);
        }

        // Six steps with fraction i/5 = 0, 0.2, ... 1 move each option from the centre to pos*0.9
        // while its scale grows from 0 to 1; the real-time wait ignores Time.timeScale.
        for(int i=0;i<=5;i++){
            for (int j = 0; j < mds.Count; j++) {
                mds[j].Object.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(Vector2.zero, mds[j].pos * 0.9f, i / 5f);
                mds[j].Object.transform.localScale = Vector2.one * (i / 5f);
            }
            yield return new WaitForSecondsRealtime(0.005f);
        }
        showin = true;
        showin_ = false;
        yield return 0;
    }

    IEnumerator hideE() {
        hidin_ = true;
        Vector2[] ps = new Vector2[mds.Count];
        for (int j = 0; j < mds.Count; j++) {
            ps[j] = mds[j].Object.GetComponent<RectTransform>().anchoredPosition;
        }
        for(int i=0;i<=5;i++){
            for (int j = 0; j < mds.Count; j++) {
                // Runs the reverse, from 0.9 times each option's current position back to the
                // centre, shrinking to scale 0.
                mds[j].Object.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(ps[j]*0.9f, Vector2.zero, i / 5f);
                mds[j].Object.transform.localScale = Vector2.one * (1 - (i / 5f));
            }
            yield return new WaitForSecondsRealtime(0.005f);
        }
        for (int j = 0; j < mds.Count; j++) {
            mds[j].Object.SetActive(false);
        }
        // Applies the option that is still hovered when the animation ends.
        if (selected) {
            setMode(selectedINdex);
        }
        hiding = false;

        showin = false;
        hidin_ = false;
        yield return 0;
    }

    public Color normalCol;
    public Color hoverCol;

    int selectedINdex;
    bool selected;
    public void hover(int index) {
        // Ignored until the menu is fully shown.
        if (!showin) return;
        mds[index].Object.GetComponent<Image>().color = hoverCol;
        selected = true;
        selectedINdex = index;
    }

    public void cancel(int index) {
        // Skipped during hiding so that a pending selection is kept for hideE.
        if (hiding) return;
        mds[index].Object.GetComponent<Image>().color = normalCol;
        selected = false;
    }
}
