// Stand-in for TextMesh Pro (TMPro): TMP_Text with its UI (TextMeshProUGUI) and world-space (TextMeshPro) forms,
// TMP_TextInfo, TMP_FontAsset, TMP_InputField and TMP_Dropdown. They hold their state; nothing is rendered, so the
// text info counts lines from the text itself.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject { }

    public class TMP_TextInfo
    {
        public int lineCount;
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected TMP_FontAsset m_fontAsset;

        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public TMP_FontAsset font { get => m_fontAsset; set => m_fontAsset = value; }

        public TMP_TextInfo textInfo =>
            new TMP_TextInfo { lineCount = string.IsNullOrEmpty(m_text) ? 0 : m_text.Split('\n').Length };

        public void ForceMeshUpdate() { }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        [SerializeField] private string m_Text = "";
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
        private bool focused;

        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (m_Text == value) return;
                m_Text = value;
                onValueChanged.Invoke(value);
            }
        }

        public void ActivateInputField() => focused = true;

        // Leaving the field ends the edit, as in TMP: onEndEdit runs when the field had the focus.
        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!focused) return;
            focused = false;
            onEndEdit.Invoke(m_Text);
        }
    }

    // A click opens the option list as TMP does: a "Dropdown List" child with a Toggle "Item i: text" per option
    // (its "Item Label" shows the text); clicking an item selects that option and closes the list.
    public class TMP_Dropdown : Selectable, IPointerClickHandler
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

        public List<OptionData> options { get => m_Options; set => m_Options = value; }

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

        public void RefreshShownValue() { }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            if (transform.Find("Dropdown List") != null) return;
            var list = new GameObject("Dropdown List");
            list.AddComponent<RectTransform>();
            list.transform.SetParent(transform, false);
            for (int i = 0; i < m_Options.Count; i++)
            {
                int index = i;
                var item = new GameObject("Item " + i + ": " + m_Options[i].text);
                item.AddComponent<RectTransform>();
                item.transform.SetParent(list.transform, false);
                var label = new GameObject("Item Label");
                label.AddComponent<TextMeshProUGUI>().text = m_Options[i].text;
                label.transform.SetParent(item.transform, false);
                var toggle = item.AddComponent<Toggle>();
                toggle.isOn = i == m_Value;
                toggle.onValueChanged.AddListener(_ => { Destroy(list); value = index; });
            }
        }
    }
}
