/*
 * A hero state that walks the hero to its assigned building and holds it there while the building
 * stands. The constructor passes BeginWork, UpdateApproach and StopWorking to Bind. BeginWork
 * takes the hero out of its team and fixes the target, speed and stopping offset, and
 * UpdateApproach then uses them. UpdateApproach sends the hero back to patrol when the target is
 * gone, unbuilt or the hero is waiting to register. The ending methods all clear brain.isWorking
 * and show the weapon again.
 */
using System;
using UnityEngine;

[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
public class BuildingWorkState : HeroStateBase
{
    private Brain brain;
    private FSM fsm;
    private HeroManager heroManager;
    private GameObject targetBuilding;
    private float moveSpeed;
    private float rangeOffset;

    public void StopWorking()
    {
        this.brain.isWorking = false;
        this.heroManager.ShowWeaponSprite();
    }

    public void BeginWork()
    {
        UnityEngine.Debug.Log(Strings.StringTable.ebv());
        this.brain.isWorking = true;
        this.heroManager.ShowHammerSprite();
        if (this.heroManager.heroUnit.teamId != -1)
        {
            MainController.Instance.teamManager.LeaveTeam(this.heroManager.gameObject, this.heroManager.heroUnit.teamId, true);
        }
        this.targetBuilding = this.heroManager.AssignedBuilding.gameObject;
        // This is 80 percent of the hero's scaled stat; UpdateApproach multiplies it by 5.5 per
        // second.
        this.moveSpeed = this.heroManager.heroUnit.ComputeScaledStat(Strings.StringTable.GetString293()) * 0.8f;
        // The random offset spreads out where heroes stop. With interactRange 50 and an offset of
        // -20, the hero stops within 30 units of the building on x.
        this.rangeOffset = UnityEngine.Random.Range(-20f, 20f);
        this.heroManager.GetComponent<Collider>().excludeLayers = 768;
    }
    public void PauseWork()
    {
        this.brain.isWorking = false;
        this.heroManager.ShowWeaponSprite();
    }
    public BuildingWorkState(FSM fsm)
    {
        this.fsm = fsm;
        this.heroManager = fsm.heroManager;
        this.brain = fsm.brain;
        Bind(BeginWork, UpdateApproach, StopWorking);
    }
    public void UpdateApproach()
    {
        if (this.targetBuilding == null)
        {
            UnityEngine.Debug.Log(Strings.StringTable.bzr());
            this.fsm.ChangeState(NpcBehavior.patrol);
            return;
        }
        if (this.heroManager.heroUnit.isWaitToRegister)
        {
            this.fsm.ChangeState(NpcBehavior.patrol);
            return;
        }
        if (!this.targetBuilding.GetComponent<BuildingController>().buildingUnit.isBuild)
        {
            UnityEngine.Debug.Log(Strings.StringTable.csn());
            if (this.heroManager.heroUnit.isInHouse)
            {
                this.heroManager.LeaveHouse(false, false);
            }
            this.fsm.ChangeState(NpcBehavior.patrol);
            this.heroManager.GetComponent<Collider>().excludeLayers = 256;
            return;
        }
        // Leaving the house takes this call; walking resumes on the next one.
        if (this.heroManager.heroUnit.isInHouse)
        {
            this.heroManager.LeaveHouse(false, false);
            UnityEngine.Debug.Log(Strings.StringTable.cso());
            return;
        }
        Vector3 vector = new Vector3(this.targetBuilding.transform.position.x, this.targetBuilding.transform.position.y, this.heroManager.transform.position.z);
        // Only the horizontal gap counts; inside the stopping distance the hero idles.
        if (Vector3.Distance(new Vector3(this.heroManager.transform.position.x, 0f, 0f), new Vector3(vector.x, 0f, 0f)) < this.heroManager.heroUnit.interactRange + this.rangeOffset)
        {
            this.heroManager.EnsureIdleAnim();
            return;
        }
        // Faces the building by mirroring the child's x scale.
        if (this.targetBuilding.transform.position.x > this.heroManager.transform.position.x)
        {
            this.heroManager.transform.Find(Strings.StringTable.bxy()).localScale = new Vector3(1f, 1f, 1f);
        }
        else
        {
            this.heroManager.transform.Find(Strings.StringTable.bxy()).localScale = new Vector3(-1f, 1f, 1f);
        }
        if (Vector3.Distance(this.heroManager.transform.position, vector) >= this.heroManager.heroUnit.interactRange + this.rangeOffset)
        {
            // Moves along x only and keeps the hero's own y and z.
            this.heroManager.transform.position = Vector3.MoveTowards(this.heroManager.transform.position, new Vector3(vector.x, this.heroManager.transform.position.y, this.heroManager.transform.position.z), this.moveSpeed * 5.5f * Time.deltaTime);
            this.heroManager.AnimatorHelp.Play(Strings.StringTable.bzd());
        }
    }
    /// <summary>
    /// This method and the two below do the same two steps as StopWorking.
    /// </summary>
    public void AbortWork()
    {
        this.brain.isWorking = false;
        this.heroManager.ShowWeaponSprite();
    }
    public void ReleaseHero()
    {
        this.brain.isWorking = false;
        this.heroManager.ShowWeaponSprite();
    }
    public void CancelWork()
    {
        this.brain.isWorking = false;
        this.heroManager.ShowWeaponSprite();
    }
}
