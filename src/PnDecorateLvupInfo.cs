/*
 * Shows a decoration's level-up panel: a level label, the coin cost beside the player's coins, and
 * one row per required item built from a prefab. Show fills the text and rows, then sets a flag so
 * LateUpdate rebuilds the layout once the new rows exist. Each LateUpdate also places the panel
 * above a follow target, or above the decorate info panel when there is none. ClosePanel removes
 * the rows and clears the target and data.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PnDecorateLvupInfo : MonoBehaviour
{
    public GameObject LevelUpText;
    public GameObject t_coin_require;
    public GameObject t_coin_current;
    public GameObject require_item_prefab;
    public Transform require_item_content;
    public Transform main_content;
    public DecorateData data;
    /// <summary>
    /// Set by Show and RefreshItemView and used once in LateUpdate, so the layout is rebuilt only
    /// after the new rows have been added.
    /// </summary>
    bool isNeedUpdateLayout = false;
    Transform followTarget;

    float smooth = 80f;

    public void ClosePanel()
    {
        followTarget = null;

        foreach (Transform item in require_item_content)
            Destroy(item.gameObject);

        gameObject.SetActive(false);
        // LateUpdate reads data only while followTarget is set, and followTarget was cleared
        // above.
        data = null;
    }

    public void Update()
    {
    }

    private void LateUpdate()
    {
        // The height grows with the number of requirements: 42 plus 38 per row, so three required
        // items lift the panel 42 + 114 = 156 units above the target.
        if(followTarget != null)
            transform.position = followTarget.position + new Vector3(0, 42+38*MenuDataManager.Instance.FindDecorateById(data.id).ReadSplitCounts(data.id, data.lv).Count, 0);
        else
            transform.position = UIController.Instance.pnDecorateInfo.transform.position + new Vector3(0f, 50f, 0f);

        if (isNeedUpdateLayout == true)
        {
            // Cleared first so the forced rebuild runs once per Show rather than every frame.
            isNeedUpdateLayout = false;
            // Canvases are updated first so the row sizes are current, and the item list is
            // rebuilt before the main content because the main content's size depends on it.
            Canvas.ForceUpdateCanvases();

            //刷新 RequireItemParent 布局
            if (require_item_content.GetComponent<RectTransform>() != null)
                LayoutRebuilder.ForceRebuildLayoutImmediate(require_item_content.GetComponent<RectTransform>());

            //刷新 MainContent 布局
            if (main_content.GetComponent<RectTransform>() != null)
                LayoutRebuilder.ForceRebuildLayoutImmediate(main_content.GetComponent<RectTransform>());
        }
    }

    public void Show(DecorateData _data, Transform _followTarget = null)
    {
        gameObject.SetActive(true);

        RefreshLevelInfo(_data);
        RefreshItemView(_data);

        // A null argument keeps any earlier follow target instead of clearing it.
        if (_followTarget != null)
            followTarget = _followTarget;

        isNeedUpdateLayout = true;
    }

    public void RefreshLevelInfo(DecorateData newData)
    {
        // At the maximum level only the current level is shown, otherwise "current to next". The
        // cost comes from GetEntryTitle parsed as an int, and the player's coin count turns red
        // when it is below that cost.
        data = newData;

        //Level to Level
        if (int.Parse(newData.GetMaxLevelLabel()) == newData.lv)
            (LevelUpText.GetComponent<TextMeshProUGUI>() as TMP_Text).text = XmlData.Instance.XDataText.XbingTech.lv_in + newData.lv.ToString();
        else
            (LevelUpText.GetComponent<TextMeshProUGUI>() as TMP_Text).text = XmlData.Instance.XDataText.XbingTech.lv_in + newData.lv.ToString() + XmlData.Instance.XDataText.XbingTech.lv_to + (newData.lv + 1).ToString() + XmlData.Instance.XDataText.XbingTech.lv_up;

        //Cost
        (t_coin_require.GetComponent<TextMeshProUGUI>() as TMP_Text).text = CommonUtility.FormatAbbreviatedNumber(int.Parse(newData.GetEntryTitle(newData.lv)).ToString(), XmlData.Instance.XDataText.XbingTech.Format);
        (t_coin_current.GetComponent<TextMeshProUGUI>() as TMP_Text).text = CommonUtility.FormatAbbreviatedNumber(TownMng.Instance.CoinCount.ToString(), XmlData.Instance.XDataText.XbingTech.Format);

        //If not enough coin
        if (TownMng.Instance.CoinCount < int.Parse(newData.GetEntryTitle(newData.lv)))
            t_coin_current.GetComponent<TextMeshProUGUI>().color = ColorPalette.ClayRed;
        else
            t_coin_current.GetComponent<TextMeshProUGUI>().color = ColorPalette.OliveGreen;
    }

    private void RefreshItemView(DecorateData newData)
    {
        //Destroy all ItemPath
        foreach (Transform item in require_item_content)
            Destroy(item.gameObject);

        //Find RequireItemInfo
        var _requireItemInfo = MenuDataManager.Instance.FindDecorateById(newData.id);

        // Item types and counts are paired by position in the Keys and Values arrays. Types with
        // empty names are skipped, and a row is left unassigned if the prefab has no
        // BarDecorateRequireItem.
        if (_requireItemInfo.ReadSplitCounts(newData.id, newData.lv).Count > 0)
        {
            string[] itemTypes = _requireItemInfo.ReadSplitCounts(newData.id, newData.lv).Keys.ToArray();
            string[] itemCounts = _requireItemInfo.ReadSplitCounts(newData.id, newData.lv).Values.Select(value => value.ToString()).ToArray();
            int loopCount = Mathf.Min(itemTypes.Length, itemCounts.Length);

            for (int i = 0; i < loopCount; i++)
            {
                if (!string.IsNullOrEmpty(itemTypes[i]))
                {
                    BarDecorateRequireItem item = Instantiate(require_item_prefab, require_item_content).GetComponent<BarDecorateRequireItem>();
                    if (item != null)
                        item.AssignRequirement(itemTypes[i], itemCounts[i], newData.id.ToString());
                }
            }
        }

        isNeedUpdateLayout = true;
    }

    public void ShowPanelEmpty() { }
    public void ResetPanel() { }
    public void HidePanel() { }
}
