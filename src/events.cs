/*
 * Hides a panel on Escape or on a left click outside its container rects, or invokes
 * Onchange(true) for an outside click instead of hiding. OnEnable and OnDisable keep
 * disableIfEnabled in the opposite state and disableWithMe in the same state. They also undo any
 * enable that comes within 0.2 s of a disable.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
public class events : MonoBehaviour {
    public bool hideOnBackspace;
    public GameObject ifThisIsDisabled;
    public bool hideOnClickOutside;
    public RectTransform containerRect;
    public RectTransform[] containerRects;
    public GameObject disableIfEnabled, disableWithMe;
    float disableTime;
    public bool executeOnClickOut;
    public bool useOnDisableOnEnable = true;
    void OnEnable() {
        if (disableIfEnabled) {
            disableIfEnabled.SetActive(false);
        }
        if (useOnDisableOnEnable == false) {
            return;
        }
        // Real time is used, so the 0.2 s window holds regardless of Time.timeScale.
        if (Mathf.Abs(Time.realtimeSinceStartup - disableTime) < 0.2f) {
            gameObject.SetActive(false);
            return;
        }
        if (disableWithMe) {
            if (disableWithMe.activeInHierarchy == false) {
                disableWithMe.SetActive(true);
            }
        }
    }
    void OnDisable() {
        if (disableIfEnabled) {
            disableIfEnabled.SetActive(true);
        }
        if (useOnDisableOnEnable == false) {
            return;
        }
        disableTime = Time.realtimeSinceStartup;
        if (disableWithMe) {
            disableWithMe.SetActive(false);
        }
    }
    [System.Serializable]
    public class Event : UnityEvent<bool> { }
    [SerializeField]
    public Event Onchange;
    public bool hideAnyWay;
    float lastTapTime;
    void LateUpdate() {
        // All input is ignored while Inputs.lastTapTime is under 0.1.
        if (Inputs.lastTapTime < 0.1f) {
            return;
        }
        // Unless hideAnyWay is set, nothing happens while FileManager.isON, UI_ListBox_pop.isON or
        // PrimitiveManager.isOn is true. The exception is that FileManager.instance's own
        // GameObject still reacts while FileManager.isON.
        if (hideAnyWay == false) {
            if (FileManager.isON) {
                if (this.gameObject != FileManager.instance.gameObject) {
                    return;
                }
            }
            if (UI_ListBox_pop.isON) {
                return;
            }
            if (PrimitiveManager.isOn == true) {
                return;
            }
        }

        // The key checked is Escape. It is ignored while the first child InputField found has
        // focus, or while ifThisIsDisabled is active.
        if (hideOnBackspace) {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                if (GetComponentInChildren<InputField>() != null) {
                    if (GetComponentInChildren<InputField>().isFocused == true) {
                        return;
                    }
                }
                if (ifThisIsDisabled != null) {
                    if (ifThisIsDisabled.activeInHierarchy) {
                        return;
                    }
                }
                gameObject.SetActive(false);
            }
        }
        if (Input.GetMouseButtonDown(0)) {
            if (hideOnClickOutside || executeOnClickOut) {
                bool abortHide = false;
                // A single containerRect takes precedence. Otherwise the click counts as inside if
                // it falls in any active entry of containerRects; inactive entries are ignored.
                if (containerRect != null) {
                    abortHide = RectTransformUtility.RectangleContainsScreenPoint(containerRect, Input.mousePosition);
                }
                else {
                    for (int a = 0; a < containerRects.Length; a++) {
                        abortHide = abortHide || (containerRects[a].gameObject.activeInHierarchy && RectTransformUtility.RectangleContainsScreenPoint(containerRects[a], Input.mousePosition));
                    }
                }

                if (!abortHide) {
                    // hideOnClickOutside wins when both flags are set, so Onchange fires only when
                    // executeOnClickOut is set alone.
                    if (hideOnClickOutside) {
                        gameObject.SetActive(false);
                    }
                    else {
                        if (executeOnClickOut) {
                            Onchange.Invoke(true);
                        }
                    }
                }
            }
        }
    }
}
