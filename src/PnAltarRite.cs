/*
 * Keeps a UI panel placed over the town altar and, while the altar unit is operating, picks what
 * it shows: hero heads, a cooldown countdown, or the rite count. LateUpdate re-places the panel
 * each frame so it follows the altar after other updates have run. Update shows a head for each
 * assigned hero. When no hero is assigned, the local timer decides the view: ResetRiteTimer sets
 * it to 1, Update counts it down, and once it reaches zero the countdown and counts are hidden.
 */
using UnityEngine;
using TMPro;

public class PnAltarRite : MonoBehaviour
{

    public GameObject head1;
    public GameObject head2;
    public GameObject timecount;
    public GameObject ritecount;
    public TextMeshProUGUI ritecount_text;
    public GameObject headcount;

    /// <summary>
    /// Counts down only while both heads are hidden; at 60 frames per second a reset gives about 60
    /// frames of countdown or rite-count display.
    /// </summary>
    float timer;

    public GameObject time_text;

    public GameObject btn_debug_cd_finish;

    public void RefreshAltarPosition()
    {
        transform.position = CommonUtility.ComputeOffsetPosition(transform, TownMng.Instance.altar.GetComponent<AltarController>().ui_anchor.transform, MainController.Instance.ObjectsCamera.transform, MainController.Instance.RenderTexture.transform);
    }

    /// <summary>
    /// Performs the same computation as RefreshAltarPosition.
    /// </summary>
    public void PlaceAboveAltar()
    {
        transform.position = CommonUtility.ComputeOffsetPosition(transform, TownMng.Instance.altar.GetComponent<AltarController>().ui_anchor.transform, MainController.Instance.ObjectsCamera.transform, MainController.Instance.RenderTexture.transform);
    }

    public void ResetRiteTimer()
    {
        timer = 1;
    }

    public void CDFinish()
    {
        // Cuts the altar's remaining rite cooldown to 0.1 so it runs out almost at once; Update
        // shows btn_debug_cd_finish only when both debug flags are set.
        TownMng.Instance.altar.GetComponent<AltarController>().altarUnit.riteCDremaining = 0.1f;
    }

    public void SetRiteCountText()
    {
        // Shows current over total, for example 2/3; red marks the case where no rites are left.
        ritecount_text.text = TownMng.Instance.altar.GetComponent<AltarController>().altarUnit.current_rite_count + "/" + TownMng.Instance.altar.GetComponent<AltarController>().altarUnit.rite_count;
        if (TownMng.Instance.altar.GetComponent<AltarController>().altarUnit.current_rite_count > 0)
        {
            ritecount_text.color = Color.white;
        }
        else
        {
            ritecount_text.color = ColorPalette.ClayRed;
        }
    }

    void LateUpdate()
    {
        RefreshAltarPosition();
    }

    private void Update()
    {
        if (MainController.Instance.isDebugMode && MainController.Instance.isOpenDebugMode)
        {
            btn_debug_cd_finish.SetActive(true);
        }
        else
        {
            btn_debug_cd_finish.SetActive(false);
        }

        // When the altar is not operating, nothing below runs, and every panel keeps whatever
        // state it was last given.
        if (TownMng.Instance.altar.GetComponent<AltarController>().altarUnit.is_operating)
        {


            if (TownMng.Instance.altar.GetComponent<AltarController>().hero1 != null)
            {
                head1.SetActive(true);
            }
            else
            {
                head1.SetActive(false);
            }

            if (TownMng.Instance.altar.GetComponent<AltarController>().hero2 != null)
            {
                head2.SetActive(true);
            }
            else
            {
                head2.SetActive(false);
            }

            // Heads take priority: the timed views apply only when neither hero is assigned.
            if (timer > 0 && head1.activeSelf == false && head2.activeSelf == false)
            {
                timer -= Time.deltaTime;
                // With no rites left, the cooldown clock is shown instead of the counts.
                if (TownMng.Instance.altar.GetComponent<AltarController>().altarUnit.current_rite_count < 1)
                {
                    timecount.SetActive(true);
                    headcount.SetActive(false);
                    ritecount.SetActive(false);
                }
                else
                {
                    timecount.SetActive(false);
                    headcount.SetActive(true);
                    ritecount.SetActive(true);
                    SetRiteCountText();
                }


                // The time text is refreshed on every timed frame, even when timecount is hidden.
                time_text.GetComponent<TextMeshProUGUI>().text = CommonUtility.FormatMinutesSeconds(TownMng.Instance.altar.GetComponent<AltarController>().altarUnit.riteCDremaining);

            }
            else if (timer <= 0 && head1.activeSelf == false && head2.activeSelf == false)
            {
                timecount.SetActive(false);
                headcount.SetActive(false);
                ritecount.SetActive(false);
            }
            else
            {
                timecount.SetActive(false);
                headcount.SetActive(true);
                ritecount.SetActive(true);
                SetRiteCountText();
            }
        }
    }

}
