/*
 * Runs an altar with a left and a right hero slot, and turns a filled pair into either a spawned
 * egg or stat blessings on a blessed hero. Each frame, Update advances the rite cooldown kept in
 * the shared AltarUnit and refreshes the boss summon bar. UpdateRiteReady then counts a short
 * delay once both slots hold heroes, after which it shows the create-egg button. Heroes enter
 * through CheckHeroAndSetToAltar, which validates with Check_Hero_CanbeInAltar before parenting
 * them to an anchor, and leave through TakeHeroOffAltar; hero1 and hero2 are the slot state that
 * most methods read. The blessing paths pick gene keys, compute a value that depends on how often
 * that gene was already applied to the hero, and add it as a capped modifier; altarUnit is
 * assigned by init or init_default and is read every frame.
 */
using System;
using UnityEngine;
using Unity.VisualScripting;
using Strings;

public class AltarController : MonoBehaviour, IBuildingPlacer
{
    #region Variable Definition

    /// <summary>
    /// Shared rite state: level, cooldown flag and timer, rite counts and ready progress. Update
    /// and the rite methods change its fields directly, and init or init_default replace the whole
    /// object.
    /// </summary>
    public AltarUnit altarUnit;

    /// <summary>
    /// Target of HighlightOn and HighlightOff. Awake and ApplyAltarSkin point it at whichever altar
    /// sprite is currently visible, so a highlight affects the art that is shown.
    /// </summary>
    public Material spriteMaterial;
    public Transform altarTrans;
    public Transform riteBtn_anchor;//仪式按钮锚点
    public Transform   SceneTop_anchor;
    public GameObject ui_anchor;
    public GameObject h1_anchor;
    public GameObject h2_anchor;
    public GameObject summon_anchor;
    /// <summary>
    /// Left slot, with null meaning empty; hero2 is the right slot. PlaceHeroOnAltar fills this
    /// slot first, and UpdateRiteReady and the blessing and egg paths depend on which slots are
    /// filled.
    /// </summary>
    public GameObject hero1;
    public GameObject hero2;
    public GameObject fx_lightning_l;
    public GameObject fx_lightning_r;
    public GameObject fx_book;
    public GameObject fx_altar_light;
    public GameObject fx_rite;
    /// <summary>
    /// Update shows this while the altar is level 1 or higher and out of cooldown, and hides it on
    /// every cooldown frame.
    /// </summary>
    public GameObject fx_rite_wait_hero;
    public GameObject spawn_point;
    public GameObject boss_summon_progress;
    public GameObject bellLeft;
    public GameObject bellRight;
    public GameObject defaultAltarObject;
    public GameObject skinAltarObject;
    public AnimatorUtil AnimatorHelp;
    public AnimatorUtil AnimatorHelp_altar0;
    public RuntimeAnimatorController altar_animator;
    public RuntimeAnimatorController altar_skin_animator;
    public Animator current_altar_animator;
    
    public bool isAltarSkin;

    /// <summary>
    /// Captured in Awake before any skin offset is applied, so ApplyAltarSkin can move the sprite
    /// up by 30 and later restore this exact position.
    /// </summary>
    private Vector3 originalAltarPosition; // 原始祭坛位置
    
    /// <summary>
    /// 祭坛点击次数用于新用手引导
    /// </summary>
    public int TutorialAltarClickCount = 0;

    /// <summary>
    /// Seconds both slots must stay filled before the rite is ready, which is about 30 frames at 60
    /// frames per second. It also divides the flash amount so the flash ramps from 0 to 1 over that
    /// time.
    /// </summary>
    private float riteReadyDuration = 0.5f;
    
    /// <summary>
    /// Raised on the third tutorial click; OnHeroRecruited fires only when a summon actually
    /// succeeded, and OnEggCreated fires after an egg is spawned and both slots are cleared.
    /// </summary>
    public event Action OnAltarAnimComplete;
    public event Action OnHeroRecruited;
    public event Action OnEggCreated; // 祭坛创建新英雄
    
    #endregion

    #region Unity Lifecycle

    /// <summary>
    /// Forces the default art and animator whatever the scene was saved with, then caches the
    /// sprite material and the animator helper that the trigger and state methods use.
    /// </summary>
    void Awake()
    {
        originalAltarPosition = altarTrans.Find("AltarImg").transform.localPosition;
        
        defaultAltarObject.SetActive(true);
        skinAltarObject.SetActive(false);
        
        isAltarSkin = false;

        current_altar_animator.runtimeAnimatorController = altar_animator;

        spriteMaterial = altarTrans.Find("AltarImg").GetComponent<SpriteRenderer>().material;

        // GetOrAddComponent adds an AnimatorUtil if none exists, so SetAnimTrigger and SetState
        // always have a helper to call.
        AnimatorHelp = altarTrans.GetOrAddComponent<AnimatorUtil>();
        AnimatorHelp.animator2 = altarTrans.GetComponent<Animator>();
    }

    void Update()
    {
        // The ready check runs before the cooldown logic, so slot changes made this frame are seen
        // before the rite timer moves.
        UpdateRiteReady();
        UpdateBossSummonProgress();
        
        if (altarUnit.CDphase)
        {
            SetSigil_WaitHero_Inactive();
            // The cooldown counts down by frame time, and one rite is restored each time it
            // reaches zero.
            altarUnit.riteCDremaining -= Time.deltaTime;
            if (altarUnit.riteCDremaining <= 0)
            {
                altarUnit.RestoreRite();
                if (altarUnit.CanPerformRite())
                {
                    //如果今天还有次数那么就从头继续按照第一个仪式cd时间继续
                    altarUnit.riteCDremaining = altarUnit.RiteTimeBase;
                }
                else
                {
                    // Leaving the cooldown here means the next frame takes the level branch below,
                    // where the waiting sigil can appear.
                    altarUnit.CDphase = false;
                }
            }
        }
        else if (altarUnit.level>=1) 
        {
            // A new cooldown starts as soon as a rite is available again, which is why the code
            // below runs only when no rite can be performed.
            if (altarUnit.CanPerformRite() &&!altarUnit.CDphase)
            {
                altarUnit.CDphase = true;
                altarUnit.riteCDremaining = altarUnit.RiteTimeBase;
            }

            // In that state, the waiting sigil and the hint loop are requested again on every
            // frame.
            if (!altarUnit.CDphase)
            {
                SetSigil_WaitHero_Active();
                
                MainController.Instance.hintController.StartAltarLoop();
            }
        }
    }
    #endregion

