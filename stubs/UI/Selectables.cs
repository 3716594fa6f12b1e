// Stand-in for Unity's UnityEngine.UI selectables: Selectable, Button, Toggle, Slider, Scrollbar, ScrollRect,
// Dropdown and InputField. They hold their state; Button, Toggle and Dropdown answer the host's pointer click, and a
// Slider the pointer pressed and dragged along it, as Unity's do (only when active and interactable, a parent
// CanvasGroup counting); value changes fire onValueChanged.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        /// <summary>
        /// Every enabled CanvasGroup up to the root counts here; Unity's stops at a group with
        /// ignoreParentGroups set, which this CanvasGroup lacks.
        /// </summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.interactable) return false;
            }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [SerializeField] private UnityEvent m_OnClick = new UnityEvent();

        public UnityEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [SerializeField] private bool m_IsOn;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    // Left to right, as Unity's default direction: the pointer's place along the slider's rect sets the value.
    public class Slider : Selectable, IPointerDownHandler, IDragHandler
    {
        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float value
        {
            get => m_Value;
            set
            {
                value = value < m_MinValue ? m_MinValue : value > m_MaxValue ? m_MaxValue : value;
                if (m_Value == value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }

        public float normalizedValue => m_MaxValue == m_MinValue ? 0f : (m_Value - m_MinValue) / (m_MaxValue - m_MinValue);

        public void OnPointerDown(PointerEventData eventData) => OnDrag(eventData);

        /// <summary>
        /// Any pointer button moves the slider here; Unity's reacts only to the left button.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            var corners = new Vector3[4];
            ((RectTransform)transform).GetWorldCorners(corners);
            float t = Mathf.Clamp01((eventData.position.x - corners[0].x) / (corners[3].x - corners[0].x));
            value = m_MinValue + (m_MaxValue - m_MinValue) * t;
        }
    }

    public class Scrollbar : Selectable { }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private float m_VerticalNormalizedPosition = 1f;

        /// <summary>
        /// Only a stored number here, neither clamped nor tied to content; Unity's derives it from
        /// the content and viewport bounds, and its setter moves the content.
        /// </summary>
        public float verticalNormalizedPosition
        {
            get => m_VerticalNormalizedPosition;
            set => m_VerticalNormalizedPosition = value;
        }
    }

    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();

        public int value
        {
            get => m_Value;
            set
            {
                if (value == m_Value || m_Options.Count == 0) return;
                m_Value = Math.Clamp(value, 0, m_Options.Count - 1);
                onValueChanged.Invoke(m_Value);
            }
        }

        public void AddOptions(List<string> options)
        {
            foreach (var o in options) m_Options.Add(new OptionData(o));
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
                DropdownList.Open(this, m_Options.ConvertAll(o => o.text), m_Value, index => value = index,
                    (label, text) => label.AddComponent<Text>().text = text);
        }
    }

    // The option list that a click on a dropdown opens, as Unity's and TMP's do: a "Dropdown List" child with a Toggle
    // "Item i: text" per option (its "Item Label" shows the text); clicking an item picks that option and closes the list.
    internal static class DropdownList
    {
        public static void Open(Selectable owner, List<string> texts, int current, Action<int> pick, Action<GameObject, string> label)
        {
            if (owner.transform.Find("Dropdown List") != null) return;
            // No blocker is made, so the list closes only when an item is picked; Unity adds a
            // full-screen Blocker whose click hides the list.
            var list = new GameObject("Dropdown List");
            list.AddComponent<RectTransform>();
            list.transform.SetParent(owner.transform, false);
            for (int i = 0; i < texts.Count; i++)
            {
                int index = i;
                var item = new GameObject("Item " + i + ": " + texts[i]);
                item.AddComponent<RectTransform>();
                item.transform.SetParent(list.transform, false);
                var itemLabel = new GameObject("Item Label");
                itemLabel.AddComponent<RectTransform>();
                label(itemLabel, texts[i]);
                itemLabel.transform.SetParent(item.transform, false);
                var toggle = item.AddComponent<Toggle>();
                toggle.isOn = i == current;
                toggle.onValueChanged.AddListener(_ => { Object.Destroy(list); pick(index); });
            }
        }
    }

    /// <summary>
    /// InputField has no text or edit events here, only the inherited interactable state.
    /// </summary>
    public class InputField : Selectable { }
}
