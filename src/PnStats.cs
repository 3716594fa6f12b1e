/*
 * Opens the statistics panel and, on each call, copies the town's cumulative counters from
 * TownMng's townData into their labels as plain ToString text, with no abbreviation. The labels
 * are filled only when RefreshDisplay runs, so they do not follow later changes while the panel
 * stays open.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// 统计面板：城镇累计数据（TownData）
/// </summary>
public class PnStats : MonoBehaviour
{
    public TextMeshProUGUI t_honor_get;
    public TextMeshProUGUI t_coin_get;
    public TextMeshProUGUI t_gem_get;
    public TextMeshProUGUI t_recruit_hero;
    public TextMeshProUGUI t_monster_killed;
    public TextMeshProUGUI t_boss_killed;
    public TextMeshProUGUI t_boss_summoned;
    public TextMeshProUGUI t_rite_count;
    public TextMeshProUGUI t_hero_dead;
    public TextMeshProUGUI t_egg_hatch;
    public TextMeshProUGUI t_coin_per_min;

    /// <summary>
    /// 打开统计面板
    /// </summary>
    public void RefreshDisplay()
    {
        gameObject.SetActive(true);
        // The TownData reference is read once per refresh, and every label below comes from this
        // same object.
        TownData data = TownMng.Instance.townData;
        t_honor_get.text = data.AccumulatedHonorGet.ToString();
        t_coin_get.text = data.AccumulatedCoinGet.ToString();
        t_gem_get.text = data.AccumulatedGemGet.ToString();
        t_recruit_hero.text = data.AccumulatedRecruitHeroCount.ToString();
        t_monster_killed.text = data.AccumulatedMonsterKilled.ToString();
        t_boss_killed.text = data.AccumulatedBossKilled.ToString();
        t_boss_summoned.text = data.AccumulatedBossSummoned.ToString();
        t_rite_count.text = data.AccumulatedRiteCount.ToString();
        t_hero_dead.text = data.hero_dead_count.ToString();
        t_egg_hatch.text = data.egg_hatch_count.ToString();
        t_coin_per_min.text = data.coin_per_min.ToString();
    }
}
