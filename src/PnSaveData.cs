/*
 * Drives the save-slot cards among this object's children. LoadDataIndex collects the cards, gives
 * each its slot index through SelectSlot, then marks the save manager's current slot.
 * ReloadSaveData can be called again on its own to refresh the card summaries.
 */
using UnityEngine;

/// <summary>
/// 存档面板：三个存档槽位卡片（BtnSave）
/// </summary>
public class PnSaveData : MonoBehaviour
{
    public BtnSave[] btnSaves;

    /// <summary>
    /// 给每张卡片分配槽位序号并显示
    /// </summary>
    public void LoadDataIndex()
    {
        // Passing true includes inactive children, so hidden cards also get a slot index; the
        // returned order decides which card is slot 0, 1 and 2.
        btnSaves = GetComponentsInChildren<BtnSave>(true);
        ReloadSaveData();
        RefreshSaveButtonCover(MainController.Instance.saveManager.currentSlot);
    }

    /// <summary>
    /// 重新读取每个槽位的存档摘要
    /// </summary>
    public void ReloadSaveData()
    {
        for (int i = 0; i < btnSaves.Length; i++)
        {
            btnSaves[i].SelectSlot(i);
        }
    }

    /// <summary>
    /// 标出当前存档（不能删除），其他存档可删除
    /// </summary>
    public void RefreshSaveButtonCover(int slot)
    {
        // Any card whose index is not slot hides its current tag and shows its delete button.
        for (int i = 0; i < btnSaves.Length; i++)
        {
            if (i == slot)
            {
                btnSaves[i].MarkCurrentSlot();
                continue;
            }
            btnSaves[i].t_current.SetActive(false);
            btnSaves[i].btn_delete.SetActive(true);
        }
    }
}
