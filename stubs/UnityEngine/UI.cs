// Stand-in for Unity's UI: UnityEvent, the uGUI components (values kept, events raised), and the
// EventSystem (pointer events are sent by the Player or a test, as a user's clicks would be).
// Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        [Serializable] class PersistentCall { public Object target; public string methodName; public string stringArgument; }
        [SerializeField] List<PersistentCall> persistentCalls = new List<PersistentCall>();
        /// <summary>A listener set in the inspector: kept through Instantiate and pointed at the copy; a
        /// string argument set there is what the method gets.</summary>
        public void AddPersistentListener(Object target, string methodName, string stringArgument = null) => persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, stringArgument = stringArgument });
        protected void InvokePersistent(params object[] args)
        {
            foreach (var call in persistentCalls.ToList())
                if (call.target != null && call.stringArgument != null)
                    StandIn.Engine.CallMethod(call.target, call.methodName, new object[] { call.stringArgument });
                else if (call.target != null)
                    StandIn.Engine.CallMethod(call.target, call.methodName, StandIn.Engine.FindMethod(call.target, call.methodName, args.Length) != null ? args : null);
        }
    }
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke() { InvokePersistent(); foreach (var c in calls.ToList()) c(); }
    }
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke(T0 arg) { InvokePersistent(arg); foreach (var c in calls.ToList()) c(arg); }
    }
    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        readonly List<UnityAction<T0, T1, T2>> calls = new List<UnityAction<T0, T1, T2>>();
        public void AddListener(UnityAction<T0, T1, T2> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => calls.Remove(call);
        public void Invoke(T0 a, T1 b, T2 c) { InvokePersistent(a, b, c); foreach (var call in calls.ToList()) call(a, b, c); }
    }
}

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        /// <summary>
        /// Maps straight onto localPosition whatever the anchors; in Unity it is measured from the
        /// anchor reference point, so the two differ whenever that point is not the parent's local
        /// origin.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// offsetMin and offsetMax are plain stored values here; in Unity they are derived from,
        /// and write back to, anchoredPosition and sizeDelta.
        /// </summary>
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
        /// <summary>
        /// Built from sizeDelta and pivot alone; in Unity the size also takes in the parent's size
        /// when the anchors are apart. Example: sizeDelta (100, 100) and pivot (0.5, 0.5) give a
        /// rect from (-50, -50), 100 by 100.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = TransformPoint(new Vector3(r.x, r.y, 0));
            corners[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0));
            corners[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0));
            corners[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0));
        }
    }
    public static class RectTransformUtility
    {
        /// <summary>
        /// The camera is ignored and world corners are compared with the screen point directly; in
        /// Unity a given camera projects the corners to the screen first.
        /// </summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam = null)
        {
            var c = new Vector3[4];
            rect.GetWorldCorners(c);
            return screenPoint.x >= c[0].x && screenPoint.x <= c[2].x && screenPoint.y >= c[0].y && screenPoint.y <= c[2].y;
        }
        /// <summary>The screen point on the rectangle's plane (a screen-space canvas: no camera projection).</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            return true;
        }
        /// <summary>The screen point in the rect's local space (an overlay canvas: screen and world coincide).</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        /// <summary>
        /// Does nothing here; in Unity it rebuilds the layout and graphics of all canvases.
        /// </summary>
        public static void ForceUpdateCanvases() { }
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public Canvas rootCanvas { get { Canvas root = this; for (Transform t = transform.parent; t != null; t = t.parent) root = t.GetComponent<Canvas>() ?? root; return root; } }
    }
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
    public class Font : Object { }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public Material material { get; set; } = new Material();
        public RectTransform rectTransform => GetComponent<RectTransform>();
        /// <summary>
        /// Sets the alpha at once, on color itself; Unity fades over the duration on the
        /// CanvasRenderer and leaves color unchanged.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => color = new Color(color.r, color.g, color.b, alpha);
        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) => color = useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, color.a);
    }
    public class MaskableGraphic : Graphic { }
    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }
    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
    }
    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
    }
    public class LayoutElement : UIBehaviour
    {
        public float minHeight { get; set; } = -1;
    }
    public class Shadow : UIBehaviour
    {
        public Color effectColor { get; set; } = new Color(0, 0, 0, 0.5f);
        public Vector2 effectDistance { get; set; } = new Vector2(1, -1);
    }
    public class Outline : Shadow { }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
        public float fadeDuration;
        public static ColorBlock defaultColorBlock => new ColorBlock { normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1), pressedColor = new Color(0.78f, 0.78f, 0.78f, 1), selectedColor = new Color(0.96f, 0.96f, 0.96f, 1), disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f), fadeDuration = 0.1f };
    }
    /// <summary>Turning interactable off or on makes the state transition to Disabled or Normal.</summary>
    public class Selectable : UIBehaviour
    {
        protected enum SelectionState { Normal, Highlighted, Pressed, Selected, Disabled }
        bool interactableValue = true;
        public bool interactable { get => interactableValue; set { if (interactableValue == value) return; interactableValue = value; DoStateTransition(value ? SelectionState.Normal : SelectionState.Disabled, false); } }
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        /// <summary>
        /// Only interactable and isActiveAndEnabled count here; in Unity a parent CanvasGroup with
        /// interactable off also makes this false.
        /// </summary>
        public bool IsInteractable() => interactable && isActiveAndEnabled;
        protected virtual void Start() { }
        protected virtual void DoStateTransition(SelectionState state, bool instant) { }
    }
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        public Image image => GetComponent<Image>();
        /// <summary>
        /// Any pointer button clicks here; Unity's Button reacts to the left button only.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) onClick.Invoke(); }
    }
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        ToggleGroup groupRef;
        bool on;
        public ToggleGroup group { get => groupRef; set { groupRef?.toggles.Remove(this); groupRef = value; value?.toggles.Add(this); if (on) value?.NotifyOn(this); } }
        public bool isOn { get => on; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);
        void Set(bool value, bool notify)
        {
            if (on == value) return;
            if (!value && groupRef != null && !groupRef.allowSwitchOff && groupRef.toggles.Count(t => t.on) <= 1) return;
            on = value;
            if (value) groupRef?.NotifyOn(this, notify);
            if (notify) onValueChanged.Invoke(value);
        }
        public void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) isOn = !isOn; }
    }
    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff { get; set; }
        internal void NotifyOn(Toggle t, bool notify = true) { foreach (var o in toggles.Where(o => o != t && o.isOn).ToList()) { bool was = allowSwitchOff; allowSwitchOff = true; if (notify) o.isOn = false; else o.SetIsOnWithoutNotify(false); allowSwitchOff = was; } }
    }
    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        /// <summary>
        /// Changing minValue or maxValue leaves value as it is here; Unity clamps value to the new
        /// range and raises onValueChanged if it moves.
        /// </summary>
        public float minValue { get; set; } = 0f;
        public float maxValue { get; set; } = 1f;
        float v;
        public float value { get => v; set => Set(value, true); }
        public void SetValueWithoutNotify(float input) => Set(input, false);
        void Set(float nv, bool notify)
        {
            nv = Mathf.Clamp(nv, minValue, maxValue);
            if (nv == v) return;
            v = nv;
            if (notify) onValueChanged.Invoke(nv);
        }
    }
    /// <summary>Keeps its scroll position (0 left, 1 right) and velocity; nothing is laid out.</summary>
    public class Dropdown : Selectable
    {
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        int v;
        /// <summary>
        /// Any int is kept and reported here; Unity clamps value to the range of the option list.
        /// </summary>
        public int value { get => v; set { if (v == value) return; v = value; onValueChanged.Invoke(value); } }
    }
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        public bool horizontal { get; set; } = true;
        public float horizontalNormalizedPosition { get; set; }
        public Vector2 velocity { get; set; }
    }
    public class HorizontalLayoutGroup : UIBehaviour
    {
        public float spacing { get; set; }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
    public class BaseEventData { }
    public struct RaycastResult
    {
        public GameObject gameObject;
        public int index;
        public Vector2 screenPosition;
    }
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
        /// <summary>The objects the pointer is over, as the sender sets them.</summary>
        public List<GameObject> hovered { get; } = new List<GameObject>();
    }
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    /// <summary>Turns pointer hits on 2D colliders on and off; hits themselves come from PointerOver.</summary>
    public class Physics2DRaycaster : UIBehaviour { }

    /// <summary>The event system: what is under the pointer is set by the Player or a test (PointerOver).</summary>
    public class EventSystem : UIBehaviour
    {
        static EventSystem currentRef;
        static EventSystem() => StandIn.StandInHooks.OnReset += () => currentRef = null;
        public static EventSystem current { get => currentRef != null ? currentRef : (currentRef = FindObjectOfType<EventSystem>()); set => currentRef = value; }
        /// <summary>The UI objects under the pointer, topmost first.</summary>
        public List<GameObject> PointerOver { get; } = new List<GameObject>();
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
        public bool IsPointerOverGameObject() => PointerOver.Any(g => g != null && g.activeInHierarchy);
        /// <summary>
        /// The pointer id is ignored; Unity answers for that pointer only.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId) => IsPointerOverGameObject();
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            int i = 0;
            foreach (var g in PointerOver.Where(g => g != null && g.activeInHierarchy))
                raycastResults.Add(new RaycastResult { gameObject = g, index = i++, screenPosition = eventData.position });
        }
    }
}
