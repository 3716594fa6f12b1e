/*
 * Hover tooltip for the egg button. It needs both altar slots filled and otherwise returns without
 * showing. If either hero is blessed, it shows that hero absorbing the other's race label; if not,
 * it shows the distinct characters of both labels merged.
 */
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// 悬停生蛋按钮：祭坛上的两位英雄，以及结果（生出的蛋的基因，或被祝福英雄吸收另一位）
/// </summary>
public class PnCreateEggInfo : MonoBehaviour
{
    public TextMeshProUGUI t_hero1;
    public TextMeshProUGUI t_hero2;
    public TextMeshProUGUI t_result;

    public void ShowPanel()
    {
        AltarController altar = TownMng.Instance.altar.GetComponent<AltarController>();
        if (altar.hero1 == null || altar.hero2 == null)
        {
            return;
        }
        HeroUnit hero1 = altar.hero1.GetComponent<HeroManager>().heroUnit;
        HeroUnit hero2 = altar.hero2.GetComponent<HeroManager>().heroUnit;
        t_hero1.text = hero1.heroName + " " + hero1.RaceLabel;
        t_hero2.text = hero2.heroName + " " + hero2.RaceLabel;
        if (hero1.isBlessed || hero2.isBlessed)
        {
            // If both heroes are blessed, hero1 counts as the blessed one and hero2 as the source.
            HeroUnit blessed = hero1.isBlessed ? hero1 : hero2;
            HeroUnit source = hero1.isBlessed ? hero2 : hero1;
            t_result.text = blessed.heroName + " + " + source.RaceLabel;
        }
        else
        {
            // The HashSet drops repeated characters, so labels "ab" and "bc" yield the three
            // letters a, b and c.
            t_result.text = new string(new System.Collections.Generic.HashSet<char>(hero1.RaceLabel + hero2.RaceLabel).ToArray());
        }
        gameObject.SetActive(true);
    }

    public void ClosePanel()
    {
        gameObject.SetActive(false);
    }
}
