/*
 * Shows a speech panel over the altar that types a message out one character at a time, then
 * closes itself after a timed delay. ShowDialogueWithDelay checks two gates, clears any earlier
 * dialogue, then hands the text to StartTyping and schedules a named Invoke. LateUpdate keeps the
 * panel placed over the altar each frame, adds characters on the typeSpeed timer, and nudges the
 * background up when the wrapped line count grows. FinishDialogue and HideDialogueSilently both
 * hide the panel and restore the background position, but only FinishDialogue raises
 * onDialogueEnd.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PnAltarTalk : MonoBehaviour
{
    public GameObject talk_msg_text;

    public GameObject icon_tutorial;

    /// <summary>
    /// Seconds per revealed character, used by the LateUpdate timer and in the auto-close time.
    /// </summary>
    public float typeSpeed = 0.05f;

    public GameObject bg;

    public bool isTalking;

    /// <summary>
    /// Raised by FinishDialogue, which ShowDialogueWithDelay also calls, so starting a new dialogue
    /// fires it for the old one.
    /// </summary>
    public Action onDialogueEnd;
    /// <summary>
    /// Background y restored by ResetBgPosition; it is captured once, in Awake or on the first
    /// show.
    /// </summary>
    private float initialBgY;
    /// <summary>
    /// Highest TextMeshPro line count seen while typing; each increase moves the background up one
    /// step.
    /// </summary>
    private int lastLineCount;
    private bool initialPositionCaptured;
    private TextMeshProUGUI messageText;
    private float dialogueDuration;
    private string fullText;
    private Coroutine typingCoroutine;
    private bool isTyping;
    private int charIndex;
    private float typeTimer;

    public void ShowDialogue(string a)
    {
        ShowDialogueWithDelay(2f, a, default(Color), checkChapter: false, iTutorial: false);
    }

    /// <summary>
    /// Undoes every MoveBgUp step. lastLineCount is cleared only when bg is set.
    /// </summary>
    private void ResetBgPosition()
    {
        if (bg != null)
        {
            RectTransform component = bg.GetComponent<RectTransform>();
            Vector2 anchoredPosition = component.anchoredPosition;
            anchoredPosition.y = initialBgY;
            component.anchoredPosition = anchoredPosition;
            lastLineCount = 0;
        }
    }

    public void ClosePanel()
    {
        FinishDialogue();
    }

    private void MoveBgUp(float a)
    {
        RectTransform component = bg.GetComponent<RectTransform>();
        Vector2 anchoredPosition = component.anchoredPosition;
        anchoredPosition.y += a;
        component.anchoredPosition = anchoredPosition;
    }

    /// <summary>
    /// Moves the background once per increase, however many lines were added. With lastLineCount at
    /// 0, the first character (one line) moves it up 5.6.
    /// </summary>
    private void AdjustForLineCount()
    {
        int lineCount = talk_msg_text.GetComponent<TextMeshProUGUI>().textInfo.lineCount;
        if (lineCount > lastLineCount)
        {
            MoveBgUp(5.6f);
            lastLineCount = lineCount;
        }
    }

    public void ShowDialogueWithDelay(float fDelay, string t, Color c = default(Color), bool checkChapter = false, bool iTutorial = false)
    {
        // This capture runs before the early returns, so the start position is recorded even when
        // nothing is shown.
        if (!initialPositionCaptured && bg != null)
        {
            initialBgY = bg.GetComponent<RectTransform>().anchoredPosition.y;
            initialPositionCaptured = true;
        }
        // Shows nothing if the altarHint setting is off or the named canvas child is inactive.
        if (!UIController.Instance.pnSetting.GetComponent<PnSetting>().settingData.altarHint)
        {
            return;
        }
        if (!MainController.Instance.canvas.transform.Find(Strings.StringTable.uyc()).gameObject.activeSelf)
        {
            return;
        }
        // Cancels the pending timed Invoke from an earlier call, so an old timer cannot end this
        // new dialogue.
        CancelInvoke(Strings.StringTable.uyd());
        FinishDialogue();
        ResetBgPosition();
        gameObject.SetActive(value: true);
        // default(Color) stands for the WarmBrown fallback, so a fully transparent black cannot be
        // chosen by passing it.
        talk_msg_text.GetComponent<TextMeshProUGUI>().color = ((c == default(Color)) ? ColorPalette.WarmBrown : c);
        StartTyping(t);
        // For example, 40 characters at 0.05 s plus ShowDialogue's 2 s delay gives 4 s before the
        // Invoke fires.
        dialogueDuration = fullText.Length * typeSpeed + fDelay;
        isTalking = true;
        Invoke(Strings.StringTable.uyd(), dialogueDuration);
        if (checkChapter)
        {
            TweenHelper.RewindAndPlayTween(talk_msg_text.transform.parent.gameObject, Strings.StringTable.nei());
        }
        if (iTutorial)
        {
            icon_tutorial.SetActive(value: true);
        }
        else
        {
            icon_tutorial.SetActive(value: false);
        }
    }

    public void PositionPanelOverAltar()
    {
        // Runs every LateUpdate, so the panel follows the altar's UI anchor as the camera moves.
        transform.position = CommonUtility.ComputeOffsetPosition(transform, TownMng.Instance.altar.GetComponent<AltarController>().ui_anchor.transform, MainController.Instance.ObjectsCamera.transform, MainController.Instance.RenderTexture.transform);
        if (!transform.Find(Strings.StringTable.ukh()).gameObject.activeSelf)
        {
            transform.Find(Strings.StringTable.ukh()).gameObject.SetActive(value: true);
        }
    }

    /// <summary>
    /// Unlike FinishDialogue, this neither collapses the background height nor raises
    /// onDialogueEnd.
    /// </summary>
    public void HideDialogueSilently()
    {
        CancelInvoke(Strings.StringTable.uyd());
        talk_msg_text.GetComponent<TextMeshProUGUI>().text = Strings.StringTable.GetString114();
        transform.Find(Strings.StringTable.ukh()).gameObject.SetActive(value: false);
        gameObject.SetActive(value: false);
        isTalking = false;
        ResetBgPosition();
    }

    public void CancelScheduledHide()
    {
        CancelInvoke(Strings.StringTable.uyd());
        Debug.Log(Strings.StringTable.uye());
    }

    public void ShowAltarPanelFive()
    {
        gameObject.SetActive(value: true);
        transform.Find(Strings.StringTable.ukh()).gameObject.SetActive(value: true);
    }

    public void FinishDialogue()
    {
        // Sets the height to 0 and forces a layout rebuild, so the next show sizes itself from
        // fresh content.
        talk_msg_text.GetComponent<TextMeshProUGUI>().text = Strings.StringTable.GetString138();
        RectTransform rectTransform = bg.GetComponent<RectTransform>();
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, 0f);
        Canvas.ForceUpdateCanvases();
        LayoutRebuilder.ForceRebuildLayoutImmediate(bg.GetComponent<RectTransform>());
        transform.Find(Strings.StringTable.ukh()).gameObject.SetActive(value: false);
        gameObject.SetActive(value: false);
        isTalking = false;
        ResetBgPosition();
        if (onDialogueEnd != null)
        {
            onDialogueEnd();
        }
    }

    public void LateUpdate()
    {
        PositionPanelOverAltar();
        // Reveals at most one character per frame, because the timer is reduced only once. At
        // 0.016 s frames and 0.05 s speed, a character appears about every fourth frame and the
        // remainder carries over.
        if (isTyping && !string.IsNullOrEmpty(fullText))
        {
            typeTimer += Time.deltaTime;
            if (typeTimer >= typeSpeed)
            {
                typeTimer -= typeSpeed;
                if (charIndex < fullText.Length)
                {
                    TextMeshProUGUI component = talk_msg_text.GetComponent<TextMeshProUGUI>();
                    component.text += fullText[charIndex];
                    charIndex++;
                }
                else if (charIndex == fullText.Length)
                {
                    TextMeshProUGUI component2 = talk_msg_text.GetComponent<TextMeshProUGUI>();
                    component2.text += Strings.StringTable.GetString138();
                    charIndex++;
                    isTyping = false;
                }
                else
                {
                    isTyping = false;
                }
                // The mesh must be updated first so that textInfo.lineCount reflects the new text
                // before AdjustForLineCount reads it.
                messageText.ForceMeshUpdate();
                AdjustForLineCount();
                Canvas.ForceUpdateCanvases();
                LayoutRebuilder.ForceRebuildLayoutImmediate(talk_msg_text.transform.parent.GetComponent<RectTransform>());
            }
        }
    }

    /// <summary>
    /// Uses messageText, which is cached in Awake, so the object must have been activated at least
    /// once.
    /// </summary>
    public void StartTyping(string _text)
    {
        fullText = _text;
        lastLineCount = 0;
        MainController.Instance.i18N_Controller.ApplyFontToGameObject(talk_msg_text);
        // If the panel is inactive in the hierarchy, fullText is stored but typing does not start.
        if (gameObject.activeInHierarchy)
        {
            isTyping = true;
            charIndex = 0;
            typeTimer = 0f;
            messageText.text = Strings.StringTable.GetString114();
            messageText.ForceMeshUpdate();
        }
    }

    private void Awake()
    {
        if (bg != null)
        {
            initialBgY = bg.GetComponent<RectTransform>().anchoredPosition.y;
            initialPositionCaptured = true;
        }
        messageText = talk_msg_text.GetComponent<TextMeshProUGUI>();
    }

    /// <summary>
    /// Same steps as FinishDialogue, except that it waits one frame after the layout rebuild before
    /// deactivating and raising onDialogueEnd.
    /// </summary>
    private IEnumerator FinishDialogueNextFrame()
    {
        talk_msg_text.GetComponent<TextMeshProUGUI>().text = Strings.StringTable.GetString138();
        RectTransform rectTransform = bg.GetComponent<RectTransform>();
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, 0f);
        Canvas.ForceUpdateCanvases();
        LayoutRebuilder.ForceRebuildLayoutImmediate(bg.GetComponent<RectTransform>());
        yield return null;
        transform.Find(Strings.StringTable.ukh()).gameObject.SetActive(value: false);
        gameObject.SetActive(value: false);
        isTalking = false;
        ResetBgPosition();
        if (onDialogueEnd != null)
        {
            onDialogueEnd();
        }
    }
}
