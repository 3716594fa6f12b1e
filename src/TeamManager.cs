using System.Collections.Generic;
using UnityEngine;

// The heroes' teams (on MainController, saved with the town): a hero dropped on another joins that hero's team. The
// first member leads; the others follow it (HeroFollowState) in the order they joined.
public class TeamManager : MonoBehaviour
{
    public List<Team> teams = new List<Team>();
    public int teamNum;
    public int maxTeamSize = 5;

    public Team GetTeam(int teamId)
    {
        return teams.Find(t => t.teamId == teamId && !t.isDisused);
    }

    public Team GetTeamById(int teamId) => GetTeam(teamId);

    public void CreateTeam(GameObject leader)
    {
        HeroManager hero = leader.GetComponent<HeroManager>();
        Team team = new Team { teamId = teamNum++, teamLeaderGuid = hero.heroUnit.guid };
        team.hero_guids.Add(hero.heroUnit.guid);
        teams.Add(team);
        hero.heroUnit.teamId = team.teamId;
        hero.heroUnit.isTeamLeader = true;
    }

    public bool CanJoinTeam(int teamId)
    {
        Team team = GetTeam(teamId);
        return team != null && team.hero_guids.Count < maxTeamSize;
    }

    public void JoinTeam(GameObject member, int teamId)
    {
        HeroManager hero = member.GetComponent<HeroManager>();
        Team team = GetTeam(teamId);
        if (team == null || team.hero_guids.Contains(hero.heroUnit.guid))
        {
            return;
        }
        LeaveTeam(member, hero.heroUnit.teamId, false);
        team.hero_guids.Add(hero.heroUnit.guid);
        hero.heroUnit.teamId = teamId;
        hero.fsm.ChangeState(NpcBehavior.follow);
    }

    // The hero leaves its team: a leader hands the lead to the next member, and a team left with one hero breaks up.
    public void LeaveTeam(GameObject member, int teamId, bool refresh)
    {
        HeroManager hero = member.GetComponent<HeroManager>();
        Team team = GetTeam(teamId);
        hero.heroUnit.teamId = -1;
        hero.heroUnit.isTeamLeader = false;
        if (team == null || !team.hero_guids.Remove(hero.heroUnit.guid))
        {
            return;
        }
        if (team.hero_guids.Count <= 1)
        {
            team.DisbandTeam();
            return;
        }
        if (team.teamLeaderGuid == hero.heroUnit.guid)
        {
            team.teamLeaderGuid = team.hero_guids[0];
            TownMng.Instance.GetHeroById(team.teamLeaderGuid).heroUnit.isTeamLeader = true;
        }
        if (refresh)
        {
            RefreshTeamView(teamId);
        }
    }

    public void UnRegisterHero(GameObject member, int teamId, bool refresh) => LeaveTeam(member, teamId, refresh);

    public void RefreshTeamView(int teamId)
    {
        Team team = GetTeam(teamId);
        if (team == null)
        {
            return;
        }
        foreach (string guid in team.hero_guids)
        {
            TownMng.Instance.GetHeroById(guid)?.PlayTeamUpGlow();
        }
    }
}