    #region 祭坛界面逻辑
    /// <summary>
    /// Expects at most one slot to be filled; Check_Hero_CanbeInAltar rejects a full altar. The
    /// left slot is used whenever hero1 is null, even if hero2 is already occupied.
    /// </summary>
    private void PlaceHeroOnAltar(GameObject hero)
    {
        bool isLeftHero = hero1 == null;
        if (isLeftHero)
        {
            hero1 = hero;
        }
        else
        {
            hero2 = hero;
        }
        GameObject anchor = isLeftHero ? h1_anchor : h2_anchor;
        GameObject lightning_fx = isLeftHero ? fx_lightning_l : fx_lightning_r;
        
        hero.transform.SetParent(anchor.transform);
        // The hero sits at the anchor's origin with a fixed depth offset, so it draws in front of
        // the altar.
        hero.transform.localPosition = new Vector3(0, 0,-2.05f);
        
        var collider = hero.GetComponent<Collider>();
        // The bitmask excludes physics layers 8 and 9 from this collider. Remove_Hero_From_Altar
        // later restores the exclusion to layer 8 only.
        collider.excludeLayers = (1 << 8) | (1 << 9);

        var rigidbody = hero.GetComponent<Rigidbody>();
        // FreezeAll stops physics from moving the hero away from the anchor while it is parented
        // there.
        rigidbody.constraints = RigidbodyConstraints.FreezeAll;
        
        var heroManager = hero.GetComponent<HeroManager>();
        heroManager.fsm.SetState(NpcBehavior.ritual);
        heroManager.heroUnit.isInAltar = true;
        heroManager.ShowColorTint();
        
        lightning_fx.SetActive(true);
        
        // Four clips are possible, chosen by blessed versus unblessed and by the left versus the
        // right side.
        if (hero.GetComponent<HeroManager>().heroUnit.isBlessed)
        {
            if (isLeftHero)
            {
                lightning_fx.GetComponent<Animator>().Play("fx_lightning_transform_in");
            }
            else
            {
                lightning_fx.GetComponent<Animator>().Play("fx_lightning_transform_in_r");
            }
        }
        else
        {
            if (isLeftHero)
            {
                lightning_fx.GetComponent<Animator>().Play("fx_lightning_in");
            }
            else
            {
                lightning_fx.GetComponent<Animator>().Play("fx_lightning_in_r");
            }
        }
    }

    /// <summary>
    /// Reads the skin flag from the settings panel and switches the visible art, the material, the
    /// animator controller and the sprite position together, so they stay consistent. Both branches
    /// spawn smoke at the same child.
    /// </summary>
    public void ApplyAltarSkin()
    {
        isAltarSkin = UIController.Instance.pnSetting.GetComponent<PnSetting>().settingData.devSupportAltarSkin;

        if (isAltarSkin)
        {
            FXController.Instance.SpawnWithOffset(FXController.Instance.fx_smoke, transform.Find("faction_3_lv2_img"), new Vector3(0, 0, 0));
            
            defaultAltarObject.SetActive(false);
            skinAltarObject.SetActive(true);
            // The highlight material is taken again because the visible renderer changed;
            // otherwise HighlightOn would affect the hidden sprite.
            spriteMaterial = altarTrans.Find("faction_3_lv2_skin_img").GetComponent<SpriteRenderer>().material;
            
            current_altar_animator.runtimeAnimatorController = altar_skin_animator;
            
            AnimatorHelp = altarTrans.GetOrAddComponent<AnimatorUtil>();
            AnimatorHelp.animator2 = altarTrans.GetComponent<Animator>();
            // With the skin active, the default sprite is moved up by 30 local units. The other
            // branch puts it back to the position captured in Awake.
            altarTrans.Find("AltarImg").transform.localPosition = originalAltarPosition + new Vector3(0, 30f, 0);
        }
        else
        {
            FXController.Instance.SpawnWithOffset(FXController.Instance.fx_smoke, transform.Find("faction_3_lv2_img"), new Vector3(0, 0, 0));
            
            defaultAltarObject.SetActive(true);
            skinAltarObject.SetActive(false);
            spriteMaterial = altarTrans.Find("AltarImg").GetComponent<SpriteRenderer>().material;
            
            current_altar_animator.runtimeAnimatorController = altar_animator;
            
            AnimatorHelp = altarTrans.GetOrAddComponent<AnimatorUtil>();
            AnimatorHelp.animator2 = altarTrans.GetComponent<Animator>();
            
            altarTrans.Find("AltarImg").transform.localPosition = originalAltarPosition;
        }
    }

    public void SetSigil_WaitHero_Active()
    {
        fx_rite_wait_hero.SetActive(true);
    }

    public void SetSigil_WaitHero_Inactive()
    {
        fx_rite_wait_hero.SetActive(false);
    }

    public void ShowAltarTalk(float delay, string text)
    {
        UIController.Instance.pnAltarTalk.GetComponent<PnAltarTalk>().ShowDialogueWithDelay(delay, text, default(Color), false, false);
    }
    #endregion

    #region IBuildingPlacer interface
    
    /// <summary>
    /// Empty bodies, so calling these IBuildingPlacer members on the altar changes nothing. Only
    /// GetBuildType and the highlight methods below do any work.
    /// </summary>
    public void PlaceBuilding(Vector3 position)
    {
    }

    public virtual void RecycleBuilding()
    {
    }

    public void SetAlpha(float speed)
    {
    }

    public void SetPreviewPosition(Vector3 position)
    {
    }

    public BuildType GetBuildType()
    {
        return BuildType.Altar;
    }

    public void EnterPlacementMode()
    {
    }

    public void HighlightOn()
    {
        // Writes 1 to a float on the current sprite material; HighlightOff writes 0 to the same
        // property.
        spriteMaterial.SetFloat(StringTable.GetString363(), 1f);
    }

    public void HighlightOff()
    {
        spriteMaterial.SetFloat(StringTable.GetString363(), 0f);
    }

    /// <summary>
    /// The two placement callbacks map to the highlight methods: exiting turns the highlight on and
    /// updating turns it off.
    /// </summary>
    public void ExitPlacement_Interface()
    {
        HighlightOn();
    }

