// Stand-in for Unity's UI (UnityEngine.UI), events (UnityEngine.Events) and event system (UnityEngine.EventSystems):
// blank UI that holds its values (texts, sprites, toggles, fill amounts) so that the host can show and tap it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        /// <summary>
        /// Always 0 in this stub; Unity counts the listeners set up in the Inspector.
        /// </summary>
        public int GetPersistentEventCount() { return 0; }
    }

    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveListener(UnityAction call) { calls.Remove(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void Invoke()
        {
            foreach (UnityAction call in calls.ToList())
                try { call(); } catch (Exception e) { Debug.LogException(e); }
        }
        internal int Count { get { return calls.Count; } }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToList())
                try { call(arg0); } catch (Exception e) { Debug.LogException(e); }
        }
    }
}

namespace UnityEngine.EventSystems
{
    using UnityEngine.Events;

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        static EventSystem blank;
        /// <summary>
        /// Created on first use, so it is never null here, unlike Unity, where it is null when no
        /// EventSystem is in the scene.
        /// </summary>
        public static EventSystem current { get { return blank ?? (blank = new EventSystem()); } }
        public GameObject currentSelectedGameObject { get; private set; }
        /// <summary>
        /// This only records the object, while Unity also sends deselect and select events to the
        /// old and new selection.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) { currentSelectedGameObject = selected; }
        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
    }

    public class EventTrigger : MonoBehaviour
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get { return (h, e) => h.OnPointerClick((PointerEventData)e); } }
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get { return (h, e) => h.OnPointerDown((PointerEventData)e); } }
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get { return (h, e) => h.OnPointerUp((PointerEventData)e); } }
        public static EventFunction<ISelectHandler> selectHandler { get { return (h, e) => h.OnSelect(e); } }
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            // This calls every component of the type, disabled ones too, while Unity skips
            // components that are not active and enabled.
            T[] handlers = target.GetComponents<T>();
            foreach (T h in handlers) functor(h, eventData);
            return handlers.Length > 0;
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public abstract class Graphic : UnityEngine.EventSystems.UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public Material material;
        /// <summary>
        /// The alpha is set on the color at once, while Unity fades the renderer's alpha over the
        /// duration and leaves color as it is.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { color.a = alpha; }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
        public Font font;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool resizeTextForBestFit, supportRichText = true;
        public override string Describe() { return "Text \"" + text + "\""; }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite, overrideSprite;
        public float fillAmount = 1f;
        public bool preserveAspect;
        public Type type;
        public override string Describe()
        {
            return "Image " + (sprite == null ? "none" : "'" + sprite.name + "'") + (fillAmount < 1f ? " fill " + fillAmount.ToString("0.00") : "");
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
        public override string Describe() { return "RawImage " + color; }
    }

    public class Selectable : UnityEngine.EventSystems.UIBehaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;
        public bool IsInteractable() { return interactable && enabled; }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public override string Describe() { return "Button" + (interactable ? "" : " (not interactable)"); }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;
        public bool isOn
        {
            get { return m_IsOn; }
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }
        public override string Describe() { return "Toggle " + (m_IsOn ? "on" : "off"); }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue, maxValue = 1f;
        [SerializeField] float m_Value;
        /// <summary>
        /// This neither clamps to minValue..maxValue nor skips an unchanged value, so each
        /// assignment fires onValueChanged; Unity clamps, and fires only on a change.
        /// </summary>
        public float value { get { return m_Value; } set { m_Value = value; onValueChanged.Invoke(value); } }
        public override string Describe() { return "Slider " + m_Value.ToString("0.00"); }
    }

    public class Scrollbar : Selectable
    {
        public float value, size;
    }

    public class InputField : Selectable, UnityEngine.EventSystems.IPointerClickHandler
    {
        public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData) { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public Text textComponent;
        public int characterLimit;
        [SerializeField] string m_Text = "";
        public string text
        {
            get { return m_Text; }
            // characterLimit is not applied here, while Unity cuts the text to the limit.
            set { m_Text = value ?? ""; if (textComponent != null) textComponent.text = m_Text; onValueChanged.Invoke(m_Text); }
        }
        /// <summary>
        /// Never focused here, and these two methods and OnPointerClick do nothing; in Unity they
        /// focus the field for typing.
        /// </summary>
        public bool isFocused { get { return false; } }
        public void ActivateInputField() { }
        public void Select() { }
        public override string Describe() { return "InputField \"" + m_Text + "\""; }
    }

    public class Dropdown : Selectable
    {
        /// <summary>
        /// A plain field, so setting it fires no event and is not clamped, unlike Unity's
        /// Dropdown.value.
        /// </summary>
        public int value;
    }

    public class ScrollRect : UnityEngine.EventSystems.UIBehaviour
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        public enum ScrollbarVisibility { Permanent, AutoHide, AutoHideAndExpandViewport }
        public MovementType movementType = MovementType.Elastic;
        public ScrollbarVisibility verticalScrollbarVisibility;
        public RectTransform content;
        public Vector2 normalizedPosition;
        /// <summary>
        /// Setting a position only stores it; Unity's ScrollRect moves its content to match.
        /// </summary>
        public float verticalNormalizedPosition { get { return normalizedPosition.y; } set { normalizedPosition.y = value; } }
        public float horizontalNormalizedPosition { get { return normalizedPosition.x; } set { normalizedPosition.x = value; } }
    }

    public class Mask : UnityEngine.EventSystems.UIBehaviour { public bool showMaskGraphic = true; }
    public class BaseMeshEffect : UnityEngine.EventSystems.UIBehaviour { }
    public class Shadow : BaseMeshEffect { public Color effectColor = new Color(0, 0, 0, 0.5f); public Vector2 effectDistance = new Vector2(1, -1); }
    public class Outline : Shadow { }

    public abstract class LayoutGroup : UnityEngine.EventSystems.UIBehaviour { }
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { public float spacing; }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class GridLayoutGroup : LayoutGroup { public Vector2 cellSize = new Vector2(100, 100), spacing; }
    public class LayoutElement : UnityEngine.EventSystems.UIBehaviour { public float preferredHeight, preferredWidth; }

    public class ContentSizeFitter : UnityEngine.EventSystems.UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode horizontalFit, verticalFit;
        /// <summary>
        /// Does nothing here, while Unity sizes the RectTransform to its content.
        /// </summary>
        public void SetLayoutVertical() { }
    }

    public class GraphicRaycaster : UnityEngine.EventSystems.UIBehaviour { }

    public class CanvasScaler : UnityEngine.EventSystems.UIBehaviour
    {
        public float scaleFactor = 1f, matchWidthOrHeight;
        public Vector2 referenceResolution = new Vector2(800, 600);
    }
}
