// Stands in for Unity's UI system: RectTransform, events, the event system and the UI components with their values and events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>Layout in screen pixels: a root canvas covers the screen; anchors and pivot as Unity's.</summary>
    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition, sizeDelta = new Vector2(100, 100);
        float z;

        Rect ParentRect => parent is RectTransform p ? p.rect : new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height);
        bool IsRoot => !(parent is RectTransform);
        public Rect rect
        {
            get
            {
                Vector2 size = IsRoot && gameObject.GetComponent<Canvas>() != null ? new Vector2(Screen.width, Screen.height)
                    : Vector2.Scale(ParentRect.size, anchorMax - anchorMin) + sizeDelta;
                return new Rect(-Vector2.Scale(size, pivot), size);
            }
        }
        public override Vector3 localPosition
        {
            get
            {
                if (IsRoot && gameObject.GetComponent<Canvas>() != null) return new Vector3(Screen.width / 2f, Screen.height / 2f, z);
                Rect p = ParentRect;
                Vector2 anchor = p.min + Vector2.Scale(p.size, anchorMin + Vector2.Scale(anchorMax - anchorMin, pivot));
                Vector2 l = anchor + anchoredPosition + (IsRoot ? new Vector2(Screen.width / 2f, Screen.height / 2f) : Vector2.zero);
                return new Vector3(l.x, l.y, z);
            }
            set
            {
                Vector3 now = localPosition;
                anchoredPosition += new Vector2(value.x - now.x, value.y - now.y);
                z = value.z;
            }
        }
        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set { Vector2 d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set { Vector2 d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); }
        }
        public Vector3 anchoredPosition3D { get { return new Vector3(anchoredPosition.x, anchoredPosition.y, z); } set { anchoredPosition = value; z = value.z; } }
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 s = sizeDelta;
            s[(int)axis] = size - ParentRect.size[(int)axis] * (anchorMax[(int)axis] - anchorMin[(int)axis]);
            sizeDelta = s;
        }
        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }
        public enum Axis { Horizontal, Vertical }
    }

    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rt, Vector2 point) => RectangleContainsScreenPoint(rt, point, null);
        /// <summary>
        /// The camera argument is ignored here, and the world corners are compared to the screen
        /// point as they are, whereas Unity first projects the corners through a given camera.
        /// </summary>
        public static bool RectangleContainsScreenPoint(RectTransform rt, Vector2 point, Camera cam)
        {
            Vector3[] c = new Vector3[4];
            rt.GetWorldCorners(c);
            float x0 = Math.Min(c[0].x, c[2].x), x1 = Math.Max(c[0].x, c[2].x), y0 = Math.Min(c[0].y, c[2].y), y1 = Math.Max(c[0].y, c[2].y);
            return point.x >= x0 && point.x <= x1 && point.y >= y0 && point.y <= y1;
        }
        /// <summary>
        /// Here the camera is ignored, the point goes through InverseTransformPoint, and the result
        /// is always true; Unity projects through the camera and can return false.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rt, Vector2 screen, Camera cam, out Vector2 local)
        {
            local = rt.InverseTransformPoint(screen);
            return true;
        }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public class Canvas : Behaviour
    {
        public float scaleFactor = 1;
        public RenderMode renderMode;
        public int sortingOrder;
        public Camera worldCamera;
        public bool overrideSorting;
        /// <summary>
        /// This stub gives the nearest Canvas on this object or its parents, while Unity's
        /// rootCanvas is the topmost one.
        /// </summary>
        public Canvas rootCanvas => GetComponentInParent<Canvas>();
        /// <summary>
        /// Does nothing here; Unity runs the pending canvas and layout updates.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }
    public class CanvasGroup : Behaviour { public float alpha = 1; public bool interactable = true, blocksRaycasts = true, ignoreParentGroups; }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 a);
    public delegate void UnityAction<T0, T1>(T0 a, T1 b);
    public delegate void UnityAction<T0, T1, T2>(T0 a, T1 b, T2 c);

    [Serializable]
    public abstract class UnityEventBase
    {
        protected List<Delegate> calls = new List<Delegate>();
        List<(Object target, string method, object[] args)> persistent = new List<(Object, string, object[])>();
        public void RemoveAllListeners() => calls.Clear();
        public int GetPersistentEventCount() => persistent.Count;
        /// <summary>What the scene wires: a public method of target, with fixed arguments or the event's own.</summary>
        public void AddPersistentListener(Object target, string method, params object[] args) => persistent.Add((target, method, args));
        internal UnityEventBase CopyPersistent(Func<object, object> remap)
        {
            UnityEventBase e = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach ((Object t, string m, object[] a) in persistent) e.persistent.Add(((Object)remap(t), m, a));
            return e;
        }
        protected void Run(params object[] args)
        {
            foreach ((Object t, string m, object[] a) in persistent.ToArray())
            {
                object[] use = a.Length > 0 ? a : args;
                System.Reflection.MethodInfo mi = t.GetType().GetMethods().FirstOrDefault(x => x.Name == m && x.GetParameters().Length == use.Length);
                try { mi.Invoke(t, use); }
                catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
            foreach (Delegate d in calls.ToArray())
                try { d.DynamicInvoke(args); }
                catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction a) => calls.Add(a);
        public void RemoveListener(UnityAction a) => calls.Remove(a);
        public void Invoke() => Run();
    }
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> a) => calls.Add(a);
        public void RemoveListener(UnityAction<T0> a) => calls.Remove(a);
        public void Invoke(T0 a) => Run(a);
    }
    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> a) => calls.Add(a);
        public void RemoveListener(UnityAction<T0, T1> a) => calls.Remove(a);
        public void Invoke(T0 a, T1 b) => Run(a, b);
    }
    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> a) => calls.Add(a);
        public void RemoveListener(UnityAction<T0, T1, T2> a) => calls.Remove(a);
        public void Invoke(T0 a, T1 b, T2 c) => Run(a, b, c);
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public bool IsActive() => isActiveAndEnabled;
    }

    public class BaseEventData { public GameObject selectedObject; }
    public enum PointerButton { Left, Right, Middle }
    public class PointerEventData : BaseEventData
    {
        public Vector2 position, delta, pressPosition;
        public int pointerId, clickCount;
        public PointerButton button;
        public GameObject pointerPress, pointerEnter, pointerDrag;
        /// <summary>
        /// The event system argument is dropped here, while Unity keeps it on the event data.
        /// </summary>
        public PointerEventData(EventSystem es) { }
    }

    /// <summary>Answers IsPointerOverGameObject from what the host says.</summary>
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current;
        public static bool pointerOverUI;
        public int pixelDragThreshold = 10;
        public GameObject currentSelectedGameObject { get; private set; }
        protected void Awake() { current = this; }
        public bool IsPointerOverGameObject() => pointerOverUI;
        public bool IsPointerOverGameObject(int pointerId) => pointerOverUI;
        /// <summary>
        /// Only stores the object here; Unity also sends deselect and select events to the old and
        /// new selection.
        /// </summary>
        public void SetSelectedGameObject(GameObject g) { currentSelectedGameObject = g; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData d); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData d); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData d); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData d); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData d); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData d); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData d); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData d); }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel }
    public class EventTrigger : MonoBehaviour
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
        [Serializable] public class Entry { public EventTriggerType eventID; public TriggerEvent callback = new TriggerEvent(); }
        public List<Entry> triggers = new List<Entry>();
        /// <summary>What the event system does when the pointer does this to the object.</summary>
        public void Raise(EventTriggerType type, BaseEventData data)
        {
            foreach (Entry e in triggers.ToArray()) if (e.eventID == type) e.callback.Invoke(data);
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public Material material;
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>();
        public virtual void SetVerticesDirty() { }
        public virtual void SetAllDirty() { }
        /// <summary>
        /// Both cross-fades set color at once and ignore duration and time scale; Unity fades the
        /// CanvasRenderer's color over time and leaves the color field alone.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { color.a = alpha; }
        public void CrossFadeColor(Color c, float duration, bool ignoreTimeScale, bool useAlpha) { color = c; }
    }
    public class MaskableGraphic : Graphic { public bool maskable = true; }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public class Font : Object { }
    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public Font font;
        public bool resizeTextForBestFit, supportRichText = true;
        public float preferredWidth => text.Length * fontSize * 0.5f;
        public float preferredHeight => (text.Count(c => c == '\n') + 1) * fontSize * 1.2f;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public Sprite sprite, overrideSprite;
        public Type type;
        public FillMethod fillMethod;
        public float fillAmount = 1;
        public bool preserveAspect, fillClockwise = true;
        public float alphaHitTestMinimumThreshold;
        public void SetNativeSize() { if (sprite != null) rectTransform.sizeDelta = sprite.rect.size; }
    }
    public class RawImage : MaskableGraphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0, 0, 1, 1);
        public void SetNativeSize() { if (texture != null) rectTransform.sizeDelta = new Vector2(texture.width, texture.height); }
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f), pressedColor = new Color(0.78f, 0.78f, 0.78f),
            selectedColor = new Color(0.96f, 0.96f, 0.96f), disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f), colorMultiplier = 1, fadeDuration = 0.1f
        };
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;
        public ColorBlock colors = ColorBlock.defaultColorBlock;
        public Image image { get { return targetGraphic as Image ?? GetComponent<Image>(); } set { targetGraphic = value; } }
        public void Select() { EventSystem.current?.SetSelectedGameObject(gameObject); }
        /// <summary>
        /// Only the flag counts here; Unity also returns false when a parent CanvasGroup turns
        /// interaction off.
        /// </summary>
        public bool IsInteractable() => interactable;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>A click as the event system gives it: only on an active, interactable button.</summary>
        public void Press() { if (isActiveAndEnabled && interactable) onClick.Invoke(); }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group;
        bool _isOn;
        /// <summary>
        /// The group is ignored here, so other toggles in it are not switched off, unlike Unity.
        /// </summary>
        public bool isOn { get { return _isOn; } set { if (_isOn == value) return; _isOn = value; onValueChanged.Invoke(value); } }
        public void SetIsOnWithoutNotify(bool v) { _isOn = v; }
    }
    public class ToggleGroup : UIBehaviour { public bool allowSwitchOff; }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue = 0, maxValue = 1;
        public bool wholeNumbers;
        public RectTransform fillRect, handleRect;
        float _value;
        public float normalizedValue { get { return maxValue == minValue ? 0 : (value - minValue) / (maxValue - minValue); } set { this.value = minValue + (maxValue - minValue) * value; } }
        public float value
        {
            get { return _value; }
            set
            {
                float v = Mathf.Clamp(value, Math.Min(minValue, maxValue), Math.Max(minValue, maxValue));
                if (wholeNumbers) v = Mathf.Round(v);
                if (v == _value) return;
                _value = v;
                onValueChanged.Invoke(v);
            }
        }
        /// <summary>
        /// Unlike Unity, this skips the rounding that wholeNumbers applies in the value setter.
        /// </summary>
        public void SetValueWithoutNotify(float v) { _value = Mathf.Clamp(v, minValue, maxValue); }
    }

    public class Scrollbar : Selectable { public float value, size; }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public ContentType contentType;
        public LineType lineType;
        public int characterLimit;
        public Graphic placeholder;
        public Text textComponent;
        public int caretPosition;
        public bool readOnly;
        public bool isFocused { get; private set; }
        string _text = "";
        public string text
        {
            get { return _text; }
            set
            {
                value = value ?? "";
                // The text is stored as given; Unity's setter also trims it to characterLimit and
                // filters its characters.
                if (_text == value) return;
                _text = value;
                if (textComponent != null) textComponent.text = value;
                onValueChanged.Invoke(value);
            }
        }
        public void SetTextWithoutNotify(string v) { _text = v ?? ""; if (textComponent != null) textComponent.text = _text; }
        /// <summary>
        /// Focus is set at once here; Unity's input field only becomes focused on its next update.
        /// </summary>
        public void ActivateInputField() { isFocused = true; }
        public void DeactivateInputField() { isFocused = false; }
        /// <summary>The user ends the edit: onEndEdit with the text.</summary>
        public void EndEdit() { isFocused = false; onEndEdit.Invoke(text); }
    }

    public class Dropdown : Selectable
    {
        [Serializable] public class OptionData { public string text; public Sprite image; public OptionData() { } public OptionData(string text) { this.text = text; } }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        public DropdownEvent onValueChanged = new DropdownEvent();
        public List<OptionData> options = new List<OptionData>();
        public Text captionText;
        int _value;
        public int value
        {
            get { return _value; }
            set
            {
                int v = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1);
                if (v == _value) return;
                _value = v;
                RefreshShownValue();
                onValueChanged.Invoke(v);
            }
        }
        /// <summary>
        /// The index is not clamped here, while Unity clamps it to the option range.
        /// </summary>
        public void SetValueWithoutNotify(int v) { _value = v; RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); _value = 0; RefreshShownValue(); }
        public void AddOptions(List<string> o) { options.AddRange(o.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void AddOptions(List<OptionData> o) { options.AddRange(o); RefreshShownValue(); }
        public void RefreshShownValue() { if (captionText != null) captionText.text = _value < options.Count ? options[_value].text : ""; }
        /// <summary>
        /// Show and Hide do nothing here; Unity builds and removes the option list.
        /// </summary>
        public void Show() { }
        public void Hide() { }
    }

    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        public RectTransform content, viewport;
        public bool horizontal = true, vertical = true, inertia = true;
        public Vector2 velocity;
        public float scrollSensitivity = 1;
        Vector2 _normalized = new Vector2(0, 1);
        /// <summary>
        /// Only the stored position changes and the event fires; Unity also moves content within
        /// the viewport.
        /// </summary>
        public Vector2 normalizedPosition { get { return _normalized; } set { if (_normalized == value) return; _normalized = value; onValueChanged.Invoke(value); } }
        public float verticalNormalizedPosition { get { return _normalized.y; } set { normalizedPosition = new Vector2(_normalized.x, value); } }
        public float horizontalNormalizedPosition { get { return _normalized.x; } set { normalizedPosition = new Vector2(value, _normalized.y); } }
        public void StopMovement() { velocity = Vector2.zero; }
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public ScaleMode uiScaleMode;
        public float scaleFactor = 1, matchWidthOrHeight;
        public Vector2 referenceResolution = new Vector2(800, 600);
    }
    public class GraphicRaycaster : UIBehaviour { }
    public class Mask : UIBehaviour { public bool showMaskGraphic = true; }
    public class RectMask2D : UIBehaviour { }
    public class LayoutGroup : UIBehaviour { public RectOffset padding = new RectOffset(); }
    public class HorizontalOrVerticalLayoutGroup : LayoutGroup { public float spacing; }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class GridLayoutGroup : LayoutGroup { public Vector2 cellSize = new Vector2(100, 100), spacing; }
    public class ContentSizeFitter : UIBehaviour { }
    public class LayoutElement : UIBehaviour { public float minWidth, minHeight, preferredWidth, preferredHeight, flexibleWidth, flexibleHeight; }
    /// <summary>
    /// Both do nothing here, so layout groups never arrange their children, whereas Unity rebuilds
    /// the layout.
    /// </summary>
    public static class LayoutRebuilder { public static void ForceRebuildLayoutImmediate(RectTransform rt) { } public static void MarkLayoutForRebuild(RectTransform rt) { } }
}

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public class RectOffset { public int left, right, top, bottom; }
}