    public void UpdatePlacement_Interface()
    {
        HighlightOff();
    }

    #endregion

    #region 祭坛逻辑脚本
    public void init_default()
    {
        // Creates a fresh unit at level 0 and then places the altar at that level's height.
        altarUnit = new AltarUnit();
        altarUnit.Initialize(0);
        init_level();
    }

    public void init(AltarUnit _altarUnit)
    {
        altarUnit = _altarUnit;
        init_level();
    }

    /// <summary>
    /// 初始化祭坛等级
    /// </summary>
    public void init_level()
    {
        // The level number is converted to a string key for the config lookup, and the height
        // string is parsed with float.Parse. A non-numeric config value throws, and a value of
        // "120", for example, puts the altar at y 120.
        altarTrans.localPosition = new Vector3(0,float.Parse(AltarLevelTable.GetConfig(altarUnit.level.ToString()).GetRiteHeight()), 0f);
        
        // The click collider is centred 33 units above the rite height, so a height of 120 gives a
        // center y of 153.
        this.GetComponent<BoxCollider>().center = new Vector3(0f,float.Parse(AltarLevelTable.GetConfig(altarUnit.level.ToString()).GetRiteHeight()) + 33f,0);
    }

    #endregion
    
    #region 祭坛UI按钮
    public void OnClickAltar()
    {
        if (TownMng.Instance.game_mode == GameMode.Normal)
        {
            // The child name is "AltarImg" or "AltarImg_skin", depending on the current skin, so
            // the smoke tween plays on the visible sprite.
            TweenHelper.RewindAndPlayTween(
                altarTrans.Find("AltarImg" + ((isAltarSkin == true) ? "_skin" : "")).gameObject, "fx_smoke");
        }

        // In any mode other than Normal, the click only plays the gather tween and goes no
        // further.
        if (TownMng.Instance.game_mode != GameMode.Normal)
        {
            TweenHelper.SwapAnimatorForTween( this.gameObject.GetComponent<Animator>() , 
                altarTrans.Find("AltarImg" + ((isAltarSkin == true) ? "_skin" : "")).gameObject, "fx_gout_blackdragondemon_gather");
            return;
        }

        // During the tutorial welcome step, clicks advance the intro animation instead of opening
        // the panel.
        if (TutorialManager.Instance.isTutorialActive && TutorialManager.Instance.currentStep == TutorialStep.WelcomeIntro)
        {
            Debug.Log("祭坛有点击");
            TutorialAltarClickCount++;
            
            FXController.Instance.SpawnWithOffset(
                FXController.Instance.fx_smoke,
                TownMng.Instance.altar.transform,
                new Vector3(0,0,-0.1f));
            
            // The trigger is one more than the click count, so the first click sends "2" and the
            // third sends "4".
            SetAnimTrigger(""+(TutorialAltarClickCount+1));
            
            // Only the exact third click raises the event; later clicks in the same step keep
            // counting without raising it again.
            if (TutorialAltarClickCount == 3)
            {
                //已经完成祭坛的新手引导了
                OnAltarAnimComplete?.Invoke();
            }
            
            return;
        }
        
        // Normal mode outside the tutorial step opens the altar panel after hiding all other
        // panels.
        ShowPnAltar();
    }

    public void ShowPnAltar()
    {
        UIController.Instance.HideAllPanels();
        UIController.Instance.pnAltar.GetComponent<PnAltarDefault>().ShowPanel(this);
    }

    public void OnClickBuildNewBuilding()
    {
        // After the build attempt, the altar panel data is refreshed whether or not the build
        // succeeded.
        TownMng.Instance.TryBuildBuilding();
        OnClickAltar_Animation_Complete();
    }

    /// <summary>
    /// Expects both slots to be filled, since both heroes are dereferenced. The rite is consumed
    /// before anything else, and the heroes are read from the controller on TownMng.Instance.altar
    /// rather than from this instance.
    /// </summary>
    public void OnClickAltarCreateEgg()
    {
        CheckRiteCompletionAndStartNewCycle();

        AltarController altar = TownMng.Instance.altar.GetComponent<AltarController>();
        // The units are kept before RemoveHero, so the guids and parent data are still at hand for
        // the removal calls below.
        HeroUnit hero1Unit = altar.hero1.GetComponent<HeroManager>().heroUnit;
        HeroUnit hero2Unit = altar.hero2.GetComponent<HeroManager>().heroUnit;

        FriendshipMng.Instance.SpawnEggWithParents(
            hero1Unit.RaceLabel,
            hero2Unit.RaceLabel,
            hero1Unit.quality,
            hero2Unit.quality,
            spawn_point.transform.position,
            hero1Unit.age,
            hero2Unit.age,
            hero1Unit.IsCivilian,
            hero2Unit.IsCivilian);

        //播生成动画
        FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_monster_born, spawn_point.transform, 5f);
        
        altar.hero1.GetComponent<HeroManager>().RemoveHero();
        altar.hero2.GetComponent<HeroManager>().RemoveHero();
    
        // Called with 2 here and with 1 in BlessWithSacrifice, matching the number of heroes each
        // path removes.
        TownMng.Instance.townData.SetHeroNum(2);
        TownMng.Instance.townData.RemoveHeroGuid(hero1Unit.guid);
        TownMng.Instance.townData.RemoveHeroGuid(hero2Unit.guid);
        // Clearing both slots makes UpdateRiteReady reset the ready progress on the next frame.
        altar.hero1 = null;
        altar.hero2 = null;
    
        UIController.Instance.pnCreateEggInfo.GetComponent<PnCreateEggInfo>().ClosePanel();
        UIController.Instance.BtnCreateEgg.SetActive(false);
        
