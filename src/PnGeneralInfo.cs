/*
 * Shows a pop-up panel that lists coin, gem and honor costs, or a plain description when no cost
 * is shown, and places it 27 units above a given point or a followed transform. Every Show method
 * sends its arguments to ApplyPanelLayout, which toggles the child objects for the chosen cost
 * mix, fills the texts through UpdateCostTexts and then positions the panel. The cost texts turn
 * OliveGreen when the matching TownMng balance covers the amount and ClayRed when it does not. The
 * panel keeps the last flags and texts so that RefreshIfActive can recolour them later, and
 * LateUpdate keeps it on its target and inside the canvas every frame.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PnGeneralInfo : MonoBehaviour
{
    /// <summary>
    /// The last cost flags given to ApplyPanelLayout; the refresh methods reuse them to redraw the
    /// same mix of costs.
    /// </summary>
    public bool is_coin_cost;
    public bool is_gem_cost;
    public bool is_honor_cost;
    // UI managerment

    public GameObject t_title;
    public GameObject t_coin;
    public GameObject obj_cost;

    public GameObject obj_gem;
    public GameObject t_gem;

    public GameObject obj_honor;
    public GameObject t_honor;

    public GameObject obj_desc;
    public TextMeshProUGUI t_desc;

    /// <summary>
    /// Raw cost strings from the last text update; in description mode coin_num holds the
    /// description text instead of an amount.
    /// </summary>
    string coin_num;
    string gem_num;

    /// <summary>
    /// Transform the panel tracks in LateUpdate; the hide methods clear it, and only a non-null
    /// target in ApplyPanelLayout sets it.
    /// </summary>
    Transform follow_item = null;

    public void ShowAtPosition(bool showCoin, bool showGem, string coinText, string gemText, Vector3 position)
    {
        // Like the other Show wrappers, this passes showHonor as false, so only a direct
        // ApplyPanelLayout call can show honor.
        ApplyPanelLayout(showCoin, showGem, false, coinText, gemText, position, null);
    }

    public void Hide()
    {
        // Clearing the target first stops LateUpdate from moving the panel if it is shown again
        // without a target.
        follow_item = null;
        gameObject.SetActive(false);
    }

    public void ShowAtTarget(bool showCoin, bool showGem, string coinText, string gemText, Vector3 position, Transform target)
    {
        ApplyPanelLayout(showCoin, showGem, false, coinText, gemText, position, target);
    }

    public void ShowFloating(bool showCoin, bool showGem, string coinText, string gemText, Vector3 position)
    {
        ApplyPanelLayout(showCoin, showGem, false, coinText, gemText, position, null);
    }

    /// <summary>
    /// Writes each shown amount into its label and colours it by affordability; a result of exactly
    /// the marker text replaces the label with localized text and returns, which skips every
    /// section after it.
    /// </summary>
    public void UpdateCostTexts(bool showCoin, bool showGem, bool showHonor, string coinText, string gemText)
    {
        coin_num = coinText;
        gem_num = gemText;

        if (showCoin)
        {
            t_coin.GetComponent<TextMeshProUGUI>().text = coin_num;
            // Compares the raw text with the localized marker; the second Localize call passes the
            // label itself and its result becomes the label text.
            if (coin_num == MainController.Instance.i18N_Controller.Localize(Strings.StringTable.MarkerKey(), null))
            {
                t_coin.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Localize(Strings.StringTable.MarkerKey(), t_coin);
                // Because of this return, a marker coin amount also leaves the gem, honor and
                // description parts untouched for this call.
                return;
            }
            else
            {
                // The abbreviated amount is expanded to a digit string and parsed; int.Parse
                // throws on text it cannot read. With an amount of 500, a balance of 500 gives
                // green and a balance of 499 gives red.
                if (int.Parse(CommonUtility.ParseAbbreviatedNumber(coin_num)) <= TownMng.Instance.CoinCount)
                {
                    t_coin.GetComponent<TextMeshProUGUI>().color = ColorPalette.OliveGreen;
                }
                else
                {
                    t_coin.GetComponent<TextMeshProUGUI>().color = ColorPalette.ClayRed;
                }
            }
        }
        if (showGem)
        {
            t_gem.GetComponent<TextMeshProUGUI>().text = gem_num;

            if (gem_num == MainController.Instance.i18N_Controller.Localize(Strings.StringTable.MarkerKey(), null))
            {
                t_gem.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Localize(Strings.StringTable.MarkerKey(), t_gem);
                return;
            }
            else
            {
                if (int.Parse(CommonUtility.ParseAbbreviatedNumber(gem_num)) <= TownMng.Instance.GemCount)
                {
                    t_gem.GetComponent<TextMeshProUGUI>().color = ColorPalette.OliveGreen;
                }
                else
                {
                    t_gem.GetComponent<TextMeshProUGUI>().color = ColorPalette.ClayRed;
                }
            }
        }
        // t_honor is optional in the prefab, so it is null-checked; no honor text parameter
        // exists, so the honor amount comes from gemText.
        if (showHonor && t_honor != null)
        {
            t_honor.GetComponent<TextMeshProUGUI>().text = gem_num;

            if (gem_num == MainController.Instance.i18N_Controller.Localize(Strings.StringTable.MarkerKey(), null))
            {
                t_honor.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Localize(Strings.StringTable.MarkerKey(), t_honor);
                return;
            }
            else
            {
                // Honor uses long.Parse and HonorCount, so its amounts may go beyond the int range
                // that coin and gem use.
                if (long.Parse(CommonUtility.ParseAbbreviatedNumber(gem_num)) <= TownMng.Instance.HonorCount)
                {
                    t_honor.GetComponent<TextMeshProUGUI>().color = ColorPalette.OliveGreen;
                }
                else
                {
                    t_honor.GetComponent<TextMeshProUGUI>().color = ColorPalette.ClayRed;
                }
            }
        }

        // Description mode: with no cost shown, coinText carries the description, and the
        // container two levels above t_desc is rebuilt so the panel fits the new text.
        if (showCoin == false && showGem == false && showHonor == false)
        {
            t_desc.GetComponent<TextMeshProUGUI>().text = coin_num;

            // A coroutine can only start on an active object, so an active panel waits one frame
            // before rebuilding and an inactive one rebuilds at once.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(RebuildLayout());
            }
            else
            {
                Canvas.ForceUpdateCanvases();
                LayoutRebuilder.ForceRebuildLayoutImmediate(t_desc.transform.parent.transform.parent.GetComponent<RectTransform>());
            }
        }
    }

    public void ShowOnTarget(bool showCoin, bool showGem, string coinText, string gemText, Vector3 position, Transform target)
    {
        ApplyPanelLayout(showCoin, showGem, false, coinText, gemText, position, target);
    }

    /// <summary>
    /// Runs after Update so the panel follows the target's final position for the frame, with the
    /// same 27-unit lift that ApplyPanelLayout uses.
    /// </summary>
    public void LateUpdate()
    {
        if (follow_item != null)
        {
            transform.position = follow_item.position + new Vector3(0, 27, 0);
            // Both branches clamp the rect to the canvas, so a panel placed at a fixed point is
            // also kept on screen.
            CommonUtility.KeepRectInsideCanvas(GetComponent<RectTransform>());
        }
        else
        {
            CommonUtility.KeepRectInsideCanvas(GetComponent<RectTransform>());
        }
    }

    /// <summary>
    /// Yields one frame so TextMeshPro can measure the new description before the canvases and the
    /// layout are forced to update.
    /// </summary>
    IEnumerator RebuildLayout()
    {
        yield return null;
        Canvas.ForceUpdateCanvases();
        LayoutRebuilder.ForceRebuildLayoutImmediate(t_desc.transform.parent.transform.parent.GetComponent<RectTransform>());
    }

    public void ShowOverTarget(bool showCoin, bool showGem, string coinText, string gemText, Vector3 position, Transform target)
    {
        ApplyPanelLayout(showCoin, showGem, false, coinText, gemText, position, target);
    }

    /// <summary>
    /// Same flow as UpdateCostTexts, but each currency has its own marker key, and the text written
    /// in place of a marker comes from a different entry than the one compared.
    /// </summary>
    public void ApplyCostTexts(bool showCoin, bool showGem, bool showHonor, string coinText, string gemText)
    {
        coin_num = coinText;
        gem_num = gemText;

        if (showCoin)
        {
            t_coin.GetComponent<TextMeshProUGUI>().text = coin_num;
            if (coin_num == MainController.Instance.i18N_Controller.Localize(Strings.StringTable.CoinMarkerKey(), null))
            {
                t_coin.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Localize(Strings.StringTable.CoinMarkerText(), t_coin);
                // A marker coin amount returns here, so gem, honor and description updates are
                // skipped for this call.
                return;
            }
            else
            {
                if (int.Parse(CommonUtility.ParseAbbreviatedNumber(coin_num)) <= TownMng.Instance.CoinCount)
                {
                    t_coin.GetComponent<TextMeshProUGUI>().color = ColorPalette.OliveGreen;
                }
                else
                {
                    t_coin.GetComponent<TextMeshProUGUI>().color = ColorPalette.ClayRed;
                }
            }
        }
        if (showGem)
        {
            t_gem.GetComponent<TextMeshProUGUI>().text = gem_num;

            if (gem_num == MainController.Instance.i18N_Controller.Localize(Strings.StringTable.GemMarkerKey(), null))
            {
                t_gem.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Localize(Strings.StringTable.GemMarkerText(), t_gem);
                return;
            }
            else
            {
                if (int.Parse(CommonUtility.ParseAbbreviatedNumber(gem_num)) <= TownMng.Instance.GemCount)
                {
                    t_gem.GetComponent<TextMeshProUGUI>().color = ColorPalette.OliveGreen;
                }
                else
                {
                    t_gem.GetComponent<TextMeshProUGUI>().color = ColorPalette.ClayRed;
                }
            }
        }
        if (showHonor && t_honor != null)
        {
            t_honor.GetComponent<TextMeshProUGUI>().text = gem_num;

            // The honor marker check also reads gemText, in the same way as the honor amount above
            // it.
            if (gem_num == MainController.Instance.i18N_Controller.Localize(Strings.StringTable.HonorMarkerKey(), null))
            {
                t_honor.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Localize(Strings.StringTable.HonorMarkerText(), t_honor);
                return;
            }
            else
            {
                if (long.Parse(CommonUtility.ParseAbbreviatedNumber(gem_num)) <= TownMng.Instance.HonorCount)
                {
                    t_honor.GetComponent<TextMeshProUGUI>().color = ColorPalette.OliveGreen;
                }
                else
                {
                    t_honor.GetComponent<TextMeshProUGUI>().color = ColorPalette.ClayRed;
                }
            }
        }

        // Description handling is the same as in UpdateCostTexts: coinText becomes the
        // description, with a deferred or immediate layout rebuild.
        if (showCoin == false && showGem == false && showHonor == false)
        {
            t_desc.GetComponent<TextMeshProUGUI>().text = coin_num;

            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(RebuildLayout());
            }
            else
            {
                Canvas.ForceUpdateCanvases();
                LayoutRebuilder.ForceRebuildLayoutImmediate(t_desc.transform.parent.transform.parent.GetComponent<RectTransform>());
            }
        }
    }

    public void ShowPopup(bool showCoin, bool showGem, string coinText, string gemText, Vector3 position)
    {
        ApplyPanelLayout(showCoin, showGem, false, coinText, gemText, position, null);
    }

    public void Dismiss()
    {
        // Same effect as Hide and ClosePanel: the follow target is dropped and the panel is
        // deactivated.
        follow_item = null;
        gameObject.SetActive(false);
    }

    public void ShowNearTarget(bool showCoin, bool showGem, string coinText, string gemText, Vector3 position, Transform target)
    {
        ApplyPanelLayout(showCoin, showGem, false, coinText, gemText, position, target);
    }

    public void ShowHint(bool showCoin, bool showGem, string coinText, string gemText, Vector3 position)
    {
        ApplyPanelLayout(showCoin, showGem, false, coinText, gemText, position, null);
    }

    /// <summary>
    /// Stores the flags for later refreshes, activates the panel, shows exactly one layout from the
    /// eight flag combinations, fills the texts and finally positions the panel.
    /// </summary>
    public void ApplyPanelLayout(bool showCoin = false, bool showGem = false, bool showHonor = false, string coinText = "", string gemText = "", Vector3 position = default, Transform target = null)
    {
        is_coin_cost = showCoin;
        is_gem_cost = showGem;
        is_honor_cost = showHonor;

        // Activation comes before UpdateCostTexts, so in description mode activeInHierarchy can be
        // true and the rebuild is deferred by one frame, unless a parent is inactive.
        gameObject.SetActive(true);

        // The eight blocks below test mutually exclusive flag mixes, so exactly one of them runs;
        // each block sets every child so no state from the previous display remains.
        if (showCoin && !showGem && !showHonor)
        {
            t_title.SetActive(true);
            obj_cost.SetActive(true);
            obj_gem.SetActive(false);

            // obj_honor may be missing from the prefab, so each block checks it before toggling.
            if (obj_honor != null)
            {
                obj_honor.SetActive(false);
            }

            obj_desc.SetActive(false);
        }

        if (showGem && !showCoin && !showHonor)
        {
            t_title.SetActive(true);
            obj_gem.SetActive(true);
            obj_cost.SetActive(false);

            if (obj_honor != null)
            {
                obj_honor.SetActive(false);
            }

            obj_desc.SetActive(false);
        }

        if (showHonor && !showCoin && !showGem)
        {
            t_title.SetActive(true);

            if (obj_honor != null)
            {
                obj_honor.SetActive(true);
            }

            obj_cost.SetActive(false);
            obj_gem.SetActive(false);
            obj_desc.SetActive(false);
        }

        if (showGem && showCoin && !showHonor)
        {
            t_title.SetActive(true);
            obj_cost.SetActive(true);
            obj_gem.SetActive(true);

            if (obj_honor != null)
            {
                obj_honor.SetActive(false);
            }

            obj_desc.SetActive(false);
        }

        if (showHonor && showCoin && !showGem)
        {
            t_title.SetActive(true);
            obj_cost.SetActive(true);

            if (obj_honor != null)
            {
                obj_honor.SetActive(true);
            }

            obj_gem.SetActive(false);
            obj_desc.SetActive(false);
        }

        if (showHonor && showGem && !showCoin)
        {
            t_title.SetActive(true);

            if (obj_honor != null)
            {
                obj_honor.SetActive(true);
            }
            obj_gem.SetActive(true);
            obj_cost.SetActive(false);

            obj_desc.SetActive(false);
        }

        if (showHonor && showCoin && showGem)
        {
            t_title.SetActive(true);
            obj_cost.SetActive(true);
            obj_gem.SetActive(true);
            if (obj_honor != null)
            {
                obj_honor.SetActive(true);
            }

            obj_desc.SetActive(false);
        }

        // With no cost at all, the title and every cost row are hidden and only the description
        // object is shown.
        if (showCoin == false && showGem == false && showHonor == false)
        {
            t_title.SetActive(false);
            obj_cost.SetActive(false);
            obj_gem.SetActive(false);

            if (obj_honor != null)
            {
                obj_honor.SetActive(false);
            }

            obj_desc.SetActive(true);
        }

        // Texts are filled after the children are toggled, so the label objects already match the
        // chosen layout.
        UpdateCostTexts(showCoin, showGem, showHonor, coinText, gemText);

        // A non-null target is stored for LateUpdate to follow; a null target places the panel at
        // the fixed point but leaves any earlier follow target in place.
        if (target != null)
        {
            follow_item = target;
            // Uses the same 27-unit lift as LateUpdate, so the panel lands in its followed
            // position straight away.
            transform.position = follow_item.position + new Vector3(0, 27, 0);
        }
        else
        {
            transform.position = position + new Vector3(0, 27, 0);
        }
    }
    public void ShowBubble(bool showCoin, bool showGem, string coinText, string gemText, Vector3 position)
    {
        ApplyPanelLayout(showCoin, showGem, false, coinText, gemText, position, null);
    }
    /// <summary>
    /// A third variant of the text update with another set of marker keys; amount parsing,
    /// colouring and description handling match UpdateCostTexts.
    /// </summary>
    public void RefreshCostTexts(bool showCoin, bool showGem, bool showHonor, string coinText, string gemText)
    {
        coin_num = coinText;
        gem_num = gemText;

        if (showCoin)
        {
            t_coin.GetComponent<TextMeshProUGUI>().text = coin_num;
            if (coin_num == MainController.Instance.i18N_Controller.Localize(Strings.StringTable.CoinMarkerKey2(), null))
            {
                t_coin.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Localize(Strings.StringTable.CoinMarkerText2(), t_coin);
                // As in the other variants, a marker coin amount ends the update here.
                return;
            }
            else
            {
                if (int.Parse(CommonUtility.ParseAbbreviatedNumber(coin_num)) <= TownMng.Instance.CoinCount)
                {
                    t_coin.GetComponent<TextMeshProUGUI>().color = ColorPalette.OliveGreen;
                }
                else
                {
                    t_coin.GetComponent<TextMeshProUGUI>().color = ColorPalette.ClayRed;
                }
            }
        }
        if (showGem)
        {
            t_gem.GetComponent<TextMeshProUGUI>().text = gem_num;

            if (gem_num == MainController.Instance.i18N_Controller.Localize(Strings.StringTable.GemMarkerKey2(), null))
            {
                t_gem.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Localize(Strings.StringTable.GemMarkerText2(), t_gem);
                return;
            }
            else
            {
                if (int.Parse(CommonUtility.ParseAbbreviatedNumber(gem_num)) <= TownMng.Instance.GemCount)
                {
                    t_gem.GetComponent<TextMeshProUGUI>().color = ColorPalette.OliveGreen;
                }
                else
                {
                    t_gem.GetComponent<TextMeshProUGUI>().color = ColorPalette.ClayRed;
                }
            }
        }
        if (showHonor && t_honor != null)
        {
            t_honor.GetComponent<TextMeshProUGUI>().text = gem_num;

            if (gem_num == MainController.Instance.i18N_Controller.Localize(Strings.StringTable.HonorMarkerKey2(), null))
            {
                t_honor.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Localize(Strings.StringTable.HonorMarkerText2(), t_honor);
                return;
            }
            else
            {
                // Honor again uses long and HonorCount, with its amount read from gemText.
                if (long.Parse(CommonUtility.ParseAbbreviatedNumber(gem_num)) <= TownMng.Instance.HonorCount)
                {
                    t_honor.GetComponent<TextMeshProUGUI>().color = ColorPalette.OliveGreen;
                }
                else
                {
                    t_honor.GetComponent<TextMeshProUGUI>().color = ColorPalette.ClayRed;
                }
            }
        }

        if (showCoin == false && showGem == false && showHonor == false)
        {
            // In description mode coinText becomes the description, and the layout rebuild follows
            // the same active check as the other variants.
            t_desc.GetComponent<TextMeshProUGUI>().text = coin_num;

            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(RebuildLayout());
            }
            else
            {
                Canvas.ForceUpdateCanvases();
                LayoutRebuilder.ForceRebuildLayoutImmediate(t_desc.transform.parent.transform.parent.GetComponent<RectTransform>());
            }
        }
    }

    public void ShowBesideTarget(bool showCoin, bool showGem, string coinText, string gemText, Vector3 position, Transform target)
    {
        ApplyPanelLayout(showCoin, showGem, false, coinText, gemText, position, target);
    }

    /// <summary>
    /// Re-runs UpdateCostTexts with the stored flags and texts, so the colours match the current
    /// TownMng balances; it checks activeSelf, which ignores whether the parents are active.
    /// </summary>
    public void RefreshIfActive()
    {
        if (gameObject.activeSelf)
        {
            UpdateCostTexts(is_coin_cost, is_gem_cost, is_honor_cost, coin_num, gem_num);
        }
    }

    public void ClosePanel()
    {
        // Same effect as Hide: the follow target is cleared before the panel is deactivated.
        follow_item = null;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Same behaviour as RefreshIfActive: stored costs are redrawn only while this object's own
    /// active flag is set.
    /// </summary>
    public void RefreshIfVisible()
    {
        if (gameObject.activeSelf)
        {
            UpdateCostTexts(is_coin_cost, is_gem_cost, is_honor_cost, coin_num, gem_num);
        }
    }
}
