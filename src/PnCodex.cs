/*
 * Codex panel. The first time it opens, it creates one BarCodexUnit per entry in MenuDataManager's
 * codex dictionary and keeps them in entries. On every open it asks each cell to redraw itself,
 * then counts the unlocked entries for the progress label.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// 图鉴面板：每个英雄一个头像格子（BarCodexUnit），已解锁数量
/// </summary>
public class PnCodex : MonoBehaviour
{
    public BarCodexUnit codexUnitPrefab;
    public Transform content;
    public TextMeshProUGUI t_progress;

    /// <summary>
    /// Cells created so far; they are built once and reused on every later open.
    /// </summary>
    private readonly List<BarCodexUnit> entries = new List<BarCodexUnit>();

    /// <summary>
    /// 打开图鉴
    /// </summary>
    public void RefreshDisplay()
    {
        gameObject.SetActive(true);
        // Cells are only created while the list is empty, so reopening reuses them rather than
        // adding more. A missing prefab leaves the list empty, and the progress label is still
        // filled.
        if (entries.Count == 0 && codexUnitPrefab != null)
        {
            foreach (CodexData data in MenuDataManager.Instance.GetCodexDict().Values)
            {
                BarCodexUnit unit = Instantiate(codexUnitPrefab, content);
                unit.BindCodexPlain(data);
                entries.Add(unit);
            }
        }
        RefreshAllEntries();
    }

    /// <summary>
    /// 刷新所有格子（解锁、品质、语言）
    /// </summary>
    public void RefreshAllEntries()
    {
        foreach (BarCodexUnit unit in entries)
        {
            unit.RefreshCodexState();
        }
        Dictionary<int, CodexData> codex = MenuDataManager.Instance.GetCodexDict();
        // The count is taken from the dictionary rather than from the cells, so it reflects
        // is_unlock directly.
        int unlocked = 0;
        foreach (CodexData data in codex.Values)
        {
            if (data.is_unlock) unlocked++;
        }
        // Reads unlocked over total, for example 7 of 20 unlocked shows "7/20".
        t_progress.text = unlocked + "/" + codex.Count;
    }
}
