/*
 * Tracks one hero's codex entry: its id, the best quality tier reached and whether it is unlocked.
 * Tier labels and indices convert both ways through two matching switches with seven tiers.
 * Unknown input falls back to index 0 or its label in either direction. The hero name and quality
 * text are looked up in HeroTable by the id as a string.
 */
using UnityEngine;
[System.Serializable]
public class CodexData
{
    
    public int hero_id;
    public int quality;
    public bool is_unlock;
    public string HeroDescription
    {
        get
        {
            return HeroTable.GetSceneData(hero_id.ToString()).name;
        }
    }
    // 根据品质获取段位名称
    public string GetRankLabel(int level)
    {
        // index 是从 0 开始的，转换为对应的 Tier 名称
        switch (level)
        {
            case 0: return "白银";
            case 1: return "黄金";
            case 2: return "紫金";
            case 3: return "黄紫";
            case 4: return "宝石";
            case 5: return "钻石2";
            case 6: return "钻石";
            default: return "白银";
        }
    }
    
    
    // 根据段位名称获取索引
    public int FindQualityByKey(string tierName)
    {
        // Must stay in step with GetRankLabel; the label for 5 maps back to 5, but an unknown name
        // returns 0, the same as the first tier.
        switch (tierName)
        {
            case "白银":
                return 0;
            case "黄金":
                return 1;
            case "紫金":
                return 2;
            case "黄紫":
                return 3;
            case "宝石":
                return 4;
            case "钻石2":
                return 5;
            case "钻石":
                return 6;
            default:
                return 0;
        }
    }
    // 更新英雄品质及解锁状态
    public void ApplyUnlockResult(int tier, int unlock_id)
    {
        // 检测若质量大于当前品质，则更新质量
        if (tier > quality)
        {
            quality = tier;
        }

        // 是否解锁
        if (unlock_id == hero_id || is_unlock == false)
        {
            is_unlock = true;
        }
    }
    
    public int GetLengthOfTextById(int id)
    {
        // Returns the character length of the hero's quality text, not a tier index.
        return HeroTable.GetSceneData(id.ToString()).quality.Length;
    }

    
}
