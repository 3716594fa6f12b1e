/*
 * Holds serializable team data: an id, the ordered hero guids, a leader guid and a disused flag.
 * DisbandTeam, DissolveTeam, ReleaseHeroes and BreakUpTeam share one body. Each marks the team
 * disused and resolves every listed hero through TownMng. It then clears that hero's leader flag,
 * sets its team id to -1 and plays a burst effect. None of them empties hero_guids. The remaining
 * methods return a guid's position in hero_guids, or the leader's GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Team
{
    public int teamId;
    /// <summary>
    /// The list order is the slot order that the index lookups return.
    /// </summary>
    public List<string> hero_guids = new List<string>();
    public bool isDisused = false;
    /// <summary>
    /// The starting leader guid comes from the string table.
    /// </summary>
    public string teamLeaderGuid = Strings.StringTable.GetString114();

    public void DisbandTeam()
    {
        this.isDisused = true;
        // The list is only read, not emptied, so the count in each log line is always the full
        // team size.
        foreach (string hero_guid in this.hero_guids)
        {
            Debug.Log("hero_guid==》" + hero_guid + "  从编队" + teamId.ToString() + "中删除.,编队需要的英雄数量" + this.hero_guids.Count.ToString());
            HeroManager hero = TownMng.Instance.GetHeroById(hero_guid);
            hero.heroUnit.isTeamLeader = false;
            // A team id of -1 marks the hero as belonging to no team.
            hero.heroUnit.teamId = -1;
            hero.PlayDisteamUpBurst();
        }

        Debug.Log(teamId.ToString() + "》编队弃用绑定断开.");
    }

    public void DissolveTeam()
    {
        this.isDisused = true;
        foreach (string hero_guid in this.hero_guids)
        {
            Debug.Log("hero_guid==》" + hero_guid + "  从编队" + teamId.ToString() + "中删除.,编队需要的英雄数量" + this.hero_guids.Count.ToString());
            HeroManager hero = TownMng.Instance.GetHeroById(hero_guid);
            hero.heroUnit.isTeamLeader = false;
            hero.heroUnit.teamId = -1;
            hero.PlayDisteamUpBurst();
        }

        Debug.Log(teamId.ToString() + "》编队弃用绑定断开.");
    }

    /// <summary>
    /// <para>确认编队中包含该英雄</para>
    /// </summary>
    /// <param name="guid"></param>
    /// <returns></returns>
    public int IndexOfHero(string guid)
    {
        // Returns the zero-based position of the first match, or -1 when the guid is absent. For
        // example, with ["a","b"], "b" gives 1.
        return hero_guids.IndexOf(guid);
    }

    /// <summary>
    /// <para>从编队数据中查找该英雄</para>
    /// </summary>
    /// <param name="guid"></param>
    /// <returns></returns>
    public int GetHeroSlot(string guid)
    {
        return hero_guids.IndexOf(guid);
    }

    /// <summary>
    /// <para>返回编队队长游戏物体</para>
    /// </summary>
    /// <returns></returns>
    public GameObject GetLeaderObject()
    {
        HeroManager i = TownMng.Instance.GetHeroById(teamLeaderGuid);
        // Null means teamLeaderGuid did not resolve to a hero in TownMng. Callers get null instead
        // of an object.
        if (i == null)
        {
            Debug.LogWarning(string.Format("={0}编队获取队长的hero_guid={1},为空", teamId, teamLeaderGuid));

            return null;
        }

        return i.gameObject;
    }

    public void ReleaseHeroes()
    {
        this.isDisused = true;
        foreach (string hero_guid in this.hero_guids)
        {
            Debug.Log("hero_guid==》" + hero_guid + "  从编队" + teamId.ToString() + "中删除.,编队需要的英雄数量" + this.hero_guids.Count.ToString());
            HeroManager hero = TownMng.Instance.GetHeroById(hero_guid);
            hero.heroUnit.isTeamLeader = false;
            hero.heroUnit.teamId = -1;
            hero.PlayDisteamUpBurst();
        }

        Debug.Log(teamId.ToString() + "》编队弃用绑定断开.");
    }

    /// <summary>
    /// <para>确认编队中包含该英雄</para>
    /// </summary>
    /// <param name="guid"></param>
    /// <returns></returns>
    public int HeroIndexOf(string guid)
    {
        // Same lookup as IndexOfHero: the first match's index, or -1.
        return hero_guids.IndexOf(guid);
    }

    public void BreakUpTeam()
    {
        this.isDisused = true;
        foreach (string hero_guid in this.hero_guids)
        {
            Debug.Log("hero_guid==》" + hero_guid + "  从编队" + teamId.ToString() + "中删除.,编队需要的英雄数量" + this.hero_guids.Count.ToString());
            HeroManager hero = TownMng.Instance.GetHeroById(hero_guid);
            hero.heroUnit.isTeamLeader = false;
            hero.heroUnit.teamId = -1;
            hero.PlayDisteamUpBurst();
        }

        Debug.Log(teamId.ToString() + "》编队弃用绑定断开.");
    }

    /// <summary>
    /// <para>返回编队队长游戏物体</para>
    /// </summary>
    /// <returns></returns>
    public GameObject FindLeaderObject()
    {
        HeroManager i = TownMng.Instance.GetHeroById(teamLeaderGuid);
        if (i == null)
        {
            // The warning logs the team id and the leader guid that failed to resolve.
            Debug.LogWarning(string.Format("={0}编队获取队长的hero_guid={1},为空", teamId, teamLeaderGuid));

            return null;
        }

        return i.gameObject;
    }

    /// <summary>
    /// <para>从编队数据中查找该英雄</para>
    /// </summary>
    /// <param name="guid"></param>
    /// <returns></returns>
    public int FindHeroPosition(string guid)
    {
        // Same lookup as GetHeroSlot: the first match's index, or -1.
        return hero_guids.IndexOf(guid);
    }
}
