/*
 * Null-guarded extension methods on PnAltarTalk, many of them different names for the same call.
 * They fall into five groups: timed dialogue through ShowDialogueWithDelay with the default color
 * and both flags false, plain dialogue through ShowDialogue, setting onDialogueEnd, activating the
 * panel's object and calling ShowAltarPanelFive, and hiding through HideDialogueSilently.
 * ShowAltarDialogue is the one method that also reaches the altar through TownMng. A null panel
 * makes every method do nothing.
 */
using System;
using OPS.Obfuscator.Attribute;
using UnityEngine;

[NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
public static class AltarTalkExtensions
{
    public static void ShowDialogue(this PnAltarTalk a, string text, float duration)
    {
        if (a != null)
        {
            // ShowDialogueWithDelay takes the duration first, the reverse of this method's
            // parameter order.
            a.ShowDialogueWithDelay(duration, text, default(Color), false, false);
        }
    }

    [NotObfuscatedCauseAttribute("Because the method might be a method called through reflection.")]
    public static void ClosePanel(this PnAltarTalk panel)
    {
        if (panel != null)
        {
            // Hides without whatever a non-silent hide would trigger; the panel's object stays
            // active.
            panel.HideDialogueSilently();
        }
    }

    public static void ShowDialogueForSeconds(this PnAltarTalk a, string text, float duration)
    {
        if (a != null)
        {
            a.ShowDialogueWithDelay(duration, text, default(Color), false, false);
        }
    }

    public static void SetDialogueEndCallback(this PnAltarTalk a, System.Action dialogueEndCallback)
    {
        if (a != null)
        {
            // Assigning replaces any earlier callback instead of adding to it.
            a.onDialogueEnd = dialogueEndCallback;
        }
    }

    public static void ShowSubtitle(this PnAltarTalk a, string message)
    {
        if (a != null)
        {
            a.ShowDialogue(message);
        }
    }

    public static void OpenDialoguePanel(this PnAltarTalk a)
    {
        if (a != null)
        {
            // The object is activated before ShowAltarPanelFive, so the panel also shows when its
            // object was inactive.
            a.gameObject.SetActive(true);
            a.ShowAltarPanelFive();
        }
    }

    public static void ShowCaption(this PnAltarTalk a, string message)
    {
        if (a != null)
        {
            a.ShowDialogue(message);
        }
    }

    public static void ShowDialogueDuration(this PnAltarTalk a, string text, float duration)
    {
        if (a != null)
        {
            a.ShowDialogueWithDelay(duration, text, default(Color), false, false);
        }
    }

    public static void ShowAltarDialogue(this PnAltarTalk a, string dialogue, string speakerName, float displayTime = 5f)
    {
        // The whole call, dialogue included, is skipped when TownMng or its altar is missing, not
        // only the speaker part.
        if (a != null && TownMng.Instance != null && TownMng.Instance.altar != null)
        {
            // A null or empty speaker name leaves the altar's defense state as it is, but the
            // dialogue still shows.
            if (!string.IsNullOrEmpty(speakerName))
            {
                AltarController component = TownMng.Instance.altar.GetComponent<AltarController>();
                if (component != null)
                {
                    // The speaker name is passed on as the state argument of
                    // ChangeAltarDefenseState; an altar object without AltarController is skipped.
                    component.ChangeAltarDefenseState(speakerName);
                }
            }
            // The dialogue lasts 5 seconds when displayTime is left out.
            a.ShowDialogueWithDelay(displayTime, dialogue, default(Color), false, false);
        }
    }

    public static void ShowPanel(this PnAltarTalk a)
    {
        if (a != null)
        {
            a.gameObject.SetActive(true);
            a.ShowAltarPanelFive();
        }
    }

    /// <summary>
    /// Same as SetDialogueEndCallback: the new callback replaces the previous one.
    /// </summary>
    public static void SetOnDialogueEnd(this PnAltarTalk a, System.Action dialogueEndCallback)
    {
        if (a != null)
        {
            a.onDialogueEnd = dialogueEndCallback;
        }
    }

    public static void ActivatePanel(this PnAltarTalk a)
    {
        if (a != null)
        {
            a.gameObject.SetActive(true);
            a.ShowAltarPanelFive();
        }
    }

    public static void ShowMessage(this PnAltarTalk a, string message)
    {
        if (a != null)
        {
            a.ShowDialogue(message);
        }
    }

    /// <summary>
    /// A third name for setting onDialogueEnd, with the same replace-not-add behavior.
    /// </summary>
    public static void SetDialogueEndAction(this PnAltarTalk a, System.Action dialogueEndCallback)
    {
        if (a != null)
        {
            a.onDialogueEnd = dialogueEndCallback;
        }
    }

    public static void RevealPanel(this PnAltarTalk a)
    {
        if (a != null)
        {
            a.gameObject.SetActive(true);
            a.ShowAltarPanelFive();
        }
    }

    /// <summary>
    /// Same as ClosePanel.
    /// </summary>
    public static void HidePanel(this PnAltarTalk panel)
    {
        if (panel != null)
        {
            panel.HideDialogueSilently();
        }
    }

    public static void DisplayPanel(this PnAltarTalk a)
    {
        if (a != null)
        {
            a.gameObject.SetActive(true);
            a.ShowAltarPanelFive();
        }
    }
}
