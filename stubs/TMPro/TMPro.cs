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

    // A click gives the field the focus; the host's typing replaces its text a character at a time (onValueChanged
    // for each change) and Enter ends the edit.
    public class TMP_InputField : Selectable, IPointerClickHandler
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

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) ActivateInputField();
        }

        // Leaving the field ends the edit, as in TMP: onEndEdit runs when the field had the focus.
        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!focused) return;
            focused = false;
            onEndEdit.Invoke(m_Text);
        }
    }

    // A click opens the option list as TMP does (see DropdownList); clicking an item selects that option.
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
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
                DropdownList.Open(this, m_Options.ConvertAll(o => o.text), m_Value, index => value = index,
                    (label, text) => label.AddComponent<TextMeshProUGUI>().text = text);
        }
    }
}
