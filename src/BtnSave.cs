/*
 * Drives one button in a save-slot list. SelectSlot stores the slot id and fills the labels from
 * the save manager's slot info, showing either an empty new-game view or a filled view. A click
 * either loads that slot or starts a new game in it, and both paths first save the running game to
 * its own slot. Delete asks for confirmation and is refused for the loaded slot. MarkCurrentSlot
 * shows the current marker and hides delete.
 */
using Strings;
using TMPro;
using UnityEngine;

public class BtnSave : MonoBehaviour
{
    public GameObject newGameObj;
    public GameObject existObj;

    public TextMeshProUGUI slotIndex;
    public TextMeshProUGUI saveTime;
    public TextMeshProUGUI hot_level_name;
    public TextMeshProUGUI hot_level;
    public TextMeshProUGUI honor;
    public TextMeshProUGUI coin;
    public TextMeshProUGUI gem;

    public TextMeshProUGUI gameTime;
    public TextMeshProUGUI buildingCount;
    public TextMeshProUGUI heroCount;

    public GameObject t_current;
    public GameObject btn_delete;

    /// <summary>
    /// Stays 0 until SelectSlot sets it, and every action uses this id, so SelectSlot must run
    /// before any click.
    /// </summary>
    int slotId = 0;

    void UpdateBtnText()
    {
        SaveManager.SlotInfo saveHeadInfo = MainController.Instance.saveManager.BuildSlotInfoChecked(slotId);
        // An empty slot shows only the new-game view and leaves the stat labels as they were.
        if (!saveHeadInfo.HasData)
        {
            newGameObj.SetActive(true);
            existObj.SetActive(false);
            return;
        }

        newGameObj.SetActive(false);
        existObj.SetActive(true);
        saveTime.text = saveHeadInfo.LastWriteTime.ToString(@"yyyy-MM-dd HH:mm:ss");

        // Zero or a negative cycle picks the "hlt2" label and shows the plain level below; any
        // positive cycle picks "hlt".
        if (saveHeadInfo.HotCycle > 0)
        {
            hot_level_name.text = MainController.Instance.i18N_Controller.GetValue("hlt", null);
        }
        else
        {
            hot_level_name.text = MainController.Instance.i18N_Controller.GetValue("hlt2", null);
        }
        
        if (saveHeadInfo.HotCycle < 1)
        {
            hot_level.text = saveHeadInfo.HotLevel.ToString();
        }
        else
        {
            // For example, with 20 table entries, HotLevel 15 and HotCycle 2, the offset is 15 −
            // 13 = 2, so the label reads "2+2".
            hot_level.text = saveHeadInfo.HotCycle.ToString() + "+" + (saveHeadInfo.HotLevel - (ConfigTable.GetAll().Count - 7)).ToString();   // 循环从倒数第 7 关开始（TownMng.HotLevel）
        }
        honor.text = CommonUtility.FormatAbbreviatedNumber(saveHeadInfo.Honor.ToString(), "F1");
        coin.text = CommonUtility.FormatAbbreviatedNumber(saveHeadInfo.Coin.ToString(), "F1");
        gem.text = CommonUtility.FormatAbbreviatedNumber(saveHeadInfo.Gem.ToString(), "F1");
        gameTime.text = saveHeadInfo.PlayTime.ToString(StringTable.GetString349()) + StringTable.GetPlayTimeSuffix();
        buildingCount.text = saveHeadInfo.HouseCount.ToString();
        heroCount.text = saveHeadInfo.ResidentCount.ToString();
    }

    public void MarkCurrentSlot()
    {
        t_current.SetActive(true);
        btn_delete.SetActive(false);
    }
    public void SelectSlot(int slotId)
    {
        this.slotId = slotId;
        UpdateBtnText();
    }

    public void OnClickLoad()
    {
        MainController.Instance.saveManager.SaveCurrentSlot();
        MainController.Instance.saveManager.RequestLoadRestart(slotId);
    }

    void DeleteSlot()
    {
        // Deleting the loaded slot stops here, with only a log line.
        if (MainController.Instance.saveManager.GetCurrentSlot() == slotId)
        {
            Debug.Log("当前物体是加载存档");
            return;
        }
        MainController.Instance.saveManager.RemoveSlotFile(slotId);
        // Rebuilds the labels from the slot info read after removal.
        UpdateBtnText();
    }

    public void CreateNewSaveInSlot()
    {
        MainController.Instance.saveManager.SaveCurrentSlot();
        MainController.Instance.saveManager.RequestNewGameRestart(slotId);
        UpdateBtnText();
    }

    public void OnClick()
    {
        Debug.Log("保存前重新计算准确的节点");
        // A filled slot is loaded, and an empty one gets a new game.
        if (MainController.Instance.saveManager.HasSaveInSlot(slotId))
        {
            // Choosing the loaded slot only shows an alert, with no save or restart.
            if (slotId == MainController.Instance.saveManager.currentSlot)
            {
                UIController.Instance.AlertComfirm(MainController.Instance.i18N_Controller.GetValue("lkv", null), StringTable.GetString158(), null, 0f);
                return;
            }
            OnClickLoad();
        }
        else
        {
            CreateNewSaveInSlot();
        }
    }

    public void OnClickDelete()
    {
        // DeleteSlot runs only from the popup's callback, so nothing is removed without
        // confirmation.
        UIController.Instance.pnPopupComfirm.GetComponent<PnPopupComfirm>().Show(MainController.Instance.i18N_Controller.GetValue("lli", null), "OKCancel", () => DeleteSlot(), null, 510f);
    }
}
