/*
 * Handles both a plain click and a long press on the altar recruit button. A plain click recruits
 * through PnAltarDefault. When auto-bless is on, holding for 0.2 seconds starts wishing, and
 * releasing hides the result panel. bWishing carries the long-press state to the click that
 * follows release, so that click does not also recruit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BtnAltarHeroJoin : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public void OnClick()
    {
        if (bWishing)
        {
            bWishing = false;    // the click that ends a long press (Unity sends it after OnPointerUp)
            return;
        }
        UIController.instance.pnAltar.GetComponent<PnAltarDefault>().Recruit();
    }

    Coroutine coroutineLongPress;
    bool bWishing = false;
    bool bLongPress = false;
    /// <summary>
    /// This is the hold time in seconds before a press counts as a long press.
    /// </summary>
    const float iWishingPressTime = 0.2f;
    void Awake()
    {
        this.GetComponent<Button>().onClick.AddListener(OnClick);
        this.GetComponent<InfoMouseEvent>().OnEnterChanged += OnMouseEnter;
        this.GetComponent<InfoMouseEvent>().OnExitChanged += OnMouseExit;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        bLongPress = true;
        // The flag is reset here because a release off the button raises no click, which would
        // otherwise leave it set from the last press.
        bWishing = false;
        //AutoBless Start
        if (UIController.instance.pnSetting.GetComponent<PnSetting>().settingData.isAutoBless)
        {
            // Any earlier timer is stopped so that only one long-press coroutine runs at a time.
            if (coroutineLongPress != null)
            {
                StopCoroutine(coroutineLongPress);
            }
            coroutineLongPress = StartCoroutine(LongPressWishdata());
        }
        //AutoBless End
    }

    IEnumerator LongPressWishdata()
    {
        yield return new WaitForSeconds(iWishingPressTime);
        // The pointer must still be down when the delay ends, since OnPointerUp clears this flag.
        if (bLongPress)
        {
            bWishing = true;
            UIController.instance.pnAltar.GetComponent<PnAltarDefault>().StartWishing();
        }
    }

    void OnDisable()
    {
        if (coroutineLongPress != null)
        {
            StopCoroutine(coroutineLongPress);
            coroutineLongPress = null;
        }

        // If the button is disabled mid-wish, the result panel is hidden here, because a
        // pointer-up may never arrive.
        if (bWishing)
        {
            UIController.instance.pnAltar.GetComponent<PnAltarDefault>().HidePnResult();
            bWishing = false;
        }
    }
    public void OnMouseExit()
    {
        UIController.instance.pnAltarJoinInfo.GetComponent<PnAltarJoinInfo>().ClosePanel();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        bLongPress = false;
        if (coroutineLongPress != null)
        {
            StopCoroutine(coroutineLongPress);
            coroutineLongPress = null;
        }

        if (bWishing)
        {
        UIController.instance.pnAltar.GetComponent<PnAltarDefault>().HidePnResult();
        }
    }

    public void OnMouseEnter()
    {
        UIController.instance.pnAltarJoinInfo.GetComponent<PnAltarJoinInfo>().SetPanel();
    }
}