        OnEggCreated?.Invoke();
    }
    
    #endregion
    
    #region Btn
    /// <summary>
    /// Blesses when a blessed hero is on the altar and auto bless is enabled in settings; otherwise
    /// it recruits a new hero. Both paths refresh the panel, but the event and the summon counter
    /// advance only on success.
    /// </summary>
    public void OnClickAutoBless()
    {
        bool summoned;
        if (HasBlessedHero() && UIController.Instance.pnSetting.GetComponent<PnSetting>().settingData.isAutoBless)
        {
            summoned = RiteAutoBlessHero();
            if (hero1 != null)
            {
                FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_spirite, h2_anchor.transform, 15f);
            }

            if (hero2 != null)
            {
                FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_spirite, h1_anchor.transform, 15f);
            }
        }
        else
        {
            // Recruit success is judged by whether TownMng.Instance.heros grew during the call.
            int heroCount = TownMng.Instance.heros.Count;
            TownMng.Instance.RecruitHero();
            summoned = TownMng.Instance.heros.Count > heroCount;
        }
        UIController.Instance.pnAltar.GetComponent<PnAltarDefault>().RefreshData();
        if (!summoned) return;    // refused: no coins, no honor or no room
        OnHeroRecruited?.Invoke();
        
        TownMng.Instance.townData.IncrementSummonHeroCount();
    }

    /// <summary>
    /// Expects both slots to be filled. The blessed hero, checked in hero1 first, receives genes
    /// from the other hero's race label, and the other hero is removed. If neither hero is blessed,
    /// no hero is removed, but the report and panel closing below still run.
    /// </summary>
    public void BlessWithSacrifice()
    {
        if (hero1.GetComponent<HeroManager>().heroUnit.isBlessed)
        {
            BlessByRaceLabel(hero1, hero2);
            hero2.GetComponent<HeroManager>().RemoveHero();
            TownMng.Instance.townData.SetHeroNum(1);
            TownMng.Instance.townData.RemoveHeroGuid(hero2.GetComponent<HeroManager>().heroUnit.guid);
            hero2 = null;
        }
        else if (hero2.GetComponent<HeroManager>().heroUnit.isBlessed)
        {
            BlessByRaceLabel(hero2, hero1);
            hero1.GetComponent<HeroManager>().RemoveHero();
            TownMng.Instance.townData.SetHeroNum(1);
            TownMng.Instance.townData.RemoveHeroGuid(hero1.GetComponent<HeroManager>().heroUnit.guid);
            hero1 = null;
        }

        // The achievement is reported for whichever hero is still in a slot, with hero1 checked
        // first.
        if (hero1 != null)
        {
            SteamAchievementMng.Instance.ReportGeneBlessings(hero1.GetComponent<HeroManager>().heroUnit.guid);
        }
        else if(hero2 != null)
        {
            SteamAchievementMng.Instance.ReportGeneBlessings(hero2.GetComponent<HeroManager>().heroUnit.guid);
        }

        UIController.Instance.pnCreateEggInfo.GetComponent<PnCreateEggInfo>().ClosePanel();
        UIController.Instance.BtnCreateEgg.SetActive(false);
    }
    
    #endregion
    
    #region Logic Handler

    #region 英雄进入祭坛
    /// <summary>
    /// Checks run in a fixed order: game mode, rite selected, rites left, heroic spirit, free slot,
    /// age, and two blessed heroes. The first failing check shows its hint and returns false, so
    /// only one message appears.
    /// </summary>
    public bool Check_Hero_CanbeInAltar(GameObject hero)
    {
        if (TownMng.Instance.game_mode != GameMode.Normal)
        {
            UIController.Instance.PopupMessage(MainController.Instance.i18N_Controller.GetContent("hint_10"), "hint_title_1", null, 0f);
            return false;
        }
        
        if (!altarUnit.IsRiteSelected)
        {
            UIController.Instance.PopupMessage(MainController.Instance.i18N_Controller.GetContent("hint_1"), "hint_title_1", null, 0f);
            return false;
        }
        if (!altarUnit.HasRitesLeft())
        {
            UIController.Instance.PopupMessage(MainController.Instance.i18N_Controller.GetContent("hint_5"), "hint_title_1", null, 0f);
            return false;
        }

        if (hero.GetComponent<HeroManager>().heroUnit.isHeroicSpirit)
        {
            UIController.Instance.PopupMessage(MainController.Instance.i18N_Controller.GetContent("hint_11"), "hint_title_1", null, 0f);
            return false;
        }

        if (hero1 != null && hero2 != null)
        {
            UIController.Instance.PopupMessage(MainController.Instance.i18N_Controller.GetContent("hint_3"), "hint_title_1", null, 0f);
            return false;
        }
        
        // Age is checked with a strict less-than, so a hero aged 9 is refused and a hero aged 10
        // passes.
        if (hero.GetComponent<HeroManager>().heroUnit.age < 10)
        {
            UIController.Instance.PopupMessage(MainController.Instance.i18N_Controller.Translate("hint_48"), "hint_title_1", null, 0f);
            return false;
        }
        
        // A blessed hero cannot join a slot that already holds a blessed hero, whichever side that
        // hero is on.
        if (hero1 != null && hero1.GetComponent<HeroManager>().heroUnit.isBlessed && hero.GetComponent<HeroManager>().heroUnit.isBlessed)
        {
            UIController.Instance.PopupMessage(MainController.Instance.i18N_Controller.GetContent("hint_13"), StringTable.GetString154(), null, 0f);
            return false;
        }
        if (hero2 != null && hero2.GetComponent<HeroManager>().heroUnit.isBlessed && hero.GetComponent<HeroManager>().heroUnit.isBlessed)
        {
            UIController.Instance.PopupMessage(MainController.Instance.i18N_Controller.GetContent("hint_13"), StringTable.GetString154(), null, 0f);
            return false;
        }
        
        return true;
    }
    
    /// <summary>
    /// 祭坛升级
    /// </summary>
    public void levelup()
    {
        // Config entries are indexed from level 0, so with 5 entries the top level is 4, and at
        // level 4 the upgrade is refused.
        if (altarUnit.level >= AltarLevelTable.GetAllConfigs().Count - 1)
        {
            UIController.Instance.PopupMessage(MainController.Instance.i18N_Controller.GetContent("hint_17"), StringTable.GetString154(), null, 0f);
            return;
        }

        // The upgrade cost is RiteBaseWeight from the current unit. If the spend fails, nothing
        // else changes.
        if (!TownMng.Instance.TrySpendCurrency(StringTable.AltarCurrencyKey(), altarUnit.RiteBaseWeight, StringTable.GetString114()))
        {
            UIController.Instance.PopupMessage(MainController.Instance.i18N_Controller.GetContent(StringTable.RiteCostHintKey()), StringTable.GetString154(), null, 0f);
            return;
        }
        
        // Everything after this point reads the new level, including the achievement check and
        // init_level, which moves the altar to the new height last.
        altarUnit.AdvanceLevel();
        
        ActivityEventManager.Instance.Alter_Event();
        UIController.Instance.pnAltar.GetComponent<PnAltarDefault>().RefreshData();
        
        MainController.Instance.wallAutoAdapter.RefreshWallLayout();
        
        show_upgrade_and_repair_info();
        
        SteamAchievementMng.Instance.CheckAltarLevel(altarUnit.level.ToString());
        // The level's monster-born delay is parsed as an int, and any positive value also reports
        // an altar level step.
        if (Int32.Parse(AltarLevelTable.GetConfig(altarUnit.level.ToString()).GetMonsterBornDelay()) > 0)
        {
            SteamAchievementMng.Instance.ReportAltarLevelStep();
        }
        
        init_level();
    }

    public void show_upgrade_and_repair_info()
    {
        Debug.Log(StringTable.AltarLevelUpLog());
        UIController.Instance.PopupMessage(MainController.Instance.i18N_Controller.GetContent(StringTable.AltarLevelUpHintKey()), "hint_title_1", null, 0f);
    }
    
    /// <summary>
    /// 进入祭坛英雄要走的逻辑
    /// </summary>
    /// <param name="hero"></param>
    public bool CheckHeroAndSetToAltar(GameObject hero)
    {
        // Entry point for a hero dropped on the altar: on success the hero is placed and the
        // visuals refreshed, and on failure the hero is sent back to patrol.
        bool canbreak = Check_Hero_CanbeInAltar(hero);
        Debug.Log("英雄是否满足可以进行祭祀");
        if (canbreak)
        {
            // The hero's tween is stopped before reparenting, so it cannot keep moving the hero
            // after it is fixed to the anchor.
            hero.GetComponent<HeroAction>().StopTween();
            PlaceHeroOnAltar(hero);
            if (UIController.Instance.pnAltar.activeSelf)
            {
                UIController.Instance.pnAltar.GetComponent<PnAltarDefault>().RefreshData();
            }
            // The book effect follows the lightning that PlaceHeroOnAltar just enabled.
            UpdateLightningBook();
            return true;
        }
        else
        {
            // A rejected hero has its altar flag and state reset, because the drop may have
            // already changed them.
            hero.GetComponent<HeroManager>().heroUnit.isInAltar = false;
            hero.GetComponent<HeroManager>().fsm.SetState(NpcBehavior.patrol);
            return false;
        }
    }
    
    public void TakeHeroOffAltar(GameObject hero)
    {
        Debug.Log("英雄触碰祭坛：");
        // Heroes that are not in either slot are ignored, so stray contacts have no effect.
        if (hero != hero1 && hero != hero2)
        {
            return;
        }
        
        Remove_Hero_From_Altar(hero);
        UpdateLightningBook();
    }

    /// <summary>
    /// Reverses PlaceHeroOnAltar: it turns off that side's lightning, moves the hero back under the
    /// scene's character node, restores the collider and rigidbody settings and the sprite color,
    /// and frees the slot.
    /// </summary>
    private void Remove_Hero_From_Altar(GameObject hero)
    {
        // The side is decided by reference: any hero that is not hero1 is treated as the
        // right-side hero.
        var lightning_l = hero == hero1;
        var lightning =lightning_l ? this.fx_lightning_l : this.fx_lightning_r;
        
        lightning.SetActive(false);
        
        hero.transform.SetParent(MainController.Instance.GameScene.transform.Find("character"));
        var collider = hero.GetComponent<Collider>();
        collider.excludeLayers = 1 << 8;
        var rigidbody = hero.GetComponent<Rigidbody>();
        // Rotation and Z position stay frozen, so the returned hero moves only in X and Y.
        rigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ;

        var heroManager = hero.GetComponent<HeroManager>();
        heroManager.fsm.SetState(NpcBehavior.patrol);
        heroManager.heroUnit.isInAltar = false;
        heroManager.ResetSpriteColor();
        heroManager.ClearHitFlash();
        
        if (lightning_l)
        {
            this.hero1 = null;
        }
        else
        {
            this.hero2 = null;
        }
    }
    
    #endregion

    #region 祭坛boss出现进度
    /// <summary>
    /// 拜访boss的条件进度
    /// </summary>
    public void UpdateBossSummonProgress()
    {
        // The shader value is the hot-point ratio scaled by 0.7, so a ratio of 1 gives 0.7 and a
        // ratio of 0.5 gives 0.35.
        boss_summon_progress.GetComponent<SpriteRenderer>().material.SetFloat(PropertyID.SummonProgress, TownMng.Instance.HotPoints/TownMng.Instance.HotPointsNeeded * 0.7f);
        // While the boss is ready, trigger "1" and the bell clips are requested every frame.
        // Otherwise the bells get their off clip, and bells that are inactive in the hierarchy are
        // skipped.
        if (TownMng.Instance.isReadySummonBoss)
        {
            SetAnimTrigger("1");
            if (bellLeft.activeInHierarchy)
            {
                bellLeft.GetComponent<Animator>().Play("fx_bell");
            }

            if (bellRight.activeInHierarchy)
            {
                bellRight.GetComponent<Animator>().Play("fx_bell");
            }
        }
        else
        {
            if (bellLeft.activeInHierarchy)
            {
                bellLeft.GetComponent<Animator>().Play("fx_bell_off");
            }
            if (bellRight.activeInHierarchy)
            {
                bellRight.GetComponent<Animator>().Play("fx_bell_off");
            }
        }
    }
    #endregion

    #region 仪式相关判断和逻辑
    /// <summary>
    /// 检查是否英雄可以进行仪式
    /// </summary>
    /// <returns></returns>
    public bool HasBlessedHero()
    {
        // True if either filled slot holds a blessed hero; empty slots count as not blessed.
        if (hero1 != null && hero1.GetComponent<HeroManager>().heroUnit.isBlessed)
        {
            return true;
        }

        if (hero2 != null && hero2.GetComponent<HeroManager>().heroUnit.isBlessed)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 检查仪式完成状态并处理新的CD周期
    /// </summary>
    public void CheckRiteCompletionAndStartNewCycle()
    {
        // Compares the counts before consuming. For example, with RiteCount 3 and a current count
        // of 3, consuming leaves 2 and starts a fresh cooldown. If the count was already below the
        // maximum, the running timer is left as it is.
        bool wasAtRiteCount = altarUnit.current_rite_count == altarUnit.RiteCount;
        
        altarUnit.ConsumeRite();
        
        if (wasAtRiteCount && altarUnit.CanPerformRite())
        {
            altarUnit.CDphase = true;
            altarUnit.riteCDremaining = altarUnit.RiteTimeBase;
        }
        
        MainController.Instance.hintController.StopAltarLoop();
    }

    private bool RiteAutoBlessHero()
    {
        // The recruit cost is spent before the blessed hero and the gene are chosen.
        if (!TownMng.Instance.TrySpendCurrency(StringTable.AltarCurrencyKey(), TownMng.Instance.GetRecruitCost(), StringTable.GetString114()))
        {
            UIController.Instance.PopupMessage(MainController.Instance.i18N_Controller.GetContent(StringTable.RiteCostHintKey()), StringTable.GetString154(), null, 0f);
            return false;
        }

        // Prefers a blessed hero in the left slot and falls back to the right slot.
        GameObject heroToUse = null;
        if (hero1 != null && hero1.GetComponent<HeroManager>().heroUnit.isBlessed)
        {
            heroToUse = hero1;
        }
        else if (hero2 != null && hero2.GetComponent<HeroManager>().heroUnit.isBlessed)
        {
            heroToUse = hero2;
        }

        if (heroToUse == null)
        {
            Debug.LogWarning(StringTable.NoBlessedHeroLog());
            return false;
        }

        HeroUnit selectedHeroUnit = heroToUse.GetComponent<HeroManager>().heroUnit;
        string[] geneOptions = {
            AltarUnit.RiteKey.Love,
            AltarUnit.RiteKey.Might, 
            AltarUnit.RiteKey.Wisdom,
            AltarUnit.RiteKey.Mystery
        };
        // Random.Range with int bounds excludes the maximum, so each of the four gene keys
        // (indices 0 to 3) is equally likely.
        string geneType = geneOptions[UnityEngine.Random.Range(0, geneOptions.Length)];
        string description = GetBlessStat(geneType);

        // The rite stops if the stat lookup yields null or empty for the chosen key.
        if (string.IsNullOrEmpty(description))
        {
            Debug.LogWarning("New_RitеBySpecificGene: Gene '" + geneType + StringTable.GeneMissingSuffix());
            return false;
        }

        // A gene not applied before starts at zero, so its first blessing uses count 0 in the
        // decay formula.
        if (!selectedHeroUnit.geneBlessCount.ContainsKey(geneType))
        {
            selectedHeroUnit.geneBlessCount[geneType] = 0;
        }

        int currentCount = selectedHeroUnit.geneBlessCount[geneType];

        var geneConfig = BlessDatabase.GetConfig(geneType);
        if (geneConfig == null)
        {
            Debug.LogWarning("New_RitеBySpecificGene: Gene config not found for " + geneType + StringTable.GeneConfigMissingSuffix());
            return false;
        }

        float upperLimit = Single.Parse(geneConfig.GetUpperLimit());
        float lowerLimit = Single.Parse(geneConfig.GetLowerLimit());
        // The value comes from the config limits and how many times this gene was already applied
        // to this hero.
        float decayedValue = CalculateDecayedValue(upperLimit, lowerLimit, currentCount);

        Debug.Log(string.Format(StringTable.GeneApplyLogFormat(), geneType, decayedValue));

        // The popup line shows the value with two decimals and a percent sign, so 12.5 becomes
        // "12.50%".
        string mission = get_hero_bless_name(geneType) + I18NManager.Color_White + decayedValue.ToString("F2") + "%</color> <br>";

        ApplyDecayedGeneBless(selectedHeroUnit, description, decayedValue, geneType);

        // The count is incremented after applying, so the next blessing of the same gene uses a
        // count one higher.
        selectedHeroUnit.geneBlessCount[geneType] = currentCount + 1;

        Debug.Log(string.Format(StringTable.GeneAppliedLogFormat(), selectedHeroUnit.heroName, geneType, description, decayedValue, currentCount + 1));

        UIController.Instance.PopupMessage(mission, "hint_title_1", heroToUse.transform.Find("AltarImg"), 1f);
        PlayBlessFeedback(heroToUse);
        return true;
    }

    /// <summary>
    /// Applies count random gene blessings to one hero and shows all of them in one popup. It
    /// returns early on a null hero, a non-positive count, or a missing HeroManager or HeroUnit.
    /// </summary>
    public void RiteByRandomGene(GameObject hero, int count)
    {
        if (hero == null)
        {
            Debug.LogError("New_RitеBySpecificGene: Both heroes are null, cannot perform ritual!");
            return;
        }

        if (count <= 0)
        {
            Debug.LogWarning($"New_RitеBySpecificGene: Invalid count ({count}), must be greater than 0");
            return;
        }

        HeroManager selectedHeroManager = hero.GetComponent<HeroManager>();
        if (selectedHeroManager == null)
        {
            Debug.LogError($"New_RitеBySpecificGene: HeroManager component not found on {hero.name}");
            return;
        }

        HeroUnit selectedHeroUnit = selectedHeroManager.heroUnit;
        if (selectedHeroUnit == null)
        {
            Debug.LogError($"New_RitеBySpecificGene: HeroUnit is null for {hero.name}");
            return;
        }

        string[] geneOptions = {
            AltarUnit.RiteKey.Love,
            AltarUnit.RiteKey.Might, 
            AltarUnit.RiteKey.Wisdom,
            AltarUnit.RiteKey.Mystery
        };
        // Each successful iteration appends one line to this text, so the popup lists every gene
        // applied.
        string mission = StringTable.GetString114();
        // 执行指定次数的基因祝福
        for (int i = 0; i < count; i++)
        {
            // 随机选择基因类型
            string geneType = geneOptions[UnityEngine.Random.Range(0, geneOptions.Length)];
            // The same gene can be drawn more than once, and each draw raises its count. With
            // count 3 and Love drawn twice, the second Love uses a count one higher than the
            // first.
            string description = GetBlessStat(geneType);
            
            if (string.IsNullOrEmpty(description))
            {
                Debug.LogWarning($"New_RitеBySpecificGene: Gene '{geneType}' not found in HeroBlessInfo");
                // A skipped iteration still uses up one of the count loops, so fewer than count
                // blessings may be applied.
                continue;
            }

            // 获取或初始化基因祝福次数
            if (!selectedHeroUnit.geneBlessCount.ContainsKey(geneType))
            {
                selectedHeroUnit.geneBlessCount[geneType] = 0;
            }
            
            int currentCount = selectedHeroUnit.geneBlessCount[geneType];

            // 获取基因配置
            var geneConfig = BlessDatabase.GetConfig(geneType);
            if (geneConfig == null)
            {
                Debug.LogWarning($"New_RitеBySpecificGene: Gene config not found for {geneType}");
                continue;
            }

            // 计算递减后的数值
            float upperLimit = Single.Parse(geneConfig.GetUpperLimit());
            float lowerLimit = Single.Parse(geneConfig.GetLowerLimit());
            float decayedValue = CalculateDecayedValue(upperLimit, lowerLimit, currentCount);

            // 构建显示文本
            mission += get_hero_bless_name(geneType) + I18NManager.Color_White + decayedValue.ToString("F2") + "%</color> <br>";

            // 应用基因祝福
            ApplyDecayedGeneBless(selectedHeroUnit, description, decayedValue, geneType);

            // 增加祝福计数
            selectedHeroUnit.geneBlessCount[geneType] = currentCount + 1;
            
            Debug.Log($"New_RitеBySpecificGene: Successfully applied {geneType} to {selectedHeroUnit.heroName} (Total count: {currentCount + 1})");
        }
        
        // 检查是否有可显示的数值
        if (!string.IsNullOrEmpty(mission))
        {
            // If the hero has no "AltarImg" child, the popup is shown without an anchor and with 0
            // for the last argument.
            Transform popupAnchor = hero.transform.Find("AltarImg");
            if (popupAnchor != null)
            {
                UIController.Instance.PopupMessage(mission, "hint_title_1", popupAnchor, 1f);
            }
            else
            {
                UIController.Instance.PopupMessage(mission, "hint_title_1", null, 0f);
            }
        }

        PlayBlessFeedback(hero);
    }

    /// <summary>
    /// Treats each character of the source hero's race label as a gene key and blesses the target
    /// hero with each one in turn. Characters with no stat or config are skipped.
    /// </summary>
    private void BlessByRaceLabel(GameObject blessedHero, GameObject sourceHero)
    {
        HeroUnit selectedHeroUnit = blessedHero.GetComponent<HeroManager>().heroUnit;
        string raceLabel = sourceHero.GetComponent<HeroManager>().heroUnit.RaceLabel;
        string mission = StringTable.GetString114();

        // A character that repeats in the label applies that gene again, with its count one higher
        // each time.
        foreach (char gene in raceLabel)
        {
            string geneType = gene.ToString();
            string description = GetBlessStat(geneType);
            if (string.IsNullOrEmpty(description))
            {
                continue;
            }

            if (!selectedHeroUnit.geneBlessCount.ContainsKey(geneType))
            {
                selectedHeroUnit.geneBlessCount[geneType] = 0;
            }

            int currentCount = selectedHeroUnit.geneBlessCount[geneType];

            var geneConfig = BlessDatabase.GetConfig(geneType);
            if (geneConfig == null)
            {
                Debug.LogWarning("New_RitеBySpecificGene: Gene config not found for " + geneType + StringTable.GeneConfigMissingSuffix());
                continue;
            }

            float upperLimit = Single.Parse(geneConfig.GetUpperLimit());
            float lowerLimit = Single.Parse(geneConfig.GetLowerLimit());
            float decayedValue = CalculateDecayedValue(upperLimit, lowerLimit, currentCount);

            Debug.Log(StringTable.DecayedValueLogPrefix() + decayedValue.ToString() + StringTable.DecayedValueLogSuffix());

            mission += get_hero_bless_name(geneType) + I18NManager.Color_White + decayedValue.ToString("F2") + "%</color> <br>";

            ApplyDecayedGeneBless(selectedHeroUnit, description, decayedValue, geneType);

            selectedHeroUnit.geneBlessCount[geneType] = currentCount + 1;

            Debug.Log(string.Format(StringTable.RaceBlessLogFormat(), selectedHeroUnit.heroName, geneType, description, decayedValue) + mission + StringTable.RaceBlessLogSuffix());
        }

        UIController.Instance.PopupMessage(mission, "hint_title_1", blessedHero.transform.Find("AltarImg"), 1f);
        PlayBlessFeedback(blessedHero);
    }
    #endregion

    #region 工具方法
    /// <summary>
    /// Maps each of the four rite keys to its stat identifier; any other key falls to the default
    /// entry.
    /// </summary>
    private string GetBlessStat(string geneType)
    {
        switch (geneType)
        {
            case AltarUnit.RiteKey.Love:
                return StringTable.GetString358();
            case AltarUnit.RiteKey.Might:
                return StringTable.StringAt760();
            case AltarUnit.RiteKey.Wisdom:
                return StringTable.GetString294();
            case AltarUnit.RiteKey.Mystery:
                return StringTable.StringAt761();
            default:
                return StringTable.GetString114();
        }
    }

    /// <summary>
    /// 根据基因类型获取显示名称
    /// </summary>
    private string get_hero_bless_name(string geneType)
    {
        switch (geneType)
        {
            case AltarUnit.RiteKey.Love:
                return MainController.Instance.i18N_Controller.GetContent("hint_55");
            case AltarUnit.RiteKey.Might:
                return MainController.Instance.i18N_Controller.GetContent("hint_56") ;
            case AltarUnit.RiteKey.Wisdom:
                return MainController.Instance.i18N_Controller.GetContent("hint_57");
            case AltarUnit.RiteKey.Mystery:
                return MainController.Instance.i18N_Controller.GetContent("hint_58");
            default:
                return StringTable.GetString114();
        }
    }

    /// <summary>
    /// 计算递减后的数值
    /// </summary>
    private float CalculateDecayedValue(float upperLimit, float lowerLimit, int count)
    {
        // The whole decay curve comes from TieredFormulaLibrary; this method only passes the
        // limits and the prior count through.
        return TieredFormulaLibrary.TieredDecayFactor(upperLimit, lowerLimit, count);
    }

    /// <summary>
    /// 应用带递减的基因祝福
    /// </summary>
    private void ApplyDecayedGeneBless(HeroUnit hero, string description, float blessValue, string geneType)
    {
        // The value is configured as a percent and stored as a fraction, so 12.5 is added as
        // 0.125. The source tag combines a prefix with the gene key.
        float blessValueTransfer = blessValue / 100f;
        hero.AddCappedModifier(description, blessValueTransfer, BuffSource.Blessed, StringTable.GeneBlessSourcePrefix() + geneType);
    }

    /// <summary>
    /// Both the altar light and the hero flash are null-checked, so a missing effect or a hero
    /// without a HeroManager skips that part only.
    /// </summary>
    private void PlayBlessFeedback(GameObject hero)
    {
        if (fx_altar_light != null)
        {
            fx_altar_light.SetActive(true);
        }

        HeroManager heroManager = hero.GetComponent<HeroManager>();
        if (heroManager != null)
        {
            heroManager.StartHighlightFlash();
        }
    }
    #endregion

    #region 逻辑更新
    public void UpdateLightningBook()
    {
        // The book stays visible while either lightning side is visible.
        fx_book.SetActive(fx_lightning_l.activeSelf || fx_lightning_r.activeSelf);
    }

    /// <summary>
    /// 开启祭祀过程
    /// </summary>
    public void UpdateRiteReady()
    {
        // With fewer than two heroes, the ready progress resets, the flash clears, the light turns
        // off and the egg button is hidden, so any unfinished countdown starts again from zero.
        if (hero1 == null || hero2 == null)
        {
            if (hero1 != null)
            {
                hero1.GetComponent<HeroManager>().ClearHitFlash();
            }

            if (hero2 != null)
            {
                hero2.GetComponent<HeroManager>().ClearHitFlash();
            }

            altarUnit.currentRiteReadyProcess = 0;
            altarUnit.riteReady = false;
            FxAltarLightOFF_HeroRunIn();

            if(UIController.Instance.BtnCreateEgg.activeSelf)
            {
                UIController.Instance.BtnCreateEgg.SetActive(false);
            }

            // The lightning and book are cleared only when both slots are empty; a single
            // remaining hero keeps its side's lightning.
            if (hero1 == null && hero2 == null)
            {
                this.fx_lightning_l.SetActive(false);
                this.fx_lightning_r.SetActive(false);
                fx_book.SetActive(false);
            }
            return;
        }

        if (hero1 != null && hero2 != null)
        {
            // Progress grows by frame time, and the flash amount is progress divided by 0.5, so
            // 0.25 seconds gives a flash of 0.5 on both heroes.
            altarUnit.currentRiteReadyProcess += Time.deltaTime;
            hero1.GetComponent<HeroManager>().ApplyHitFlash(altarUnit.currentRiteReadyProcess / riteReadyDuration);
            hero2.GetComponent<HeroManager>().ApplyHitFlash(altarUnit.currentRiteReadyProcess / riteReadyDuration);

            if (altarUnit.currentRiteReadyProcess >= riteReadyDuration)
            {
                // Clamping keeps the flash at 1 and stops the progress from growing past the
                // duration.
                altarUnit.currentRiteReadyProcess = riteReadyDuration;
                // The riteReady flag makes the light turn on only on the frame the rite becomes
                // ready.
                if (!altarUnit.riteReady)
                {
                    altarUnit.riteReady = true;
                    FxAltarLightON_HeroRunIn();
                }
            }
        }

        // Once ready, the egg button is made visible every frame while both heroes stay.
        if (altarUnit.riteReady)
        {
            OnCreateEggButton_Animation_Complete();
            return;
        }

        // Still counting down, so the altar light stays off until the delay completes.
        FxAltarLightOFF_HeroRunIn();
    }
    #endregion
    #endregion

    #region animation event

    public void OnClickAltar_Animation_Complete()
    {
        UIController.Instance.pnAltar.GetComponent<PnAltarDefault>().RefreshData();
    }
    
    public void OnClickAltarRiteBtn_Animation_Complete()
    {
        UIController.Instance.pnAltarRite.GetComponent<PnAltarRite>().ResetRiteTimer();
    }
    
    public void OnCreateEggButton_Animation_Complete()
    {
        // The button is shown only if it is hidden, so calling this repeatedly has no further
        // effect.
        if(UIController.Instance.BtnCreateEgg.activeSelf==false)
        {
            UIController.Instance.BtnCreateEgg.SetActive(true);
        }
    }

    #endregion
    
    #region Animator Fx Event
    
    public void InvokeSealFxOnAltar()
    {
        fx_rite.SetActive(true);
    }

    public void FxAltarLightON_HeroRunIn()
    {
        fx_altar_light.SetActive(true);
    }
    
    public void FxAltarLightOFF_HeroRunIn()
    {
        fx_altar_light.SetActive(false);
    }
    #endregion

    #region interface Method
    /// <summary>
    /// Relies on AnimatorHelp, which Awake and ApplyAltarSkin assign.
    /// </summary>
    public void SetAnimTrigger(string trigger)
    {
        AnimatorHelp.SetAnimTrigger(trigger);
    }

    /// <summary>
    /// 播放祭坛动画状态（引导对话、模式切换）
    /// </summary>
    public void SetState(string state)
    {
        AnimatorHelp.ChangeState(state);
    }

    /// <summary>
    /// Another name for SetState: defense states go through the same animator state change.
    /// </summary>
    public void ChangeAltarDefenseState(string state) => SetState(state);

    public void PlaySpecialAnimation()
    {
        SetState("Hi");
    }

    public void AltarLoopAnimation()
    {
        SetState("默认");
    }

    /// <summary>
    /// These aliases forward to the main methods. The first two only validate and never place the
    /// hero; the next three validate and place, the next two remove, and the last applies random
    /// gene blessings.
    /// </summary>
    public bool addAltar(GameObject hero) => Check_Hero_CanbeInAltar(hero);
    public bool addInAltar(GameObject hero) => Check_Hero_CanbeInAltar(hero);
    public bool AddHero(GameObject hero) => CheckHeroAndSetToAltar(hero);
    public bool setAltar(GameObject hero) => CheckHeroAndSetToAltar(hero);
    public bool placeHeroInAltarPosition(GameObject hero) => CheckHeroAndSetToAltar(hero);
    public void DownAltar(GameObject hero) => TakeHeroOffAltar(hero);
    public void removeInAltar(GameObject hero) => TakeHeroOffAltar(hero);
    public void addTimesPlusTo(GameObject hero, int count) => RiteByRandomGene(hero, count);
    #endregion
}
