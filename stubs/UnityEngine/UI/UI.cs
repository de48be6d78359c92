// Stand-in for Unity's UnityEngine.UI components: graphics, texts, buttons, sliders, toggles, scroll views, layout.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        // A UI object always has a RectTransform: one is put in place of a plain Transform on first use.
        public RectTransform rectTransform { get { return transform as RectTransform ?? gameObject.AddComponent<RectTransform>(); } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        [SerializeField] float m_FillAmount = 1f;
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class Text : Graphic
    {
        public string text = "";
        public TextAnchor alignment = TextAnchor.UpperLeft;
        public int fontSize = 14;
        // No font metrics here: half the font size per character.
        public float preferredWidth { get { return (text == null ? 0 : text.Length) * fontSize * 0.5f; } }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        [SerializeField] Image m_Image;
        public Image image
        {
            get
            {
                if (m_Image == null) m_Image = GetComponent<Image>();
                // This stub adds an Image when none is found. Unity's Selectable.image only
                // returns the target graphic as an Image, which is null when there is none.
                if (m_Image == null) m_Image = gameObject.AddComponent<Image>();
                return m_Image;
            }
            set { m_Image = value; }
        }
        /// <summary>
        /// Does nothing here. In Unity, Select makes this the current EventSystem's selected
        /// object.
        /// </summary>
        public virtual void Select() { }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        [NonSerialized] ButtonClickedEvent m_OnClick;
        public ButtonClickedEvent onClick { get { return m_OnClick ?? (m_OnClick = new ButtonClickedEvent()); } set { m_OnClick = value; } }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public float minValue = 0f, maxValue = 1f;
        [SerializeField] float m_Value;
        [NonSerialized] SliderEvent m_OnValueChanged;
        public SliderEvent onValueChanged { get { return m_OnValueChanged ?? (m_OnValueChanged = new SliderEvent()); } set { m_OnValueChanged = value; } }
        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        [NonSerialized] ToggleEvent m_OnValueChanged;
        public ToggleEvent onValueChanged { get { return m_OnValueChanged ?? (m_OnValueChanged = new ToggleEvent()); } set { m_OnValueChanged = value; } }

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                m_Group = value;
                if (value == null) return;
                value.RegisterToggle(this);
                if (m_IsOn) value.NotifyToggleOn(this);
            }
        }

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                // In a group that allows no switch-off, the last toggle on stays on.
                if (!value && m_Group != null && !m_Group.allowSwitchOff && !m_Group.AnyOtherOn(this)) value = true;
                if (value == m_IsOn) return;
                m_IsOn = value;
                if (value && m_Group != null) m_Group.NotifyToggleOn(this);
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        public bool allowSwitchOff;
        [NonSerialized] List<Toggle> m_Toggles;
        List<Toggle> toggles { get { return m_Toggles ?? (m_Toggles = new List<Toggle>()); } }

        public void RegisterToggle(Toggle toggle) { if (!toggles.Contains(toggle)) toggles.Add(toggle); }

        internal bool AnyOtherOn(Toggle toggle) { return toggles.Exists(t => t != toggle && t != null && t.isOn); }

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (var t in toggles.ToArray())
                if (t != toggle && t != null && t.isOn) t.isOn = false;
        }
    }

    public class Scrollbar : Selectable { }

    public class ScrollRect : MonoBehaviour
    {
        public Vector2 velocity;
        public Scrollbar horizontalScrollbar, verticalScrollbar;
    }

    public class CanvasScaler : MonoBehaviour { }

    /// <summary>
    /// Empty in this stub. Unity's GridLayoutGroup sizes and places the child RectTransforms in a
    /// grid.
    /// </summary>
    public class GridLayoutGroup : MonoBehaviour { }
}
