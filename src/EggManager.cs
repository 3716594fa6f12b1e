/*
 * Keeps one EggUnit record per egg object and advances its hatching: each frame a housed,
 * unfinished egg adds frame time to hatch_time until hatchDuration is reached, and hatchReadyFx
 * follows the finished flag. Dragging makes the object follow the player controller's mouse
 * position; on release a ray is cast and the egg is handed to a building hit by that ray.
 * EnterBuilding and LeaveBuilding keep the egg's building_guid and the building's occupant and
 * hatch-slot lists in step. Hatch needs the finished flag, frees the slot, spawns the hero picked
 * by ChooseHeroId in the same building and destroys the egg.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// 场景中的蛋：在城镇里或被拖进建筑里，在建筑中孵化完成后点击孵化按钮变成英雄。
/// The egg made at the altar (FriendshipMng), dropped by a goblin (TownData) or loaded from a save. Click it for its
/// info panel; drag it onto a building to house it there; once it has been housed hatchDuration seconds it can hatch.
/// </summary>
public class EggManager : MonoBehaviour
{
    public EggUnit eggUnit;
    public Transform bubbleAnchor;
    /// <summary>the hero this kind of egg hatches into; empty: chosen from the egg's genes</summary>
    public string heroId;
    public string portraitPath;
    public float hatchDuration = 60f;
    /// <summary>shown once the egg can hatch</summary>
    public GameObject hatchReadyFx;

    /// <summary>hero ids of the egg heroes whose codex entry is unlocked</summary>
    public static HashSet<string> unlockedEggHeroes = new HashSet<string>();

    /// <summary>
    /// Set by OnMouseDrag and cleared in OnMouseUp; while true, Update moves the egg to the mouse x
    /// and y and keeps its own z.
    /// </summary>
    private bool isDragging;

    /// <summary>
    /// Null until SetEgg, init or InitEggUnit has supplied a record.
    /// </summary>
    public string guid => eggUnit != null ? eggUnit.guid : null;

    /// <summary>
    /// A HashSet, so unlocking the same hero twice has no further effect; the set is static, shared
    /// by every egg, and narrows the choice in ChooseHeroId.
    /// </summary>
    public static void UnlockEgg(string heroId)
    {
        unlockedEggHeroes.Add(heroId);
    }

    /// <summary>
    /// SetEgg must run first because it replaces eggUnit with a fresh record; parent data written
    /// before it would be lost.
    /// </summary>
    public void init(string eggName, string gene1, string gene2, string eggGene, string quality1, string quality2, float age1, float age2, bool isRare1, bool isRare2)
    {
        SetEgg(eggName);
        eggUnit.parent1_gene = gene1;
        eggUnit.parent2_gene = gene2;
        eggUnit.egg_gene = eggGene;
        eggUnit.parent1_quality = quality1;
        eggUnit.parent2_quality = quality2;
        eggUnit.parent1_age = age1;
        eggUnit.parent2_age = age2;
        eggUnit.is_parent1_rare = isRare1;
        eggUnit.is_parent2_rare = isRare2;
    }

    /// <summary>
    /// Builds a new record with a new GUID and copies this prefab's heroId and portraitPath into
    /// it, so a non-empty heroId fixes the hatched hero in ChooseHeroId.
    /// </summary>
    public void SetEgg(string eggId)
    {
        eggUnit = new EggUnit();
        eggUnit.id = eggId;
        eggUnit.guid = Guid.NewGuid().ToString();
        eggUnit.egg_gene = Strings.StringTable.GetString114();
        eggUnit.hero_id = heroId;
        eggUnit.portrait_img_path = portraitPath;
    }

    /// <summary>
    /// Adopts the record as it is, so hatch_time, building_guid and isHatchFinished carry over and
    /// hatching resumes where it stopped.
    /// </summary>
    public void InitEggUnit(EggUnit unit)
    {
        eggUnit = unit;
    }

    void Update()
    {
        if (eggUnit == null)
        {
            return;
        }
        // Progress counts only while building_guid is set. Example: with hatchDuration 60 at 60
        // frames per second each frame adds about 0.0167, so roughly 3600 housed frames finish the
        // egg; time spent outside a building adds nothing.
        if (!eggUnit.isHatchFinished && !string.IsNullOrEmpty(eggUnit.building_guid))
        {
            eggUnit.hatch_time += Time.deltaTime;
            if (eggUnit.hatch_time >= hatchDuration)
            {
                eggUnit.isHatchFinished = true;
            }
        }
        // Compares first so SetActive runs only when the finished flag and the effect's state
        // differ.
        if (hatchReadyFx != null && hatchReadyFx.activeSelf != eggUnit.isHatchFinished)
        {
            hatchReadyFx.SetActive(eggUnit.isHatchFinished);
        }
        if (isDragging)
        {
            Vector3 mouse = MainController.Instance.playerController.mousePosition;
            transform.position = new Vector3(mouse.x, mouse.y, transform.position.z);
        }
    }

    /// <summary>
    /// 住进建筑（fromSave：读档时建筑已记录此蛋）
    /// </summary>
    public void EnterBuilding(BuildingController building, bool fromSave)
    {
        if (building == null)
        {
            return;
        }
        // A loaded egg is already listed by the building, so only the new placement skips
        // re-adding and repositioning. LeaveBuilding runs first so an egg moved between buildings
        // frees its old slot before building_guid is overwritten below.
        if (!fromSave)
        {
            LeaveBuilding();
            building.AddEggResident(eggUnit);
            transform.position = building.GetNextEggPosition(eggUnit);
        }
        eggUnit.building_guid = building.buildingUnit.guid;
        // Runs in both paths, so a loaded egg is still registered as an occupant.
        building.RegisterOccupant(eggUnit);
    }

    public void AddBuilding(BuildingController building, bool fromSave) => EnterBuilding(building, fromSave);

    /// <summary>
    /// The building is looked up before building_guid is cleared; the guid is cleared even when no
    /// building is found, which stops Update from counting hatch time.
    /// </summary>
    public void LeaveBuilding()
    {
        BuildingController building = TownMng.Instance.GetBuildingByGuid(eggUnit.building_guid);
        eggUnit.building_guid = null;
        if (building == null)
        {
            return;
        }
        // Frees the egg's slot in the building's list and resets hatch_index to -1, the EggUnit
        // default for no slot.
        building.buildingUnit.hatch_index_list.Remove(eggUnit.hatch_index);
        eggUnit.hatch_index = -1;
        building.RemoveOccupant(eggUnit);
        building.ReleaseEgg(eggUnit);
    }

    /// <summary>
    /// 点击蛋（或其头像）：显示蛋的信息
    /// </summary>
    public void OnMouseDown()
    {
        UIController.Instance.pnEggInfo.GetComponent<PnEggInfo>().ShowPanel(this);
    }


    /// <summary>
    /// Unity calls this every frame while the mouse stays held after pressing on the egg's
    /// collider.
    /// </summary>
    public void OnMouseDrag()
    {
        isDragging = true;
    }

    /// <summary>
    /// 拖到建筑上松开：住进去
    /// </summary>
    public void OnMouseUp()
    {
        // A click without a drag opens only the info panel and does nothing on release.
        if (!isDragging)
        {
            return;
        }
        isDragging = false;
        Vector3 mouse = MainController.Instance.playerController.mousePosition;
        // The ray starts at z -1000 and points along +z through the mouse x and y. Only the first
        // hit in the returned array with a BuildingController in its parents gets TryRegisterEgg;
        // if none is hit the egg stays where it was dropped.
        foreach (RaycastHit hit in Physics.RaycastAll(new Vector3(mouse.x, mouse.y, -1000f), Vector3.forward))
        {
            BuildingController building = hit.collider.GetComponentInParent<BuildingController>();
            if (building != null)
            {
                building.TryRegisterEgg(gameObject);
                return;
            }
        }
    }

    /// <summary>
    /// 孵化：变成英雄（住在蛋所在的建筑里）
    /// </summary>
    public void Hatch()
    {
        if (!eggUnit.isHatchFinished)
        {
            Debug.Log("EggManager: the egg " + eggUnit.guid + " has not finished hatching");
            return;
        }
        // Fetched before LeaveBuilding, which clears building_guid, so the new hero can still be
        // housed in the same building.
        BuildingController building = TownMng.Instance.GetBuildingByGuid(eggUnit.building_guid);
        LeaveBuilding();

        // Random.value lies in [0, 1), so each parent's quality is picked half the time; the
        // fallback applies when the picked side is empty, even if the other side is set.
        string quality = Random.value < 0.5f ? eggUnit.parent1_quality : eggUnit.parent2_quality;
        if (string.IsNullOrEmpty(quality))
        {
            quality = Strings.StringTable.StringAt1019();
        }
        GameObject hero = TownMng.Instance.SpawnHero(ChooseHeroId(), transform.position, quality, false, false);
        FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_monster_born, transform, 15f);
        // The hero is housed only when it was spawned and the egg's building still exists.
        if (hero != null && building != null)
        {
            TownMng.Instance.AssignResidentChecked(hero, building.gameObject);
        }

        TownMng.Instance.townData.IncrementEggHatchCount();
        // The egg is removed from the town's egg list and unit registry before the object is
        // destroyed.
        TownMng.Instance.eggs.Remove(gameObject);
        TownMng.Instance.UnregisterUnit2(gameObject);
        if (TutorialManager.Instance != null)
        {
            TutorialManager.Instance.InvokeEvent(TutorialEvent.OnHatchSpawned);
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// 由蛋的基因选英雄：种族字母都在蛋基因里的战士或蛋英雄，优先已解锁的蛋英雄、字母最多的
    /// </summary>
    public string ChooseHeroId()
    {
        // A fixed hero id set on the record always wins over the genes.
        if (!string.IsNullOrEmpty(eggUnit.hero_id))
        {
            return eggUnit.hero_id;
        }
        // Gene and race labels are both upper-cased, so matching ignores case. A hero fits when
        // every letter of its race label occurs in the gene: for gene "ABD", label "AB" fits and
        // "AC" does not.
        string gene = (eggUnit.egg_gene ?? Strings.StringTable.GetString114()).ToUpperInvariant();
        List<HeroCodex> fits = HeroTable.GetAll().Values
            .Where(h => h.GetCategory() == "warrior" || h.GetCategory() == "egg")   // 英灵与平民不从蛋里孵出
            .Where(h => !string.IsNullOrEmpty(h.GetRaceLabel()) && h.GetRaceLabel().ToUpperInvariant().All(c => gene.Contains(c)))
            .ToList();
        // With no fitting hero the choice falls back to TownMng's random hero id.
        if (fits.Count == 0)
        {
            return TownMng.Instance.GetRandomHeroId().ToString();
        }
        // Unlocked heroes narrow the list only when at least one of them fits.
        List<HeroCodex> unlocked = fits.Where(h => unlockedEggHeroes.Contains(h.GetHeroId())).ToList();
        if (unlocked.Count > 0)
        {
            fits = unlocked;
        }
        // Keeps the fits with the longest race label and picks one at random; Random.Range with
        // ints excludes the upper bound. Example: labels "A", "AB" and "BD" leave "AB" and "BD",
        // each with a half chance.
        int longest = fits.Max(h => h.GetRaceLabel().Length);
        fits = fits.Where(h => h.GetRaceLabel().Length == longest).ToList();
        return fits[Random.Range(0, fits.Count)].GetHeroId();
    }
}
