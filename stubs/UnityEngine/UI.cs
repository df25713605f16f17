// Stand-in of Unity's UI: components that keep their state and raise their events; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// UI controls keep their values and raise their UnityEvents when a value changes through the
    /// notifying setters. The WithoutNotify methods change the same state silently. Switching a
    /// grouped toggle on switches the group's other toggles off.
    /// </summary>
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public Material material;
        public bool raycastTarget = true;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }


    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Font font;
        public int fontSize = 14;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool resizeTextForBestFit;
        public int resizeTextMaxSize = 40;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite;
        public Type type;
        public float fillAmount = 1f;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0, 0, 1, 1);
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
        public static ColorBlock defaultColorBlock { get { return new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.white, selectedColor = Color.white, disabledColor = Color.gray, colorMultiplier = 1, fadeDuration = 0.1f }; } }
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite, pressedSprite, selectedSprite, disabledSprite;
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        [SerializeField] bool m_Interactable = true;
        public Graphic targetGraphic;
        public Transition transition = Transition.ColorTint;
        public ColorBlock colors = ColorBlock.defaultColorBlock;
        public SpriteState spriteState;
        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public virtual bool IsInteractable()
        {
            foreach (CanvasGroup g in GetComponentsInParent<CanvasGroup>(true))
            {
                if (!g.interactable) return false;
                if (g.ignoreParentGroups) break;
            }
            return m_Interactable;
        }
        public virtual void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
        /// <summary>
        /// The pointer handlers do nothing here, so no colour tint or sprite swap ever happens;
        /// Unity applies the transition to targetGraphic.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>
        /// eventData is ignored, so a click with any pointer button counts; Unity's Button reacts
        /// only to the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable()) onClick.Invoke();
        }
        public virtual void OnSubmit(BaseEventData eventData) { OnPointerClick(null); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        public ToggleGroup group
        {
            get { return m_Group; }
            set { if (m_Group != null) m_Group.m_toggles.Remove(this); m_Group = value; if (value != null) { value.m_toggles.Add(this); if (m_IsOn) value.NotifyToggleOn(this); } }
        }
        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }
        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }
        void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            if (!value && m_Group != null && !m_Group.allowSwitchOff && m_Group.m_toggles.All(t => t == this || !t.m_IsOn) && isActiveAndEnabled) return;
            m_IsOn = value;
            if (value && m_Group != null) m_Group.NotifyToggleOn(this, notify);
            if (notify) onValueChanged.Invoke(value);
        }
        public virtual void OnPointerClick(PointerEventData eventData) { if (isActiveAndEnabled && IsInteractable()) isOn = !isOn; }
    }

    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> m_toggles = new List<Toggle>();
        public bool allowSwitchOff;
        internal void NotifyToggleOn(Toggle toggle, bool notify = true)
        {
            foreach (Toggle t in m_toggles.ToArray())
                if (t != toggle && t.isOn) { if (notify) { bool keep = allowSwitchOff; allowSwitchOff = true; t.isOn = false; allowSwitchOff = keep; } else t.SetIsOnWithoutNotify(false); }
        }
    }

    public class Slider : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public RectTransform fillRect, handleRect;
        public Direction direction;
        [SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
        [SerializeField] bool m_WholeNumbers;
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, false); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, false); } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value, false); } }
        public virtual float value { get { return m_Value; } set { Set(value, true); } }
        public void SetValueWithoutNotify(float v) { Set(v, false); }
        /// <summary>
        /// Only the value changes here: fillRect and handleRect are never moved, while Unity
        /// repositions them on each change.
        /// </summary>
        protected virtual void Set(float v, bool notify)
        {
            v = Mathf.Clamp(v, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (notify) onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        public ScrollEvent onValueChanged = new ScrollEvent();
        [SerializeField] float m_Value;
        /// <summary>
        /// size is a plain field here; Unity clamps it to 0..1.
        /// </summary>
        public float size = 0.2f;
        public float value { get { return m_Value; } set { float v = Mathf.Clamp01(value); if (m_Value == v) return; m_Value = v; onValueChanged.Invoke(v); } }
        public void SetValueWithoutNotify(float v) { m_Value = Mathf.Clamp01(v); }
    }


    public class Dropdown : Selectable, IPointerClickHandler
    {
        public class OptionData
        {
            public string text;
            public Sprite image;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(Sprite image) { this.image = image; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        public DropdownEvent onValueChanged = new DropdownEvent();
        public Text captionText, itemText;
        public RectTransform template;
        public List<OptionData> options = new List<OptionData>();
        [SerializeField] int m_Value;
        public int value { get { return m_Value; } set { Set(value, true); } }
        public void SetValueWithoutNotify(int v) { Set(v, false); }
        void Set(int v, bool notify)
        {
            v = Mathf.Clamp(v, 0, Mathf.Max(0, options.Count - 1));
            if (m_Value == v && notify) { RefreshShownValue(); return; }
            m_Value = v;
            RefreshShownValue();
            if (notify) onValueChanged.Invoke(v);
        }
        public void RefreshShownValue()
        {
            if (captionText != null) captionText.text = options.Count > m_Value ? options[m_Value].text : "";
        }
        public void ClearOptions() { options.Clear(); m_Value = 0; RefreshShownValue(); }
        public void AddOptions(List<string> list) { options.AddRange(list.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void AddOptions(List<OptionData> list) { options.AddRange(list); RefreshShownValue(); }
        public void AddOptions(List<Sprite> list) { options.AddRange(list.Select(s => new OptionData(s))); RefreshShownValue(); }
        /// <summary>
        /// Show and Hide do nothing here, so no option list is built from template, unlike Unity.
        /// </summary>
        public void Show() { }
        public void Hide() { }
        /// <summary>
        /// A click does nothing here; in Unity it opens the option list.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public Text textComponent;
        public Graphic placeholder;
        public ContentType contentType;
        public int characterLimit;
        public bool isFocused { get; private set; }
        [SerializeField] string m_Text = "";
        public string text
        {
            get { return m_Text; }
            // contentType is not applied to the text here; Unity's InputField validates the
            // characters for types such as IntegerNumber.
            set
            {
                string v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (m_Text == v) return;
                m_Text = v;
                if (textComponent != null) textComponent.text = v;
                onValueChanged.Invoke(v);
            }
        }
        public void ActivateInputField() { isFocused = true; }
        public void DeactivateInputField() { if (isFocused) { isFocused = false; onEndEdit.Invoke(m_Text); } }
    }


    public class GraphicRaycaster : UIBehaviour { }

    public abstract class LayoutGroup : UIBehaviour
    {
    }
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
    }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class Shadow : UIBehaviour { public Color effectColor = new Color(0, 0, 0, 0.5f); }
    public class Outline : Shadow { }
}

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Font : Object { }

    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }


    public sealed class Canvas : Behaviour
    {
        public int sortingOrder;
        public int targetDisplay;
        public float scaleFactor = 1f;
    }
}
