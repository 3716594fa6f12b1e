/*
 * Opens the guild panel and fills it once with the counts of town heroes, teams and heroic
 * spirits; the numbers are not updated while the panel stays open.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// 公会面板：英雄、队伍、英灵数量
/// </summary>
public class PnGuild : MonoBehaviour
{
    public TextMeshProUGUI t_hero_count;
    public TextMeshProUGUI t_team_count;
    public TextMeshProUGUI t_heroic_spirit_count;

    /// <summary>
    /// 打开公会面板
    /// </summary>
    public void RefreshDisplay()
    {
        gameObject.SetActive(true);
        t_hero_count.text = TownMng.Instance.heros.Count.ToString();
        t_team_count.text = MainController.Instance.teamManager.teams.Count.ToString();
        t_heroic_spirit_count.text = TownMng.Instance.heroicSpirits.Count.ToString();
    }
}
