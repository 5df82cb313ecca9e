/*
 * Lets the user drag a UI panel by its header. Pointer down records the mouse and panel positions,
 * drag moves the parent by the mouse delta clamped to the screen, and pointer up restores the
 * header colour. When hasCloseButton is set, Start adds close and reset buttons beside the header;
 * they show once the panel has left its starting anchored position and hide after 3 seconds
 * without a press, drag or clamp. LateUpdate acts only while held or after a game view resize: it
 * clamps the panel, places the buttons and shrinks Container so its bottom stays above a screen
 * margin.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DragHeader : MonoBehaviour, IPointerUpHandler, IDragHandler, IPointerDownHandler {
    public GameObject headPointer;
    Vector2 parentInitPos;
    public GameObject lastSiblingObject;
    Vector2 mousePos, parentPos;
    bool hold;
    Image myImage, pointerImage;
    RectTransform myRect;
    public Sprite closeSprite, resetSprite;
    GameObject disClose, disReset;
    public RectTransform Container;
    /// <summary>
    /// Container's size and local position, captured in Start. Reset restores them, and updateScale
    /// starts each pass from the initial position.
    /// </summary>
    Vector2 Container_initSize, Container_initPos;
    float Screenheight, Screenwidth;
    public void OnPointerDown(PointerEventData data) {
        hold = true;
        mousePos = Input.mousePosition;
        parentPos = transform.parent.transform.position;
        // Puts the panel at the sibling index one below lastSiblingObject's, changing its draw
        // order among its siblings.
        transform.parent.SetSiblingIndex(lastSiblingObject.transform.GetSiblingIndex() - 1);
        myImage.color = new Color32(50, 50, 50, 255);
        if (pointerImage) {
            pointerImage.color = myImage.color;
        }
        // Pressing restarts the 3-second auto-hide timer and clears hidden, so autoHide can hide
        // the buttons again later.
        autoTime = 0;
        hidden = false;
    }
    public void OnDrag(PointerEventData data) {
        Vector2 dif = ((Vector2)Input.mousePosition - mousePos);
        Vector2 endPos = parentPos + dif;
        float parentWidth = myRect.rect.width * uiCanvas.dis.scaleFactor;
        float parentHeight = myRect.rect.height * uiCanvas.dis.scaleFactor;
        // Clamps by the header's scaled size, not the panel's. With scaleFactor 1, a 200 × 30
        // header and a 1920 × 1080 view, x stays in 100..1820 and y in 85..985, leaving 70 px at
        // the bottom and 80 px at the top.
        endPos.x = Mathf.Clamp(endPos.x, parentWidth / 2, Screenwidth - parentWidth / 2);
        endPos.y = Mathf.Clamp(endPos.y, (parentHeight / 2) + 70 * uiCanvas.dis.scaleFactor, Screenheight - parentHeight / 2 - 80 * uiCanvas.dis.scaleFactor);

        transform.parent.transform.position = endPos;
        autoTime = 0;
        hidden = false;
        // While dragging, the parent's click-outside and Escape handlers and headPointer are
        // turned off. Only the reset button turns them back on, so a header without it keeps them.
        if (hasCloseButton) {
            checkEvents(false);
            headPointerState(false);
        }
    }
    /// <summary>
    /// Applies OnDrag's clamp to the panel's current position. LateUpdate calls it when the game
    /// view size changes, so the panel stays on screen.
    /// </summary>
    void ClampPos() {
        Vector3 endPos = transform.parent.transform.position;
        float parentWidth = myRect.rect.width * uiCanvas.dis.scaleFactor;
        float parentHeight = myRect.rect.height * uiCanvas.dis.scaleFactor;
        endPos.x = Mathf.Clamp(endPos.x, parentWidth / 2, Screenwidth - parentWidth / 2);
        endPos.y = Mathf.Clamp(endPos.y, (parentHeight / 2) + 70 * uiCanvas.dis.scaleFactor, Screenheight - parentHeight / 2 - 80 * uiCanvas.dis.scaleFactor);
        transform.parent.transform.position = endPos;
        autoTime = 0;
    }
    void headPointerState(bool state) {
        if (headPointer) {
            headPointer.SetActive(state);
        }
    }
    public void OnPointerUp(PointerEventData data) {
        myImage.color = new Color32(20, 20, 20, 255);
        if (pointerImage) {
            pointerImage.color = myImage.color;
        }
        hold = false;
    }
    Vector2 oldSize;
    void Start() {
        // Seeds oldSize so the first LateUpdate does not see a size change.
        oldSize = uiCanvas.GetMainGameViewSize();
        parentInitPos = transform.parent.GetComponent<RectTransform>().anchoredPosition;
        myRect = GetComponent<RectTransform>();
        myImage = GetComponent<Image>();
        if (headPointer) {
            pointerImage = headPointer.GetComponent<Image>();
        }
        Container_initSize.x = Container.rect.width;
        Container_initSize.y = Container.rect.height;
        Container_initPos = Container.transform.localPosition;
        transform.parent.SetSiblingIndex(lastSiblingObject.transform.GetSiblingIndex() - 1);
        if (hasCloseButton) {
            disClose = new GameObject("closeBtn", typeof(Image));
            if (closeSprite != null) {
                disClose.GetComponent<Image>().sprite = closeSprite;
            }
            // Both buttons are squares whose side equals the header's height, and both are
            // parented to the panel.
            disClose.GetComponent<RectTransform>().sizeDelta = new Vector2(myRect.rect.height, myRect.rect.height);
            disClose.transform.parent = transform.parent.transform;
            disClose.AddComponent<Button>().onClick.AddListener(() => {
                transform.parent.gameObject.SetActive(false);
            });
            disClose.SetActive(false);
            disReset = new GameObject("resetBtn", typeof(Image));
            if (resetSprite != null) {
                disReset.GetComponent<Image>().sprite = resetSprite;
            }
            disReset.GetComponent<RectTransform>().sizeDelta = new Vector2(myRect.rect.height, myRect.rect.height);
            disReset.transform.parent = transform.parent.transform;
            // Reset returns the panel and Container to the values captured in Start, hides both
            // buttons, and turns the headPointer and the parent's handlers back on.
            disReset.AddComponent<Button>().onClick.AddListener(() => {
                transform.parent.GetComponent<RectTransform>().anchoredPosition = parentInitPos;
                Container.transform.localPosition = Container_initPos;
                Container.sizeDelta = Container_initSize;
                disReset.SetActive(false);
                disClose.SetActive(false);
                headPointerState(true);
                checkEvents(true);
            });
            checkEvents(true);
            disReset.SetActive(false);
            updateCloseBtnPos();
        }
    }
    /// <summary>
    /// Resets Container to its initial local position. If its centre then lies below 70 scaled px
    /// plus half its initial height, it shrinks by the overflow and moves up by half of it, so the
    /// top edge stays fixed and the bottom edge sits on the margin. With scaleFactor 1, height 400
    /// and centre y 150: minimum 270, diff -120, height 280, centre 210, bottom edge 70.
    /// </summary>
    void updateScale() {
        Container.transform.localPosition = Container_initPos;
        Vector2 endPos = Container.transform.position;
        float diff = endPos.y;
        float minAllowed = 70 * uiCanvas.dis.scaleFactor + (Container_initSize.y * uiCanvas.dis.scaleFactor / 2);
        endPos.y = Mathf.Max(endPos.y, minAllowed);
        diff = diff - endPos.y;
        diff /= uiCanvas.dis.scaleFactor;
        Vector2 endSize = new Vector2(Container.sizeDelta.x, Container_initSize.y + diff);
        endPos.y += ((diff / 2) * uiCanvas.dis.scaleFactor);
        // Height never goes below 0; below 65 both buttons are hidden.
        endSize.y = Mathf.Max(endSize.y, 0);
        Container.sizeDelta = endSize;
        if (endSize.y < 65) {
            if (disClose) {
                disClose.SetActive(false);
            }
            if (disReset) {
                disReset.SetActive(false);
            }
        }
        Container.transform.position = endPos;
        Vector2 endPos_ = Container.transform.localPosition;
        Container.transform.localPosition = endPos_;
    }
    /// <summary>
    /// Screen size and auto-hide update every frame. The rest runs only while held or on a size
    /// change, which is also the only time the buttons are shown again after the panel has moved
    /// from parentInitPos.
    /// </summary>
    void LateUpdate() {
        Vector2 curSize = uiCanvas.GetMainGameViewSize();
        Screenheight = curSize.y;
        Screenwidth = curSize.x;
        autoHide();
        bool v = oldSize != curSize;
        oldSize = curSize;
        if (!v) {
            if (!hold) {
                return;
            }
        } else {
            ClampPos();
        }
        if (disReset) {
            if (disClose) {
                if (transform.parent.GetComponent<RectTransform>().anchoredPosition != parentInitPos) {
                    if (!disClose.activeInHierarchy) {
                        disClose.SetActive(true); disReset.SetActive(true);
                    }
                }
            }
        }
        updateCloseBtnPos();
        updateScale();
    }
    float autoTime;
    /// <summary>
    /// autoTime only grows while under 10. At 3 seconds it hides both buttons once, and hidden
    /// stops later frames from repeating that until a press or drag clears it.
    /// </summary>
    void autoHide() {
        if (autoTime < 10) {
            autoTime += Time.deltaTime;
        }
        if (autoTime >= 3) {
            if (hidden) {
                return;
            }
            hidden = true;
            if (disReset) {
                disReset.SetActive(false);
            }
            if (disClose) {
                disClose.SetActive(false); 
            }
        }
    }
    /// <summary>
    /// Places the close button half a header width plus half a button width right of the header
    /// centre, flush against its right edge. If that would cross the right screen edge, it goes to
    /// the left side instead and both buttons are mirrored with x scale -1. Reset sits one header
    /// height below close.
    /// </summary>
    void updateCloseBtnPos() {
        if (disClose == null) {
            return;
        }
        float offset = (myRect.rect.width * uiCanvas.dis.scaleFactor / 2) + (myRect.rect.height * uiCanvas.dis.scaleFactor / 2);
        Vector3 clSize = transform.position;
        if (clSize.x + offset + myRect.rect.height * uiCanvas.dis.scaleFactor / 2 < Screenwidth) {
            disClose.transform.localScale = Vector2.one;
            disReset.transform.localScale = Vector2.one;
            clSize.x += offset;
        } else {
            disClose.transform.localScale = new Vector2(-1, 1);
            disReset.transform.localScale = new Vector2(-1, 1);
            clSize.x -= offset;
        }
        disClose.transform.position = clSize;
        clSize.y -= myRect.rect.height * uiCanvas.dis.scaleFactor;
        disReset.transform.position = clSize;
    }
    bool hidden;
    /// <summary>
    /// Turns the parent's clickEvent (its work flag and the component) and events component on or
    /// off; missing components are skipped.
    /// </summary>
    void checkEvents(bool on) {
        clickEvent a = transform.parent.GetComponent<clickEvent>();
        if (a != null) {
            a.work = on; a.enabled = on;
        }
        events ee = transform.parent.GetComponent<events>();
        if (ee != null) {
            ee.enabled = on;
        }
    }
    public bool hasCloseButton;
}
