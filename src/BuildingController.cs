/*
 * Runs one town building as a Unity component around a BuildingUnit record that holds its level,
 * tax, residents and construction timer. Start registers the component with UpdateManager, and
 * each OnUpdate refreshes the tax-wait flag, coin hint and sleep effect, then counts down
 * construction. Residents (heroes and eggs) are kept as guid strings in buildingUnit.residents,
 * while herosInBuilding lists who is physically inside. Every assignment and eviction path ends by
 * rebuilding the portrait panel's resident frames. StartUpgrade spends currency, advances the
 * level and starts a build timer; when the timer reaches zero, CompleteBuild swaps the sprite and
 * raises OnBuildingCompleted. Each level's visuals live in a child object named by the level
 * index, "0" for level 1, and most visual lookups go through that child.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Strings;

public class BuildingController : MonoBehaviour, IBuildingPlacer, IUpdatable
{
    [ReadOnly]
    public string Info = StringTable.StringAt1002();

    /// <summary>
    /// Defaults to true and is rewritten by ApplyPortraitSetting whenever InitializeFromId or
    /// SetBuildingUnit runs, following the player's all-portrait setting.
    /// </summary>
    public bool isPortraitAlways = true;

    /// <summary>
    /// Start, OnUpdate and most methods dereference this without a null check, so it must be set
    /// through InitializeFromId, SetBuildingUnit or the Inspector before Start runs.
    /// </summary>
    public BuildingUnit buildingUnit;

    /// <summary>
    /// 每次收税时触发的事件。
    /// </summary>
    public static event Action OnTaxCollected;
    /// <summary>
    /// Raised both by CompleteBuild, when construction or an upgrade finishes, and by
    /// PlaceBuilding, when a new building is first placed.
    /// </summary>
    public static event Action OnBuildingCompleted;
    /// <summary>
    /// 建筑年级提升时
    /// </summary>
    public static event Action OnBuildingUpgraded;
    /// <summary>
    /// Copied from buildingUnit.guid by the two setup methods, and written into a hero's
    /// buildingGuid by AssignHeroResident.
    /// </summary>
    public string guid;
    /// <summary>
    /// 金币特效
    /// </summary>
    public GameObject coin_particle;
    /// <summary>
    /// zzz特效
    /// </summary>
    public GameObject sleep_fx;
    /// <summary>
    /// Shown whenever tax is above zero; PositionAnchors moves it onto a marker under the active
    /// level child.
    /// </summary>
    public GameObject coin_hint;
    public GameObject ui_anchor;
    /// <summary>
    /// Base position for eggs: GetNextEggPosition offsets from it, and SetPreviewPosition snaps
    /// eggs' x to it.
    /// </summary>
    public GameObject egg_anchor;
    /// <summary>
    /// Smoke from RefreshSprite spawns here.
    /// </summary>
    public GameObject smoke_anchor;
    public GameObject portrait_anchor;

    /// <summary>
    /// Renderer.material returns a per-renderer instance, so setting the highlight float affects
    /// only this building. Start and RefreshSprite both reassign it from the active level child.
    /// </summary>
    public Material spriteMaterial;

    [Header("增强标志")]
    public GameObject enhanceIndicator;

    /// <summary>
    /// Sets the coin collision plane, takes the material of the current level child (level 1 means
    /// child "0"), then joins the update loop. Without UpdateManager, OnUpdate never runs and
    /// construction never finishes.
    /// </summary>
    private void Start()
    {
        SetupCoinCollisionPlane();

        spriteMaterial = transform.Find((buildingUnit.level - 1).ToString()).GetComponent<SpriteRenderer>().material;

        if (UpdateManager.Instance != null)
            UpdateManager.Instance.AddUpdatable(this);
    }

    /// <summary>
    /// Detaching keeps the manager from calling OnUpdate on a destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        if (UpdateManager.Instance != null)
        {
            UpdateManager.Instance.DetachUpdatable(this);
        }
    }

    /// <summary>
    /// These checks only log warnings and change nothing. Unity calls OnEnable before Start, so the
    /// spriteMaterial check passes on first enable only if that field was set in advance.
    /// </summary>
    private void OnEnable()
    {
        if (buildingUnit == null)
        {
            Debug.LogWarning(StringTable.StringAt789() + gameObject.name + StringTable.StringAt790());
        }

        if (coin_particle == null)
        {
            Debug.LogWarning(StringTable.StringAt789() + gameObject.name + StringTable.StringAt791());
        }

        if (sleep_fx == null)
        {
            Debug.LogWarning(StringTable.StringAt789() + gameObject.name + StringTable.StringAt792());
        }

        if (coin_hint == null)
        {
            Debug.LogWarning(StringTable.StringAt789() + gameObject.name + StringTable.StringAt793());
        }

        if (ui_anchor == null)
        {
            Debug.LogWarning(StringTable.StringAt789() + gameObject.name + StringTable.StringAt794());
        }

        if (egg_anchor == null)
        {
            Debug.LogWarning(StringTable.StringAt789() + gameObject.name + StringTable.StringAt795());
        }

        if (smoke_anchor == null)
        {
            Debug.LogWarning(StringTable.StringAt789() + gameObject.name + StringTable.StringAt796());
        }

        if (portrait_anchor == null)
        {
            Debug.LogWarning(StringTable.StringAt789() + gameObject.name + StringTable.StringAt797());
        }

        if (spriteMaterial == null)
        {
            Debug.LogWarning(StringTable.StringAt789() + gameObject.name + StringTable.StringAt798());
        }
    }

    /// <summary>
    /// Collision plane slot 0 of the coin particles is pointed at a transform found under
    /// GameScene, so coins collide with that plane. A missing particle object skips this; a missing
    /// scene child throws.
    /// </summary>
    private void SetupCoinCollisionPlane()
    {
        if (coin_particle != null)
        {
            coin_particle.GetComponent<ParticleSystem>().collision.SetPlane(0, MainController.Instance.GameScene.transform.Find(StringTable.StringAt1067()).gameObject.transform);
        }
    }

    /// <summary>
    /// With the all-portrait setting on, the portrait is shown at once with -1f, unlike the 0f and
    /// 1.5f used by the panel-opening methods.
    /// </summary>
    private void ApplyPortraitSetting()
    {
        if (UIController.Instance.pnSetting.GetComponent<PnSetting>().settingData.isAllPortrait)
        {
            isPortraitAlways = true;
            UIController.Instance.ShowPortrait(this, -1f);
            return;
        }
        isPortraitAlways = false;
    }

    /// <summary>
    /// Builds a fresh unit from an id. A null or empty id logs an error and leaves the current unit
    /// and guid as they were.
    /// </summary>
    public void InitializeFromId(string buildingId)
    {
        if (string.IsNullOrEmpty(buildingId))
        {
            Debug.LogError(StringTable.StringAt789() + gameObject.name + StringTable.StringAt799());
            return;
        }
        buildingUnit = new BuildingUnit();
        buildingUnit.Initialize(buildingId);
        guid = buildingUnit.guid;
        ApplyPortraitSetting();
    }

    /// <summary>
    /// Adopts an existing unit instead of creating one; null logs and keeps the previous unit.
    /// </summary>
    public void SetBuildingUnit(BuildingUnit unit)
    {
        if (unit == null)
        {
            Debug.LogError(StringTable.StringAt789() + gameObject.name + StringTable.StringAt1151());
            return;
        }
        buildingUnit = unit;
        guid = unit.guid;
        ApplyPortraitSetting();
    }

    /// <summary>
    /// 隐藏增强标志
    /// </summary>
    public void HideEnhanceIndicator()
    {
        if (enhanceIndicator != null)
        {
            enhanceIndicator.SetActive(false);
        }
    }

    /// <summary>
    /// 显示增强标志
    /// </summary>
    public void ShowEnhanceIndicator()
    {
        if (enhanceIndicator != null)
        {
            enhanceIndicator.SetActive(true);
        }
    }

    /// <summary>
    /// 设置金币
    /// </summary>
    public void UpdateCoinHint()
    {
        // Runs every frame from OnUpdate; zero or negative tax hides the hint.
        if (buildingUnit.tax > 0)
        {
            coin_hint.SetActive(true);
        }
        else
        {
            coin_hint.SetActive(false);
        }
    }

    /// <summary>
    /// The flag turns on at the cap itself, not only past it: with TaxCap 100, tax 100 sets it true
    /// and tax 99 sets it false.
    /// </summary>
    public void UpdateTaxWaitFlag()
    {
        if (buildingUnit.tax >= buildingUnit.TaxCap)
        {
            buildingUnit.needWaitingForTakeTax = true;
        }
        else
        {
            buildingUnit.needWaitingForTakeTax = false;
        }
    }

    /// <summary>
    /// Construction ticks last, so when CompleteBuild fires this frame, it follows the flag and
    /// visual refresh.
    /// </summary>
    public void OnUpdate()
    {
        UpdateTaxWaitFlag();
        UpdateCoinHint();
        UpdateSleepEffect();
        TickBuildTimer();
    }

    /// <summary>
    /// Strips only abilities triggered by relate_buff, the ones tied to the hero's building.
    /// </summary>
    public void UnbindHero(HeroManager hero)
    {
        hero.RemoveAbilitiesByTrigger(SpecialAbility.AbilityType.relate_buff);
    }

    /// <summary>
    /// Drag-and-drop entry for housing a hero. Guards run in order: missing hero data, heroic
    /// spirit, level too high, then capacity. The early returns leave the highlight on; only the
    /// success and full branches reach HighlightOff at the end.
    /// </summary>
    public void TryAssignHero(GameObject heroObject)
    {
        if (heroObject == null)
        {
            Debug.Log(StringTable.StringAt802());
            return;
        }

        HeroManager hero = heroObject.GetComponent<HeroManager>();

        if (hero == null || hero.heroUnit == null)
        {
            Debug.LogError(StringTable.StringAt803());
            return;
        }

        if (buildingUnit == null)
        {
            Debug.LogError(StringTable.StringAt804());
            return;
        }

        if (hero.heroUnit.isHeroicSpirit)
        {
            UIController.Instance.TipsWarning(MainController.Instance.i18N_Controller.GetI18NText(StringTable.StringAt805(), null), StringTable.GetString154(), heroObject.transform.Find(StringTable.GetString287()), 0f);
            return;
        }

        //假如级别不够，提示警告。
        if (!CanHeroEnter(heroObject))
        {
            UIController.Instance.TipsWarning(MainController.Instance.i18N_Controller.GetI18NText(StringTable.StringAt806(), null), StringTable.GetString154(), heroObject.transform.Find(StringTable.GetString287()), 0f);
            return;
        }

        if (HasFreeSlot())
        {
            //分辨是否住了
            if (buildingUnit.residents.Find(residentGuid => residentGuid == hero.heroUnit.guid) != null)
            {
                UIController.Instance.TipsWarning(MainController.Instance.i18N_Controller.GetI18NText(StringTable.StringAt807(), null), StringTable.GetString154(), heroObject.transform.Find(StringTable.GetString287()), 0f);
                return;
            }

            //假如存在住的建筑，那就把ta踢出去。
            if (hero.AssignedBuilding != null)
            {
                hero.AssignedBuilding.EvictHeroResident(hero.heroUnit);
            }

            // Sweeps every other building for a leftover copy of this hero's guid, catching stale
            // entries that AssignedBuilding did not point to. This building is skipped because the
            // duplicate check above already covers it.
            bool flag_has_clean_building_tag = false;
            //遍历所有建筑，删除所有此id
            foreach (GameObject i in TownMng.Instance.buildings)
            {
                if (i == null || i == gameObject)
                {
                    continue;
                }

                BuildingController sortController = i.GetComponent<BuildingController>();

                if (sortController == null ||
                    sortController.buildingUnit == null)
                {
                    continue;
                }

                //检查是否包含此角色
                if (!sortController.buildingUnit.residents.Contains(hero.heroUnit.guid))
                {
                    continue;
                }

                // List.Remove drops only the first occurrence of the guid.
                sortController.buildingUnit.residents.Remove(hero.heroUnit.guid);

                sortController.UnbindHero(hero);

                UIController.Instance.getPnBuildingPortraitApi(sortController)?.RebuildResidentFrames();

                Debug.LogWarning(
                    StringTable.StringAt808() + i.name + StringTable.StringAt809() + hero.heroUnit.guid + StringTable.StringAt810());

                flag_has_clean_building_tag = true;
            }
            //假如上个步骤删除了角色，那就设置
            if (flag_has_clean_building_tag)
            {
                hero.heroUnit.buildingGuid = null;
            }

            // The actual assignment is delegated to TownMng, with this building's GameObject as
            // the target.
            TownMng.Instance.AssignResidentChecked(heroObject, gameObject);

            //给出正面反馈
            UIController.Instance.TipsWarning(MainController.Instance.i18N_Controller.GetI18NText(StringTable.StringAt811(), null), StringTable.GetString472(), heroObject.transform.Find(StringTable.GetString287()), 0f);

            // A hero waiting to register, set up by QueueHeroRegistration, leaves that state once
            // it is housed.
            if (hero.heroUnit.isWaitToRegister)
            {
                hero.ExitWaitRegister();
            }
        }
        else
        {
            //假如达到上线，Over Limit
            UIController.Instance.TipsWarning(MainController.Instance.i18N_Controller.GetI18NText(StringTable.StringAt812(), null), StringTable.GetString154(), heroObject.transform.Find(StringTable.GetString287()), 0f);
        }
        HighlightOff();
    }

    /// <summary>
    /// Tracks physical presence in herosInBuilding, separate from residency. The bounce tween plays
    /// on the active level child first. Heroes and eggs are added once each; any other member type
    /// is ignored.
    /// </summary>
    public void RegisterOccupant(MemberUnit member)
    {
        TweenHelper.RewindAndPlayTween(transform.Find((buildingUnit.level - 1).ToString()).gameObject, StringTable.GetString596());
        if (member is HeroUnit)
        {
            if (buildingUnit.herosInBuilding.Find(residentGuid => residentGuid == (member as HeroUnit).guid) == null)
            {
                buildingUnit.herosInBuilding.Add(member.guid);
            }
        }
        else if (member is EggUnit)
        {
            if (buildingUnit.herosInBuilding.Find(residentGuid => residentGuid == (member as EggUnit).guid) == null)
            {
                buildingUnit.herosInBuilding.Add(member.guid);
            }
        }
    }

    /// <summary>
    /// The tween plays even for an unknown member type, which then only logs an error.
    /// </summary>
    public void RemoveOccupant(MemberUnit member)
    {
        TweenHelper.RewindAndPlayTween(transform.Find((buildingUnit.level - 1).ToString()).gameObject, StringTable.GetString596());

        if (member is HeroUnit)
        {
            buildingUnit.herosInBuilding.Remove(member.guid);
        }
        else if (member is EggUnit)
        {
            buildingUnit.herosInBuilding.Remove(member.guid);
        }
        else
        {
            Debug.LogError(StringTable.StringAt801());
        }
    }

    /// <summary>
    /// Moves a resident out so it can be placed again. A hero inside a house must first leave
    /// successfully, or a warning is shown and nothing changes. After eviction the hero is flagged
    /// to wait for registration, which TryAssignHero clears.
    /// </summary>
    public void QueueHeroRegistration(HeroUnit hero)
    {
        HeroManager heroManager = TownMng.Instance.GetHeroById(hero.guid);
        if (heroManager == null)
        {
            Debug.LogError(StringTable.StringAt813());
            return;
        }

        if (hero.isInHouse && !heroManager.LeaveHouse(false, true))
        {
            UIController.Instance.TipsWarning(MainController.Instance.i18N_Controller.GetI18NText(StringTable.StringAt814(), null), StringTable.GetString154(), null, 0f);
            return;
        }

        EvictHeroResident(hero);
        hero.isWaitToRegister = true;

        PnBuildingPortrait pnp = UIController.Instance.getPnBuildingPortraitApi(this);
        if (pnp == null)
        {
            Debug.LogError(StringTable.StringAt789() + gameObject.name + StringTable.StringAt815());
            return;
        }
        // EvictHeroResident has already rebuilt the frames once; this second rebuild runs after
        // isWaitToRegister is set.
        pnp.RebuildResidentFrames();
    }

    public void RemoveHero(HeroUnit hero) => EvictHeroResident(hero);

    /// <summary>
    /// The guid is removed from residents even when no HeroManager matches it, so stale guids can
    /// still be purged; only the buff unbinding and buildingGuid reset need the manager.
    /// </summary>
    public void EvictHeroResident(HeroUnit hero)
    {
        if (buildingUnit == null)
        {
            Debug.LogError(StringTable.StringAt789() + gameObject.name + StringTable.StringAt1044());
            return;
        }
        if (hero == null)
        {
            Debug.LogError(StringTable.StringAt789() + gameObject.name + StringTable.StringAt1045());
            return;
        }

        HeroManager removeHero = TownMng.Instance.GetHeroById(hero.guid);
        if (removeHero == null)
        {
            Debug.LogError(StringTable.StringAt789() + gameObject.name + StringTable.StringAt1046() + hero.guid + StringTable.StringAt1047());
        }
        else
        {
            UnbindHero(removeHero);
            removeHero.heroUnit.buildingGuid = null;
        }

        buildingUnit.residents.Remove(hero.guid);

        PnBuildingPortrait pnp = UIController.Instance.getPnBuildingPortraitApi(this);
        if (pnp == null)
        {
            Debug.LogError(StringTable.StringAt789() + gameObject.name + StringTable.StringAt1048());
            return;
        }
        pnp.RebuildResidentFrames();
    }

    /// <summary>
    /// Performs no capacity check. The Contains guard keeps residents unique, and a failure in
    /// RefreshDecorates is caught so that the hero's buildingGuid is still set afterwards.
    /// </summary>
    public void AssignHeroResident(HeroUnit hero)
    {
        if (buildingUnit == null)
        {
            Debug.LogError(StringTable.StringAt789() + gameObject.name + StringTable.StringAt1023());
            return;
        }

        if (hero == null)
        {
            Debug.LogError(StringTable.StringAt789() + gameObject.name + StringTable.StringAt1024());
            return;
        }

        HeroManager target_hero = TownMng.Instance.GetHeroById(hero.guid);
        if (target_hero == null)
        {
            Debug.LogError(StringTable.StringAt789() + gameObject.name + StringTable.StringAt1025() + hero.guid + StringTable.StringAt1026());
            return;
        }

        if (!buildingUnit.residents.Contains(hero.guid))
        {
            buildingUnit.residents.Add(hero.guid);
        }

        try
        {
            RefreshDecorates();
        }
        catch (Exception ee)
        {
            Debug.LogError(StringTable.StringAt789() + gameObject.name + StringTable.StringAt1027() + ee.Message);
        }

        target_hero.heroUnit.buildingGuid = guid;

        PnBuildingPortrait pnp = UIController.Instance.getPnBuildingPortraitApi(this);
        if (pnp == null)
        {
            Debug.LogError(StringTable.StringAt789() + gameObject.name + StringTable.StringAt1028());
            return;
        }
        pnp.RebuildResidentFrames();
    }

    /// <summary>
    /// Unlike AssignHeroResident, there is no Contains check here, so adding the same egg twice
    /// stores its guid twice. The egg's building_guid comes from buildingUnit.guid.
    /// </summary>
    public void AddEggResident(EggUnit egg)
    {
        if (buildingUnit == null)
        {
            Debug.LogError(StringTable.StringAt789() + gameObject.name + StringTable.StringAt915());
            return;
        }
        if (egg == null)
        {
            Debug.LogError(StringTable.StringAt789() + gameObject.name + StringTable.StringAt916());
            return;
        }

        buildingUnit.residents.Add(egg.guid);

        EggManager eggManager = TownMng.Instance.FindEgg2(egg.guid);
        if (eggManager != null && eggManager.eggUnit != null)
        {
            eggManager.eggUnit.building_guid = buildingUnit.guid;
        }
        else
        {
            Debug.LogError(StringTable.StringAt789() + gameObject.name + StringTable.StringAt917() + egg.guid + StringTable.StringAt918());
        }

        PnBuildingPortrait pnp = UIController.Instance.getPnBuildingPortraitApi(this);
        if (pnp == null)
        {
            Debug.LogError(StringTable.StringAt789() + gameObject.name + StringTable.StringAt919());
            return;
        }
        pnp.RebuildResidentFrames();
    }

    /// <summary>
    /// Only removes the guid and refreshes the panel; the egg's building_guid is not touched here,
    /// and neither the unit nor the egg is null-checked.
    /// </summary>
    public void ReleaseEgg(EggUnit egg)
    {
        buildingUnit.residents.Remove(egg.guid);

        PnBuildingPortrait pnp = UIController.Instance.getPnBuildingPortraitApi(this);
        if (pnp == null)
        {
            Debug.LogError(StringTable.StringAt789() + gameObject.name + StringTable.StringAt1094());
            return;
        }
        pnp.RebuildResidentFrames();
    }

    /// <summary>
    /// Asks every decorate that has a DecorateRelateBuildingAbility to rebuild its state.
    /// </summary>
    public void RefreshDecorates()
    {
        if (TownMng.Instance == null)
        {
            Debug.LogError(StringTable.StringAt789() + gameObject.name + StringTable.StringAt883());
            return;
        }

        if (TownMng.Instance.decorates == null)
        {
            Debug.LogError(StringTable.StringAt789() + gameObject.name + StringTable.StringAt884());
            return;
        }

        // Iterates over a copy because RemoveAll changes the original list during the loop, which
        // would otherwise break the enumeration. Destroyed Unity objects compare equal to null, so
        // they are purged here too.
        foreach (GameObject decorate in new List<GameObject>(TownMng.Instance.decorates))
        {
            if (decorate == null)
            {
                TownMng.Instance.decorates.RemoveAll(item => item == null);
            }
            else
            {
                try
                {
                    DecorateRelateBuildingAbility ability = decorate.GetComponent<DecorateRelateBuildingAbility>();
                    if (ability != null)
                    {
                        ability.RebuildState();
                    }
                }
                catch (NullReferenceException e)
                {
                    Debug.LogWarning(StringTable.StringAt789() + gameObject.name + StringTable.StringAt885() + decorate.name + StringTable.StringAt886() + e.Message);
                    TownMng.Instance.decorates.RemoveAll(item => item == null);
                }
            }
        }
    }

    /// <summary>
    /// Clears the construction state first, so RefreshSprite loads the finished sprite rather than
    /// the construction one. Smoke spawns at a named child and again at smoke_anchor through
    /// RefreshSprite(true). The build panel for this building is then closed.
    /// </summary>
    public void CompleteBuild()
    {
        buildingUnit.isBuild = false;
        buildingUnit.build_time = 0f;

        FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_smoke, transform.Find(StringTable.StringAt818()).transform, 15f);
        RefreshSprite(true);
        UIController.Instance.pnBuild.GetComponent<PnBuild>().ClosePanel(this);

        OnBuildingCompleted?.Invoke();
    }

    /// <summary>
    /// Plays a click sound and bounce, evicts any residents beyond capacity, then either collects
    /// tax or opens a panel.
    /// </summary>
    public void OnClick()
    {
        AudioManager.Instance.PlaySfx(StringTable.StringAt821(), 1f, null);
        TweenHelper.RewindAndPlayTween(transform.Find((buildingUnit.level - 1).ToString()).gameObject, StringTable.GetString596());

        // Capacity can drop below the resident count. Example: capacity 3 with 5 residents means 2
        // overflow, and the first two guids in list order that resolve to heroes are chosen.
        if (buildingUnit.residents != null && buildingUnit.residents.Count > buildingUnit.CurrentCapacity)
        {
            List<string> overflowGuids = new List<string>();
            foreach (string residentGuid in buildingUnit.residents)
            {
                HeroManager hero = TownMng.Instance.GetHeroById(residentGuid);
                if (hero != null && hero.heroUnit != null && overflowGuids.Count < buildingUnit.residents.Count - buildingUnit.CurrentCapacity)
                {
                    overflowGuids.Add(residentGuid);
                }
            }

            // Guids are collected first and evicted afterwards, because QueueHeroRegistration
            // removes entries from residents and would break the loop over that list.
            foreach (string residentGuid in overflowGuids)
            {
                HeroManager hero = TownMng.Instance.GetHeroById(residentGuid);
                if (hero != null && hero.heroUnit != null)
                {
                    QueueHeroRegistration(hero.heroUnit);
                }
            }
        }

        // During construction, pending tax is collected and the build panel still opens. Once
        // built, collecting tax consumes the click, and the building panel opens on a later click
        // when tax is zero.
        if (buildingUnit.isBuild)
        {
            if (buildingUnit.tax != 0)
            {
                CollectTax(false);
            }
            OpenBuildPanel();
            return;
        }

        if (buildingUnit.tax != 0)
        {
            CollectTax(false);
            return;
        }
        OpenBuildingPanel();
    }

    /// <summary>
    /// Only the first decorate in the list that has a DecorateTaxStation is used. Its fourth
    /// parameter is a percentage: "20" gives a scale of 20/100 + 1 = 1.2. A missing or non-numeric
    /// entry throws.
    /// </summary>
    public void CollectTax(bool is_silent = false)
    {
        float tax_scale = 1f;
        DecorateTaxStation tax_station = null;
        foreach (GameObject i in TownMng.Instance.decorates)
        {
            if (i != null && i.GetComponent<DecorateTaxStation>() != null)
            {
                tax_station = i.GetComponent<DecorateTaxStation>();
                break;
            }
        }

        if (tax_station != null)
        {
            tax_scale = float.Parse(tax_station.data.GetParams()[3]) / 100f + 1f;
        }

        // Applies one rate upward and another downward, then floors. Example: tax 1000 with rates
        // 0.5 and 0.5 gives floor(1000 * 1.5 * 0.5) = 750.
        int result = Mathf.FloorToInt(
            buildingUnit.tax
            * (1f + TownMng.Instance.GetParamRate(StringTable.GetString594()))
            * (1f - TownMng.Instance.GetParamRate(StringTable.StringAt823()))
            );

        ParticleSystem ps = coin_particle.GetComponent<ParticleSystem>();
        // Unity only allows a particle system's duration to change while it is stopped, so
        // emission is stopped and cleared before setting it. The duration maps result over
        // 0..150000 to 0.3..5 seconds with easing, and the station scale is not included.
        ps.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        var mainModule = ps.main;
        mainModule.duration = CommonUtility.EaseRemapNormalized(result, 0f, 150000f, 0.3f, 5f, StringTable.StringAt824());

        coin_particle.SetActive(true);

        if (!is_silent)
        {
            AudioManager.Instance.PlaySfx(StringTable.GetString490(), 1f, null);
        }

        Debug.Log(StringTable.StringAt825() + tax_scale.ToString());
        // Continuing the example with a scale of 1.2, floor(750 * 1.2) = 900 coins are added.
        // is_silent only suppresses the sound.
        TownMng.Instance.AddCoin(Mathf.FloorToInt(result * tax_scale), gameObject);
        buildingUnit.tax = 0;
        OnTaxCollected?.Invoke();
    }

    /// <summary>
    /// A building that has not yet been placed never has a free slot; eggs count toward the
    /// resident total.
    /// </summary>
    public bool HasFreeSlot()
    {
        return buildingUnit.is_already_build && buildingUnit.residents.Count < buildingUnit.CurrentCapacity;
    }

    /// <summary>
    /// The hero's level may equal the cap: with MaxHeroLevel 10, a level 10 hero is allowed and
    /// level 11 is refused.
    /// </summary>
    public bool CanHeroEnter(GameObject target)
    {
        if (target.GetComponent<HeroManager>() == null)
        {
            Debug.LogError(StringTable.StringAt913());
            return false;
        }

        HeroManager monobe = target.GetComponent<HeroManager>();

        if (monobe.heroUnit == null)
        {
            Debug.LogError(StringTable.StringAt914());
            return false;
        }
        if (buildingUnit == null)
        {
            Debug.LogError(StringTable.StringAt804());
            return false;
        }
        return monobe.heroUnit.level <= buildingUnit.MaxHeroLevel;
    }

    /// <summary>
    /// Checks both costs before spending either, so a shortfall in one spends nothing.
    /// </summary>
    public void StartUpgrade()
    {
        if (!TownMng.Instance.CanMeetLimit(StringTable.GetString490(), buildingUnit.CoinCost, StringTable.GetString114())
            || !TownMng.Instance.CanMeetLimit(StringTable.StringAt1017(), buildingUnit.HonorCost, StringTable.GetString114()))
        {
            return;
        }
        TownMng.Instance.TrySpendCurrency(StringTable.GetString490(), buildingUnit.CoinCost, StringTable.GetString114());
        TownMng.Instance.TrySpendCurrency(StringTable.StringAt1017(), buildingUnit.HonorCost, StringTable.GetString114());
        // The level is advanced before RefreshSprite and ResetBuildTime, so both use the new
        // level's child and BuildTimes entry. isBuild is set before RefreshSprite so it loads the
        // construction sprite.
        buildingUnit.AdvanceLevel();
        SteamAchievementMng.Instance.CheckBuildingLevel(buildingUnit.level.ToString());
        AudioManager.Instance.PlaySfx(StringTable.StringAt1040(), 1f, null);
        buildingUnit.isBuild = true;
        RefreshSprite(true);
        ResetBuildTime();
        UIController.Instance.pnAltarTalk.GetComponent<PnAltarTalk>().ShowDialogueWithDelay(1f, MainController.Instance.i18N_Controller.Translate(StringTable.StringAt1041(), null), default(Color), false, false);
        Debug.Log(StringTable.StringAt1042() + buildingUnit.residents.Count.ToString());

        // Only residents that are adults, not in the altar, and only in Game mode switch to the
        // build state.
        foreach (string residentGuid in buildingUnit.residents)
        {
            if (TownMng.Instance.GetHeroById(residentGuid) != null
                && !TownMng.Instance.GetHeroById(residentGuid).heroUnit.isChild
                && !TownMng.Instance.GetHeroById(residentGuid).heroUnit.isInAltar
                && TownMng.Instance.game_mode == GameMode.Game)
            {
                TownMng.Instance.GetHeroById(residentGuid).fsm.ChangeState(NpcBehavior.build);
            }
        }

        // Rebuilds the shared portrait panel directly, not the lookup by this building used
        // elsewhere.
        UIController.Instance.pnBuildingPortrait.GetComponent<PnBuildingPortrait>().RebuildResidentFrames();
        OnBuildingUpgraded?.Invoke();
    }

    public void ResetBuildTime()
    {
        buildingUnit.build_time = ComputeBuildTime();
    }

    /// <summary>
    /// More residents mean shorter builds: 2 of 4 slots filled gives ratio 0.5 times
    /// BuildTimes[level-1]. A full or overfull building clamps to 0 and finishes on the next tick.
    /// Capacity 0 keeps the full time.
    /// </summary>
    public float ComputeBuildTime()
    {
        int residentCount = buildingUnit.residents.Count;
        int capacity = buildingUnit.CurrentCapacity;
        float ratio = 1f;
        if (capacity > 0)
        {
            ratio = 1f - (float)residentCount / (float)capacity;
            ratio = Mathf.Max(0f, ratio);
        }
        return ratio * buildingUnit.BuildTimes[buildingUnit.level - 1];
    }

    /// <summary>
    /// Time.deltaTime is subtracted from the value stored on the unit, so the remaining time lives
    /// with the building's data.
    /// </summary>
    public void TickBuildTimer()
    {
        if (buildingUnit.isBuild)
        {
            buildingUnit.build_time -= Time.deltaTime;
            if (buildingUnit.build_time <= 0f)
            {
                CompleteBuild();
            }
        }
    }

    /// <summary>
    /// The zzz effect is on while at least one herosInBuilding guid resolves through GetHeroById;
    /// only those guids count.
    /// </summary>
    public void UpdateSleepEffect()
    {
        bool could_show_z = false;
        foreach (string heroGuid in buildingUnit.herosInBuilding)
        {
            if (TownMng.Instance.GetHeroById(heroGuid) != null)
            {
                could_show_z = true;
                break;
            }
        }

        sleep_fx.SetActive(could_show_z);
    }

    /// <summary>
    /// Expects children "0" through "4"; a missing one makes Find return null and throws. All of
    /// them are hidden, then the child for the current level is shown and its material adopted.
    /// </summary>
    public void RefreshSprite(bool showSmoke = true)
    {
        for (int i = 0; i < 5; i++)
        {
            transform.Find(i.ToString()).gameObject.SetActive(false);
        }

        int levelIndex = buildingUnit.level - 1;
        GameObject levelObject = transform.Find(levelIndex.ToString()).gameObject;
        levelObject.SetActive(true);
        spriteMaterial = levelObject.GetComponent<SpriteRenderer>().material;

        // The sprite path is built from the building id and level index; during construction a
        // single fixed path is used instead.
        string spritePath = string.Format(StringTable.StringAt1057(), buildingUnit.id, buildingUnit.level - 1);
        if (buildingUnit.isBuild)
        {
            spritePath = StringTable.StringAt1058();
        }

        // Extra child shown only for building id 5 at level index 3 once construction is done.
        if (buildingUnit.id == 5 && levelIndex == 3 && !buildingUnit.isBuild)
        {
            transform.Find(StringTable.StringAt1059()).Find(StringTable.StringAt1060()).gameObject.SetActive(true);
        }

        levelObject.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(spritePath);

        if (showSmoke)
        {
            FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_smoke, smoke_anchor.transform, 15f);
        }

        PositionAnchors();
    }

    /// <summary>
    /// Each anchor is copied from a named marker under the active level child, so every level
    /// prefab carries its own marker positions.
    /// </summary>
    public void PositionAnchors()
    {
        coin_hint.transform.position = transform.Find((buildingUnit.level - 1).ToString()).Find(StringTable.StringAt892()).position;
        sleep_fx.transform.position = transform.Find((buildingUnit.level - 1).ToString()).Find(StringTable.StringAt893()).position;
        coin_particle.transform.position = transform.Find((buildingUnit.level - 1).ToString()).Find(StringTable.StringAt894()).position;
        ui_anchor.transform.position = transform.Find((buildingUnit.level - 1).ToString()).Find(StringTable.GetString451()).position;
    }

    /// <summary>
    /// Claims the lowest unused hatch index and records it on the egg. With 0 and 1 taken and
    /// capacity 4, index 2 gives an offset of (30, 0, -0.8). When every index is taken, the egg
    /// keeps its hatch_index and the offset is (0, 0, -1).
    /// </summary>
    public Vector3 GetNextEggPosition(EggUnit my_egg)
    {
        int adjust_int = 0;
        if (buildingUnit.hatch_index_list.Count < buildingUnit.CurrentCapacity)
        {
            for (int i = 0; i < buildingUnit.CurrentCapacity; i++)
            {
                if (!buildingUnit.hatch_index_list.Contains(i))
                {
                    buildingUnit.hatch_index_list.Add(i);
                    adjust_int = i;
                    my_egg.hatch_index = i;
                    break;
                }
            }
        }
        return egg_anchor.transform.position + new Vector3(adjust_int * 15f, 0f, 0.1f * adjust_int - 1f);
    }

    /// <summary>
    /// Returns the bonus of the first resident, in list order, whose summed bonus is positive, or 0
    /// when none is. It stops at that resident instead of comparing all of them.
    /// </summary>
    public float GetHighestResidentValue()
    {
        float value = 0f;
        foreach (string residentGuid in buildingUnit.residents)
        {
            if (TownMng.Instance.GetHeroById(residentGuid) != null
                && TownMng.Instance.GetHeroById(residentGuid).SumAbilityBonus(StringTable.StringAt1039(), 0f) > 0f)
            {
                value = TownMng.Instance.GetHeroById(residentGuid).SumAbilityBonus(StringTable.StringAt1039(), 0f);
                break;
            }
        }
        return value;
    }

    /// <summary>
    /// Unlike HasFreeSlot, this does not require is_already_build; only the resident count is
    /// compared with capacity.
    /// </summary>
    public void TryRegisterEgg(GameObject egg)
    {
        UIController.Instance.hideTestTip();
        if (buildingUnit.residents.Count < buildingUnit.CurrentCapacity)
        {
            egg.GetComponent<EggManager>().EnterBuilding(this, false);
            return;
        }
        UIController.Instance.TipsWarning(MainController.Instance.i18N_Controller.GetI18NText(StringTable.StringAt812(), null), StringTable.GetString154(), null, 0f);
    }

    public void OpenBuildingPanel()
    {
        Debug.Log(StringTable.StringAt1126());
        UIController.Instance.hideTestTip();
        UIController.Instance.pnBuilding.GetComponent<PnBuildingDefault>().getPanel(this);
    }

    public void OpenBuildPanel()
    {
        Debug.Log(StringTable.StringAt868());
        UIController.Instance.hideTestTip();
        UIController.Instance.pnBuild.GetComponent<PnBuild>().SetBuilding(this);
    }

    /// <summary>
    /// Same as OpenPanelZero apart from the debug log: the portrait is shown with 0f and the
    /// highlight turned on.
    /// </summary>
    public void OpenDefaultPanelD()
    {
        Debug.Log(StringTable.StringAt1150());
        UIController.Instance.hideTestTip();
        UIController.Instance.ShowPortrait(this, 0f);
        HighlightOn();
    }

    public void OpenPanelZero()
    {
        UIController.Instance.hideTestTip();
        UIController.Instance.ShowPortrait(this, 0f);
        HighlightOn();
    }

    /// <summary>
    /// Shows the portrait with 1.5f and leaves the highlight alone.
    /// </summary>
    public void ShowPanelFaint()
    {
        UIController.Instance.ShowPortrait(this, 1.5f);
    }

    public void OnBuildingIdle()
    {
        Debug.Log(StringTable.StringAt891());
        UIController.Instance.hideTestTip();
        HighlightOff();
    }

    public void ClosePanelD()
    {
        UIController.Instance.hideTestTip();
        HighlightOff();
    }

    /// <summary>
    /// Marks the building as placed and charges the currency key that StartUpgrade uses for
    /// HonorCost. The amount comes from the table entry keyed by buildings.Count - 1, so the list
    /// is expected to already include this building.
    /// </summary>
    public void PlaceBuilding(Vector3 position)
    {
        Debug.Log(StringTable.StringAt1016());
        buildingUnit.is_already_build = true;
        TownMng.Instance.TrySpendCurrency(StringTable.StringAt1017(), int.Parse(DataRecordTable.Get((TownMng.Instance.buildings.Count - 1).ToString()).GetValue()), StringTable.GetString114());
        transform.parent = MainController.Instance.GameScene.transform.Find(StringTable.StringAt1018());
        transform.position = position;
        buildingUnit.build_pos = position;

        GameObject hero;
        // The first building in the town spawns a fixed hero id; later ones spawn a random hero.
        // The hero is aligned to the building's x position and then assigned as a resident.
        if (TownMng.Instance.buildings.Count == 1)
        {
            hero = TownMng.Instance.SpawnHero(StringTable.GetString594(), new Vector3(position.x, position.y, 0f), StringTable.StringAt1019(), false, false);
        }
        else
        {
            hero = TownMng.Instance.SpawnHero(TownMng.Instance.GetRandomHeroId().ToString(), new Vector3(position.x, position.y, 0f), StringTable.StringAt1019(), false, false);
        }

        TownMng.Instance.townData.IncrementSummonHeroCount();
        SteamAchievementMng.Instance.CheckBuildingMilestones(buildingUnit.id.ToString());
        hero.transform.position = new Vector3(position.x, hero.transform.position.y, hero.transform.position.z);
        TownMng.Instance.AssignResidentChecked(hero, gameObject);
        OnBuildingCompleted?.Invoke();
    }

    /// <summary>
    /// Only logs an error; nothing is recycled.
    /// </summary>
    public void RecycleBuilding()
    {
        Debug.LogError(StringTable.StringAt1080());
    }

    /// <summary>
    /// Reaches only direct children, and resets their RGB to white while setting alpha.
    /// </summary>
    public void SetAlpha(float alpha)
    {
        for (int i = 0; i < this.transform.childCount; ++i)
        {
            SpriteRenderer s;
            this.transform.GetChild(i).TryGetComponent<SpriteRenderer>(out s);
            if (s != null)
            {
                s.color = new Color(1, 1, 1, alpha);
            }
        }
    }

    /// <summary>
    /// Moves the building during placement and drags its occupants along: heroes follow the new x,
    /// and eggs snap to egg_anchor's x.
    /// </summary>
    public void SetPreviewPosition(Vector3 position)
    {
        transform.position = position;
        buildingUnit.build_pos = position;
        foreach (string heroGuid in buildingUnit.herosInBuilding)
        {
            if (TownMng.Instance.GetHeroById(heroGuid) != null)
            {
                TownMng.Instance.GetHeroById(heroGuid).transform.position = new Vector3(position.x, TownMng.Instance.GetHeroById(heroGuid).transform.position.y, TownMng.Instance.GetHeroById(heroGuid).transform.position.z);
            }

            if (TownMng.Instance.FindEgg2(heroGuid) != null)
            {
                TownMng.Instance.FindEgg2(heroGuid).transform.position = new Vector3(egg_anchor.transform.position.x, TownMng.Instance.FindEgg2(heroGuid).transform.position.y, TownMng.Instance.FindEgg2(heroGuid).transform.position.z);
            }
        }
    }

    public BuildType GetBuildType()
    {
        return BuildType.Building;
    }

    /// <summary>
    /// Refreshes the visuals without smoke while the player is positioning the building.
    /// </summary>
    public void EnterPlacementMode()
    {
        RefreshSprite(false);
    }

    /// <summary>
    /// Sets the highlight shader float to 1; HighlightOff sets it back to 0.
    /// </summary>
    public void HighlightOn()
    {
        spriteMaterial.SetFloat(StringTable.GetString363(), 1f);
    }

    public void HighlightOff()
    {
        spriteMaterial.SetFloat(StringTable.GetString363(), 0f);
    }
}
