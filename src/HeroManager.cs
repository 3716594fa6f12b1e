/*
 * Runs one hero in the town: it holds the hero's HeroUnit data and turns hits, clicks, drags,
 * timers and abilities into changes of that data and of the hero's FSM state. Update ticks, in
 * order, the heroic spirit timer, click-heal cooldown, tree healing, mouse grab and follow, bar
 * placement, rage, passive regeneration, reproduction cooldown and aging; FixedUpdate decays
 * knockbackVelocity and adds it to the Rigidbody. InitializeHero creates heroUnit and caches fsm,
 * AnimatorHelp, rd, spriteMaterial, buffManager and knockbackMass, which most methods read.
 * SetHeroUnit swaps in other HeroUnit data and calls RestoreState, which picks the FSM state from
 * the unit's flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime;
using Strings;


[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class HeroManager : CreatureManager, ISpriteHeight
{
    /// <summary>
    /// heroID must be an integer string: LevelUp passes int.Parse(heroID) to ReloadLevelStats,
    /// which throws on anything else.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    [Header("[必填]")]
    public string heroID;               // （初始化需赋值）HeroMng表中的ID，是英雄预制体名字

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    [Header("[必选]")]
    public AbilityKind attackType;
    /// <summary>
    /// Copy of heroUnit.guid, refreshed by InitializeHero and SetHeroUnit; changing heroUnit.guid
    /// elsewhere does not update it.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public string guid;
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public HeroUnit heroUnit;
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public AnimatorUtil AnimatorHelp;
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject target;
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public HeroPara heroPara;
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public FSM fsm;
    public StateType state;

    /// <summary>
    /// Added to the Rigidbody velocity on every physics step and decayed toward zero there;
    /// formation movement skips its own velocity write while this is non-zero.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public Vector3 knockbackVelocity = Vector3.zero;    //击飞增速度
    /// <summary>
    /// Decay rate used by FIXKnockbackDeal: with a 0.02 s fixed step each step keeps 1 - 15 * 0.02
    /// = 70% of the knockback.
    /// </summary>
    float knockSpeed = 15f;

    /// <summary>
    /// Seconds toward the next passive rage gain; TickRageTimer resets it to 0 each time it reaches
    /// RageTickInterval.
    /// </summary>
    float rageTickTimer;
    const float RageTickInterval = 1f;

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public Transform bubbleAnchor;
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public Transform rageAnchor;

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject weapon_sprite;
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject shield_sprite;
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject hammer_sprite;
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public Collider weapon_col;

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public float staminaReduceFix;

    /// <summary>
    /// True while the hero follows the mouse: Update sets it once a press has been held long
    /// enough, ReleaseThrow clears it, and HeroGrabbedState waits for it to clear.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public bool isGrab = false;
    /// <summary>
    /// Tracks contact with objects tagged StringTable.StringAt1067(): set on collision enter,
    /// cleared on exit and while the hero is held.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public bool isGround = true;
    /// <summary>
    /// Time.time of the first ground contact after a throw; -1 until a thrown hero has landed.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public float grabLandingTime = -1;
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public Material spriteMaterial;     // 身体effect材质
    private bool awaitingLanding;           //是否为抓住后的第一个落地
    /// <summary>
    /// Progress 0 to 1 of the current rage colour fade; when it wraps, pulseFromRed flips to
    /// reverse the fade direction.
    /// </summary>
    private float blinkProgress;
    private bool pulseFromRed = true;
    float blinkRate = 1f;
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public List<GameObject> minions = new List<GameObject>(); // 此英雄召唤的召唤物（旗下的生物）

    Vector3 lastMousePos;                  ///上一帧鼠标坐标
    Vector3 throwForceDir;              ///抛出方向
    /// <summary>
    /// Cap on the age damage bonus that AttackMonster applies to every hit: at most +30%.
    /// </summary>
    const float MaxAgeBonus = 0.3f;
    /// <summary>
    /// Time.time of a press on the hero body, or +Infinity when none is pending; Update starts a
    /// grab once the press is more than 0.16 s old.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public float mouseDownTime = float.PositiveInfinity;
    /// <summary>
    /// Same for a press on the hero's portrait, which grabs after only 0.01 s. BeginMouseHold keeps
    /// at most one of the two finite.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public float mousePortraitDownTime = float.PositiveInfinity;

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject posNowMark;       //抓起时显示的标记
    /// <summary>
    /// Multiplier on the last frame's mouse movement when the hero is released: a delta of (2, 1,
    /// 0) becomes a velocity of (36, 18, 0).
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public float throwForce = 18.0f;

    /// <summary>
    /// Seconds since the last RegenerateOverTime; Update calls it once this exceeds 1 and then
    /// resets it to 0, dropping any leftover fraction.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public float recover_time;
    /// <summary>
    /// Rigidbody mass cached by InitializeHero; SetKnockback divides by it so heavier heroes are
    /// pushed less.
    /// </summary>
    float knockbackMass;
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public float recoverHpRate = 1f;

    /// <summary>
    /// Serialized backing value of ISpriteHeight.SpriteHeight; when 0, InitializeHero measures it
    /// from the body sprite bounds. Half of it keeps a held hero above the ground.
    /// </summary>
    [SerializeField][OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    float _spriteHeight;
    float ISpriteHeight.SpriteHeight { get => _spriteHeight; set => _spriteHeight = value; }

    /// <summary>
    /// When true, Update heals the hero from the town heal tree and ClickHeal does nothing; missing
    /// or malformed tree data turns it off.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public bool autoTreeHeal;

    /// <summary>
    /// Bubble instance spawned under bubbleAnchor; SetEmoji destroys the current one before
    /// spawning a replacement.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject emoji;
    /// <summary>
    /// Waiting-to-register bubble: ShowRegisterBubble spawns it only while null, ExitWaitRegister
    /// destroys it.
    /// </summary>
    GameObject registerFx;
    /// <summary>
    /// Seconds until ClickHeal works again; set to 0.1 after a heal and counted down in Update.
    /// </summary>
    float healClickCooldown;

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public bool isMouseDown = false;
    /// <summary>
    /// Rigidbody cached by InitializeHero; used to park the hero as kinematic in the bar and to set
    /// the throw velocity.
    /// </summary>
    Rigidbody rd;

    /// <summary>
    /// Celibacy cooldown: while heroUnit.celibacy_period is set, UpdateReproduction adds
    /// fixedDeltaTime * speed per frame to reproduction_recover_time; on reaching the max (100) the
    /// period ends and the time resets to 0.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public float reproduction_recover_speed = 1.0f;
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public float reproduction_recover_max = 100.0f;
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public float reproduction_recover_time;
    /// <summary>
    /// Seconds since the last tree heal, compared against the interval read from the tree's data.
    /// </summary>
    float treeHealTimer;

    /// <summary>
    /// 英雄当前工作的建筑
    /// </summary>
    public BuildingController AssignedBuilding
    {
        // Resolved from heroUnit.buildingGuid on every read, so repeated reads repeat the lookup
        // and reflect the current buildings; null when none matches. The setter ignores its value,
        // so assignment changes nothing.
        get { return TownMng.Instance.GetBuildingByGuid(heroUnit.buildingGuid); }
        set { }
    }

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    void LateUpdate()
    {
        // Rounds y to one decimal after each frame's movement, e.g. 12.347 becomes 12.3; x and z
        // are untouched.
        Vector3 pos = transform.position;
        pos.y = Mathf.Round(pos.y * 10f) / 10f;
        transform.position = pos;
    }

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    public void Awake()
    {
    }

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because the method might be a animation method.")]
    public void ResetTriggers()
    {
        weapon_col.GetComponent<WeaponCol>().ResetTriggers();
    }

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    void OnCollisionExit(Collision collision)
    {
        // Only objects tagged StringTable.StringAt1067() affect isGround; leaving any other
        // collider leaves it as is.
        if (collision.gameObject.tag == StringTable.StringAt1067())
        {
            isGround = false;
        }
    }

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because the method might be a method called through reflection.")]
    void ResetTakeDamageAnim()
    {
        // Clears the material float that FlashOnHit raises to 0.8.
        spriteMaterial.SetFloat(StringTable.CachedString3300(), 0);
    }

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == StringTable.StringAt1067())
        {
            isGround = true;
            // Only the first ground contact after ReleaseThrow stamps grabLandingTime; later
            // contacts leave it alone until the next throw.
            if (awaitingLanding)
            {
                grabLandingTime = Time.time;
                awaitingLanding = false;
            }
        }
    }

    void OnWeaponOut()
    {
        // Callback handed to PlayWithCallback by StartMeleeAttack; turns the weapon collider off
        // if the swing left it on.
        if (weapon_col.enabled)
        {
            DisableWeapon();
        }
    }

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    void FixedUpdate()
    {
        // Decay runs before the add, so the push applied this step is already reduced by one
        // step's decay.
        FIXKnockbackDeal();
        FIXElasticKnockbackDeal();
    }

    public void SetKnockback(float knockX, float knockY, Vector3 attackPos)
    {
        // x points away from the attacker: an attacker to the right gives -1, otherwise +1,
        // including an attacker at the same x.
        Vector3 self_k = Vector3.zero;
        if (attackPos.x - transform.position.x > 0)
        {
            self_k.x = -1;
        }
        else
        {
            self_k.x = 1;
        }
        // Replaces any current knockback. Each component is scaled by 3 * 500 / mass; e.g. knockX
        // 2, knockY 1 and mass 10 give (±300, 150, 0).
        knockbackVelocity = new Vector3(self_k.x * knockX * 3f * 500f / knockbackMass, knockY * 3f * 500f / knockbackMass, 0);
    }

    public void ApplyHitFlash(float value)//受到击打，开始控制值进行发红
    {
        // Sets the flash amount and assigns spriteMaterial to every SpriteRenderer under the child
        // named by StringAt1298, so all body parts show it.
        spriteMaterial.SetFloat(StringTable.CachedString3300(), value);
        foreach (SpriteRenderer item in transform.Find(StringTable.StringAt1298()).GetComponentsInChildren<SpriteRenderer>())
        {
            item.material = spriteMaterial;
        }
    }

    public void ClearHitFlash()
    {
        spriteMaterial.SetFloat(StringTable.CachedString3300(), 0);
        foreach (SpriteRenderer item in transform.Find(StringTable.StringAt1298()).GetComponentsInChildren<SpriteRenderer>())
        {
            item.material = spriteMaterial;
        }
    }

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    public virtual void Update()
    {
        // The heroic spirit countdown runs first; it can call Die, which destroys this object.
        UpdateHeroicSpiritTimer();
        if (healClickCooldown > 0) { healClickCooldown -= Time.deltaTime; }

        // Tree healing: the tree decoration's ReadEntryStatsA must give at least four entries,
        // index 3 parsed as the interval in seconds and index 2 as the amount healed. A missing
        // tree or component, null or short data, or an unparsable value switches auto healing off
        // and resets the timer.
        if (autoTreeHeal)
        {
            treeHealTimer += Time.deltaTime;
            GameObject healTree = TownMng.Instance.FindDecorate(StringTable.CachedString3543());
            if (healTree == null)
            {
                autoTreeHeal = false;
                treeHealTimer = 0;
            }
            else
            {
                var healTree_co = healTree.GetComponent<DecorateHealTree>();
                DecorateData data = healTree_co?.data;
                var dataValue = data?.ReadEntryStatsA();

                if (healTree_co == null || data == null || dataValue == null || dataValue.Length <= 3)
                {
                    autoTreeHeal = false;
                    treeHealTimer = 0;
                }
                else if (!float.TryParse(dataValue[3], out float total) ||
                         !float.TryParse(dataValue[2], out float partValue))
                {
                    autoTreeHeal = false;
                    treeHealTimer = 0;
                }
                else if (treeHealTimer >= total)
                {
                    // One heal per interval: with interval 5 and amount 20, every 5 s hp gains 20,
                    // clamped to the hp cap from ComputeScaledStat(StringAt761), and the heal
                    // effect plays.
                    heroUnit.hp += partValue;

                    if (heroUnit.hp >= heroUnit.ComputeScaledStat(StringTable.StringAt761()))
                    {
                        heroUnit.hp = heroUnit.ComputeScaledStat(StringTable.StringAt761());
                    }
                    treeHealTimer = 0;
                    FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_heal, transform, 15);
                }
            }
        }

        // A grab needs a pending press while the hero is not already grabbed, not in a house, not
        // in the build state and not dead.
        if (!isGrab && isMouseDown && !heroUnit.isInHouse && fsm.currentState != fsm.states[NpcBehavior.build] && !heroUnit.isDead)
        {
            bool canGrab = false;
            // A body press must be over 0.16 s old and a portrait press over 0.01 s; +Infinity or
            // negative times mean no press, and times later than now are ignored.
            if (!float.IsInfinity(mouseDownTime) && mouseDownTime >= 0 && Time.time - mouseDownTime > 0.16f && Time.time >= mouseDownTime)
            {
                canGrab = true;
            }
            if (!float.IsInfinity(mousePortraitDownTime) && mousePortraitDownTime >= 0 && Time.time - mousePortraitDownTime > 0.01f && Time.time >= mousePortraitDownTime)
            {
                canGrab = true;
            }

            if (canGrab)
            {
                // Both press times return to +Infinity so the same press cannot start a second
                // grab; building arrows are refreshed for heroes waiting to register.
                isGrab = true;
                ClearCameraFocus();
                mouseDownTime = float.PositiveInfinity;
                mousePortraitDownTime = float.PositiveInfinity;

                if (heroUnit.isWaitToRegister)
                {
                    TownMng.Instance.RefreshBuildingArrows();
                }
            }
        }
        // While held outside the bar: take the hero off the altar, follow the mouse, and keep this
        // frame's mouse delta in throwForceDir for ReleaseThrow.
        if (isGrab && !heroUnit.isInBar)
        {
            if (heroUnit.isInAltar)
            {
                TownMng.Instance.altar.GetComponent<AltarController>().TakeHeroOffAltar(gameObject);
            }
            FollowMouseWhileHeld();
            Vector3 newMousePos = MainController.Instance.playerController.mousePosition;
            throwForceDir = newMousePos - lastMousePos;
            lastMousePos = newMousePos;
        }

        // A hero in the bar is pushed down to y -70 whenever it rises above -50.
        if (heroUnit.isInBar && gameObject.transform.position.y > -50)
        {
            gameObject.transform.position = new Vector3(gameObject.transform.position.x, -70, gameObject.transform.position.z);
        }

        TickRageTimer();
        TickRageBuff();
        recover_time += Time.deltaTime;
        if (recover_time > 1)
        {
            RegenerateOverTime();
            recover_time = .0f;
        }

        UpdateReproduction();
        TickAge();
    }

    /// <summary>
    /// 体力消耗
    /// </summary>
    public void UpdateStaminaDrain()
    {
        // Heroic spirits never lose stamina.
        if (heroUnit.isHeroicSpirit)
        {
            return;
        }
        // Drain happens only outside sleep and the bar, and only while the town rate for
        // CachedString3452 is 0; each call removes staminaReduceFix * (1 + town rate for
        // CachedString3453), e.g. 2 * (1 + 0.5) = 3.
        if (fsm.currentState != fsm.states[NpcBehavior.sleep] && !heroUnit.isInBar)
        {
            if (TownMng.Instance.GetParamRate(StringTable.CachedString3452()) == 0f)
            {
                heroUnit.stamina -= staminaReduceFix * (1f + TownMng.Instance.GetParamRate(StringTable.CachedString3453()));
            }
            if (heroUnit.stamina <= 0)
            {
                heroUnit.stamina = 0;
                //体力值为0时需要休息
                if (!heroUnit.isInAltar && !heroUnit.isWaitToRegister && fsm.currentState != fsm.states[NpcBehavior.fight] && fsm.currentState != fsm.states[NpcBehavior.formation] && TownMng.Instance.game_mode == GameMode.Training && AssignedBuilding != null)
                {
                    // At zero stamina in Training mode, a hero with a building that is not on the
                    // altar, waiting to register, fighting or in formation goes to sleep with the
                    // sleep bubble.
                    fsm.ChangeState(NpcBehavior.sleep);
                    SetEmoji(FXController.Instance.fx_emoji_sleep);
                }
                // The sleepy bubble appears only when no bubble exists, so a sleep bubble set just
                // above stays.
                if (heroUnit.stamina == 0 && emoji == null)
                {
                    SetEmoji(FXController.Instance.fx_emoji_sleepy);
                    return;
                }
            }
            else if (emoji == FXController.Instance.fx_emoji_sleepy)
            {
                Destroy(emoji);
            }
        }
    }

    /// <summary>
    /// 体力恢复
    /// </summary>
    public void RecoverStamina()
    {
        // No assigned building means no recovery.
        if (AssignedBuilding == null)
        {
            return;
        }
        float bonus = SumAbilityBonus(StringTable.CachedString3370(), 0f);
        // Gain per call = staminaReduceFix * the building's stamina_recovery_speed * (1 + ability
        // bonus) * (1 - town rate); e.g. 2 * 3 * 1.2 * 0.9 = 6.48.
        heroUnit.stamina += staminaReduceFix * AssignedBuilding.buildingUnit.stamina_recovery_speed * (1f + bonus) * (1f - TownMng.Instance.GetParamRate(StringTable.CachedString3371()));
        if (heroUnit.stamina >= heroUnit.MaxStamina)
        {
            heroUnit.stamina = heroUnit.MaxStamina;
            // When full, a hero outside the bar leaves its house; without force, LeaveHouse keeps
            // it inside while the building waits for tax, but the collider mask is reset to 256
            // either way.
            if (!heroUnit.isInBar)
            {
                LeaveHouse(false, false);
                GetComponent<Collider>().excludeLayers = 256;
            }
        }
    }

    /// <summary>
    /// 英雄回到酒馆出口
    /// </summary>
    public bool ReturnToBarSpot(bool forceDrop = true)
    {
        // Requires the decoration found by CachedString3335 to exist and carry a DecorateBar; the
        // hero is placed at it with a random z between -0.1 and 0.1.
        GameObject citizenHall = TownMng.Instance.FindDecorate(StringTable.CachedString3335());
        transform.position = new Vector3(citizenHall.transform.position.x, citizenHall.transform.position.y, 0 + UnityEngine.Random.Range(-0.1f, 0.1f));

        TownMng.Instance.FindDecorate(StringTable.CachedString3335()).GetComponent<DecorateBar>().OnBarExitNotify(this.gameObject);
        heroUnit.isInBar = false;
        rd.isKinematic = false;

        GetComponent<Collider>().excludeLayers = 768;
        if (forceDrop)
        {
            // Random.Range(-1, 1) on ints yields -1 or 0, so the impulse goes straight up or up
            // and to the left, scaled by 160000.
            GetComponent<Rigidbody>().AddForce(new Vector3(UnityEngine.Random.Range(-1, 1), 1, 0) * 10000 * 16, ForceMode.Impulse);

            if (heroUnit.isChild)
            {
                fsm.ChangeState(NpcBehavior.child);
            }
            else
            {
                fsm.ChangeState(NpcBehavior.patrol);
            }
        }
        PnHeroManager.Instance.RefreshHeroList();
        return true;
    }

    public virtual void ReceiveDamage(float amount, float knockX = 2, float knockY = 0, Vector3 attackPos = default(Vector3))
    {
        // Order of handling: dead heroes ignore hits, then the dodge roll, shield absorption, hp
        // loss, flash, death handling and knockback.
        if (heroUnit.isDead)
        {
            return;
        }
        //闪避
        float avoidRate = heroUnit.ComputeScaledStat(StringTable.CachedString3350());
        // A uniform roll below avoidRate dodges, so 0.2 dodges about one hit in five; a dodged hit
        // causes no knockback either.
        float randomNum = UnityEngine.Random.value;
        if (avoidRate > 0 && randomNum < avoidRate)
        {
            if (UIController.Instance.pnSetting.GetComponent<PnSetting>().settingData.damageWords)
                FXController.Instance.SpawnBubbleAt(FXController.Instance.fx_evade_word, transform.Find(StringTable.CachedString3264())).transform.localPosition += new Vector3(UnityEngine.Random.Range(-15f, 15f), 10 + UnityEngine.Random.Range(0f, 10f), -3f);
            return;
        }

        //护盾吸收
        float originAmount = amount;
        // AbsorbDamage returns what the shield let through, and a lower value triggers the shield
        // effects. A hit fully absorbed still causes a quarter-strength knockback.
        amount = ShieldBuffExtensions.AbsorbDamage(heroUnit, amount);
        if (amount < originAmount && FXController.Instance != null) // 如果护盾起作用了（即受到的伤害比原始伤害小）
        {
            GameObject shieldWord = FXController.Instance.SpawnBubbleAt(FXController.Instance.fx_shield_word, transform.Find(StringTable.CachedString3264()));
            FXController.Instance.SpawnUnderParent(FXController.Instance.fx_shield_beAttack, transform);
            if (shieldWord != null)
            {
                shieldWord.transform.localPosition += new Vector3(UnityEngine.Random.Range(-15f, 15f), 10 + UnityEngine.Random.Range(0f, 10f), -3f); // 随机调整特效位置
            }
        }

        if (amount <= 0)
        {
            ApplyKnockback(attackPos, 0.25f, knockX, knockY);
            return;
        }

        //受到攻击
        heroUnit.hp -= amount;
        // hp never goes below 0 here.
        heroUnit.hp = Mathf.Max(0, heroUnit.hp);

        FlashOnHit();

        // isDead is set only once: buffs are cleared, animation speed is matched, the town death
        // count rises and the FSM moves to heal unless already there.
        if (heroUnit.hp <= 0 && !heroUnit.isDead)
        {
            heroUnit.isDead = true;
            //移除所有buff
            buffManager.ClearActiveBuffs();
            MatchAttackAnimSpeed();
            heroUnit.hp = 0;
            TownMng.Instance.townData.IncrementHeroDeadCount();
            if (fsm.currentState != fsm.states[NpcBehavior.heal])
            {
                fsm.ChangeState(NpcBehavior.heal);
            }
        }
        ApplyKnockback(attackPos, 1f, knockX, knockY);
    }

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because the method might be a gui method.")]
    public void AddCoin(int coin)
    {
        // Coins are scaled by 1 plus two ability bonuses, then floored: 10 coins with bonuses 0.25
        // and 0.1 give floor(13.5) = 13. The scaled amount is what the gold tracker records.
        int num = Mathf.FloorToInt(coin * (SumAbilityBonus(StringTable.GetString209(), 0f) + SumAbilityBonus(StringTable.CachedString3477(), 0f) + 1f));
        heroUnit.coin += num;
        MainController.Instance.goldTracker.RecordCoinIncome(num);
    }

    /// <summary>
    /// 被动恢复
    /// </summary>
    public virtual void RegenerateOverTime()
    {
        // Outside the fight state, heals 2% of the hp cap times (1 + town rate), clamped to the
        // cap; e.g. cap 200 and rate 0.5 give 6 per call.
        if (fsm.currentState != fsm.states[NpcBehavior.fight])
        {
            heroUnit.hp += heroUnit.ComputeScaledStat(StringTable.StringAt761()) * 0.02f * (1f + TownMng.Instance.GetParamRate(StringTable.CachedString3346()));
            if (heroUnit.hp >= heroUnit.ComputeScaledStat(StringTable.StringAt761()))
            {
                heroUnit.hp = heroUnit.ComputeScaledStat(StringTable.StringAt761());
            }
        }

        // Dead heroes also gain cap * ability bonus per call; this gain is not clamped here.
        if (heroUnit.isDead)
        {
            heroUnit.hp += heroUnit.ComputeScaledStat(StringTable.StringAt761()) * SumAbilityBonus(StringTable.CachedString3347(), 0f);
        }
    }

    /// <summary>
    /// 获得经验
    /// </summary>
    public virtual void GainExperience(int amount)
    {
        // expRate is 1 plus ability bonuses. When the town rate for CachedString3332 is non-zero,
        // age cuts gains: age 40 gives 1 - 30 / 60 * 0.8 = 0.6, with a floor of 0.2 from age 70
        // on.
        float expRate = SumAbilityBonus(StringTable.CachedString3331(), 1f);
        float ageRate = 1f;
        if (TownMng.Instance.GetParamRate(StringTable.CachedString3332()) != 0f)
        {
            ageRate = 1f - Mathf.Clamp((heroUnit.age - 10f) / 60f * 0.8f, 0f, 0.8f);
        }
        // While the town trains children, the amount is scaled by entry 1 of decoration 20010's
        // stats and expRate without the age factor; decoration 20010 must exist. Either product is
        // floored.
        heroUnit.exp += Mathf.FloorToInt(TownMng.Instance.isTrainningChild
            ? amount * float.Parse(MenuDataManager.Instance.decorateDataList.Find(d => d.id == 20010).ReadEntryStatsA()[1]) * expRate
            : amount * expRate * ageRate);
        // Without a building, exp is clamped at MaxStack and no level-up can happen.
        if (AssignedBuilding == null)
        {
            Debug.LogWarning(StringTable.CachedString3333() + heroUnit.guid + StringTable.CachedString3334());
            if (heroUnit.exp >= heroUnit.MaxStack)
            {
                heroUnit.exp = heroUnit.MaxStack;
            }
            return;
        }
        // Below the building's MaxHeroLevel a full exp bar levels up; at the cap exp is held at
        // MaxStack.
        if (heroUnit.exp >= heroUnit.MaxStack && heroUnit.level < AssignedBuilding.buildingUnit.MaxHeroLevel)
        {
            LevelUp();
            return;
        }
        if (heroUnit.exp >= heroUnit.MaxStack && heroUnit.level >= AssignedBuilding.buildingUnit.MaxHeroLevel)
        {
            heroUnit.exp = heroUnit.MaxStack;
        }
    }

    /// <summary>
    /// 升级
    /// </summary>
    public void LevelUp()
    {
        // exp restarts at 0, so any excess over MaxStack is lost; stats reload for the next level,
        // hp refills to the new cap, the FSM enters levelup and any bubble is removed.
        heroUnit.exp = 0;
        heroUnit.ReloadLevelStats(int.Parse(heroID), heroUnit.level + 1);
        heroUnit.hp = heroUnit.ComputeScaledStat(StringTable.StringAt761());
        fsm.ChangeState(NpcBehavior.levelup);
        GetComponent<CapsuleCollider>().excludeLayers = 256;
        if (emoji != null)
        {
            Destroy(emoji);
        }
        PnHeroManager.Instance.RefreshHeroList();
    }

    private bool RollCritical(float chance = 0f)
    {
        float hitRate = chance;
        // Critical when a uniform roll falls below the stat named by StringAt760 plus chance: 0.15
        // + 0.1 gives a 25% chance.
        if (UnityEngine.Random.value < heroUnit.ComputeScaledStat(StringTable.StringAt760()) + hitRate) { return true; }
        return false;
    }

    private float ScaleByForceBonus(float value)
    {
        // With no abilities the value is unchanged; otherwise it is multiplied by 1 + bonus, e.g.
        // 10 with bonus 0.2 gives 12.
        if (heroUnit.abilityUnits.Count == 0)
        {
            return value;
        }
        float rate = SumAbilityBonus(StringTable.CachedString3544(), 1f);
        return value * rate;
    }

    /// <summary>
    /// 给目标加护盾
    /// </summary>
    public void ApplyShield(GameObject applyto)
    {
        bool can = false;
        // Cleanse applies only when the hero owns an ability with id CachedString3253 and a roll
        // falls below that ability's bonus sum.
        if (heroUnit.abilityUnits.Find(e => e.id == StringTable.CachedString3253()) != null && UnityEngine.Random.Range(0f, 1f) < SumAbilityBonus(StringTable.CachedString3253(), 0f))
        {
            can = true;
        }
        // Shield size is the floored stat GetString358; the target must have HeroManager and
        // BuffManager, and dead targets receive nothing.
        var shieldBuff = new ShieldBuff(Mathf.FloorToInt(heroUnit.ComputeScaledStat(StringTable.GetString358())), 5f);
        shieldBuff.hasCleanseEffect = can;
        if (!applyto.GetComponent<HeroManager>().heroUnit.isDead)
        {
            applyto.GetComponent<BuffManager>().ApplyBuffDirect(shieldBuff);
        }
    }

    /// <summary>
    /// 移除指定触发类型的特殊能力
    /// </summary>
    public void RemoveAbilitiesByTrigger(SpecialAbility.AbilityType evt)
    {
        for (int i = 0; i < heroUnit.abilityUnits.Count; i++)
        {
            if (heroUnit.abilityUnits[i].Kind == evt)
            {
                RemoveAbility(heroUnit.abilityUnits[i]);
            }
        }
    }

    public virtual void HealAlly(GameObject who)
    {
        // Heals the target by this hero's GetString358 stat, clamped to the target's own cap; the
        // text shows the full value even when the clamp cut it.
        float value = heroUnit.ComputeScaledStat(StringTable.GetString358());
        if (who.GetComponent<HeroManager>().heroUnit.hp + value > who.GetComponent<HeroManager>().heroUnit.ComputeScaledStat(StringTable.StringAt761()))
        {
            who.GetComponent<HeroManager>().heroUnit.hp = who.GetComponent<HeroManager>().heroUnit.ComputeScaledStat(StringTable.StringAt761());
        }
        else
        {
            who.GetComponent<HeroManager>().heroUnit.hp += value;
        }
        DamageTextManager.ShowDamageText(value, who.transform.Find(StringTable.CachedString3264()), StringTable.GetString158(), false);
    }

    public void StartMeleeAttack()
    {
        // Melee swings turn the weapon collider on and rely on OnWeaponOut, called back when the
        // animation finishes, to turn it off.
        weapon_col.GetComponent<WeaponCol>().ResetTriggers();
        weapon_col.enabled = true;
        AnimatorHelp.PlayWithCallback(StringTable.StringAt1340(), OnWeaponOut, false);
        MatchAttackAnimSpeed();
    }

    public void StartRangedAttack()
    {
        weapon_col.GetComponent<WeaponCol>().ResetTriggers();
        weapon_col.GetComponent<WeaponCol>().ResetAtOrigin();
        // Ranged and magic attacks, like heal and shield below, reset the weapon and replay the
        // attack state without enabling its collider.
        AnimatorHelp.PlayState(StringTable.StringAt1340(), -1, 0f);
        MatchAttackAnimSpeed();
    }

    public void StartMagicAttack()
    {
        weapon_col.GetComponent<WeaponCol>().ResetTriggers();
        weapon_col.GetComponent<WeaponCol>().ResetAtOrigin();
        AnimatorHelp.PlayState(StringTable.StringAt1340(), -1, 0f);
        MatchAttackAnimSpeed();
    }

    /// <summary>
    /// 召唤能力
    /// </summary>
    public void StartSummonAttack()
    {
        // No summon animation when minions already reach HeroAction.summon_limit plus the house
        // ability power.
        if (minions.Count >= GetComponent<HeroAction>().summon_limit + heroUnit.TotalHouseAbilityPower())
        {
            return;
        }
        AnimatorHelp.PlayState(StringTable.StringAt1340(), -1, 0f);
        MatchAttackAnimSpeed();
    }

    public void StartHealAttack()
    {
        weapon_col.GetComponent<WeaponCol>().ResetAtOrigin();
        weapon_col.GetComponent<WeaponCol>().ResetTriggers();
        AnimatorHelp.PlayState(StringTable.StringAt1340(), -1, 0f);
        MatchAttackAnimSpeed();
    }

    public void StartShieldAttack()
    {
        weapon_col.GetComponent<WeaponCol>().ResetAtOrigin();
        weapon_col.GetComponent<WeaponCol>().ResetTriggers();
        AnimatorHelp.PlayState(StringTable.StringAt1340(), -1, 0f);
        MatchAttackAnimSpeed();
    }

    public float GetAnimFloat(string paramName)
    {
        return AnimatorHelp.GetFloat(paramName);
    }

    /// <summary>
    /// 根据攻速调整动画播放速度
    /// </summary>
    public void MatchAttackAnimSpeed()
    {
        // clipValue is the animator float named by StringAt1340. If it exceeds 1 / attack speed,
        // speed = clipValue * attackSpeed * 1.2; e.g. clipValue 1 and attack speed 2: 1 > 0.5, so
        // speed is 2.4. Otherwise normal speed 1 is used.
        float attackSpeed = heroUnit.ComputeScaledStat(StringTable.GetString294());
        float clipValue = GetAnimFloat(StringTable.StringAt1340());
        if (clipValue > 1f / attackSpeed)
        {
            AnimatorHelp.SetSpeed(clipValue * attackSpeed * 1.2f, false);
            return;
        }
        AnimatorHelp.SetSpeed(1f, false);
    }

    public void DisableWeapon()
    {
        weapon_col.enabled = false;
        weapon_col.GetComponent<WeaponCol>().ResetTriggers();
    }

    /// <summary>
    /// 攻击怪物
    /// </summary>
    public void AttackMonster(GameObject target, float multiplier = 1f)
    {
        // Crit chance rises by 0.1 when the hero has ability CachedString3414 and the target has
        // buff GetString200 active.
        float bonusChance = 0f;
        if (target.GetComponent<MonsterManager>() != null && SumAbilityBonus(StringTable.CachedString3414(), 0f) > 0f && target.GetComponent<MonsterManager>().monsterUnit.IsBuffActive(StringTable.GetString200()))
        {
            bonusChance = 0.1f;
        }
        float shieldValue = ScaleByForceBonus(heroUnit.ShieldValue);
        float growthRate = ScaleByForceBonus(heroUnit.GrowthRate);
        bool isCritical = RollCritical(bonusChance);
        // A non-zero town rate for CachedString3415 disables crits.
        isCritical = TownMng.Instance.GetParamRate(StringTable.CachedString3415()) == 0f ? isCritical : false;
        if (isCritical)
        {
            // Debug output for one hero id only; it does not change damage.
            if (heroID == StringTable.CachedString3416())
            {
                int stacks = target.GetComponent<MonsterManager>().monsterUnit.GetBuffOrNull(StringTable.GetString200())?.currentStacks ?? 0;
                Debug.Log(StringTable.CachedString3417() + SumAbilityBonus(StringTable.CachedString3414(), 0f).ToString());
                Debug.Log(StringTable.CachedString3418() + stacks.ToString());
                Debug.Log(StringTable.CachedString3417() + (1f + 0.95f * Mathf.Pow(stacks - 1, 0.85f)).ToString());
                Debug.Log(StringTable.CachedString3419() + (2f + SumAbilityBonus(StringTable.CachedString3414(), 0f) * (1f + 0.95f * Mathf.Pow(stacks - 1, 0.85f))).ToString());
            }
            // Crit multiplier = 2 + bonus * stackRate, where stackRate = 1 + 0.95 * (stacks -
            // 1)^0.85 when stacks are above 0. E.g. bonus 0.5 with 3 stacks: 2^0.85 ≈ 1.80,
            // stackRate ≈ 2.71, multiplier ≈ 3.36; a single stack gives stackRate 1.
            float stackRate = 1f;
            if (target.GetComponent<MonsterManager>().monsterUnit.GetBuffOrNull(StringTable.GetString200())?.currentStacks > 0)
            {
                stackRate = 1f + 0.95f * Mathf.Pow((target.GetComponent<MonsterManager>().monsterUnit.GetBuffOrNull(StringTable.GetString200())?.currentStacks ?? 0) - 1, 0.85f);
            }
            multiplier *= 2f + SumAbilityBonus(StringTable.CachedString3414(), 0f) * stackRate;
            // Crit age bonus: (age - 10) / 190, clamped to 0..1; age 105 gives 0.5, so damage ×
            // 1.5.
            if (TownMng.Instance.GetParamRate(StringTable.CachedString3420()) > 0f)
            {
                float ageBonus = Mathf.Clamp((heroUnit.age - 10f) / 190f * 1f, 0f, 1f);
                multiplier *= 1f + ageBonus;
            }
        }
        // Applies to every hit: (age - 10) / 90 * 0.3, clamped to 0..0.3; age 55 gives 0.15, so ×
        // 1.15.
        if (TownMng.Instance.GetParamRate(StringTable.CachedString1867()) > 0f)
        {
            float ageBonus = Mathf.Clamp((heroUnit.age - 10f) / 90f * MaxAgeBonus, 0f, MaxAgeBonus);
            if (ageBonus > MaxAgeBonus)
            {
                ageBonus = MaxAgeBonus;
            }
            multiplier *= 1f + ageBonus;
        }
        // Damage = stat GetString358 × multiplier. The target must have a MonsterManager;
        // heal-on-attack and after-attack debuffs follow on every call.
        target.GetComponent<MonsterManager>().TakeDamage(heroUnit.ComputeScaledStat(StringTable.GetString358()) * multiplier, gameObject, shieldValue, growthRate, transform.position, null, isCritical);
        HealOnAttack();
        ApplyDebuffsToTarget(target);
    }

    /// <summary>
    /// 传入道具方法，增加特效修改
    /// </summary>
    public void AddAbility(SpecialAbility ability)
    {
        heroUnit.abilityUnits.Add(ability);
        // For abilities whose stat_name isn't GetString114, a capped modifier of chance / 100 is
        // stored under id, or id + separator + sourceId when sourceId is set, so one ability from
        // two sources keeps two modifiers.
        if (ability.stat_name != StringTable.GetString114())
        {
            string storeId = string.IsNullOrEmpty(ability.sourceId) ? ability.id : ability.id + StringTable.CachedString3548() + ability.sourceId;
            heroUnit.AddCappedModifier(ability.stat_name, ability.chance / 100f, BuffSource.SpecialAbility, storeId);
        }
    }

    /// <summary>
    /// 移除特殊能力
    /// </summary>
    public void RemoveAbility(SpecialAbility ability)
    {
        // Matched by id and sourceId. The modifier removal uses the same key and chance / 100 as
        // AddAbility, so chance must be unchanged since it was added.
        SpecialAbility found = heroUnit.abilityUnits.Find(e => e.id == ability.id && e.sourceId == ability.sourceId);
        if (found != null)
        {
            if (ability.stat_name != StringTable.GetString114())
            {
                string storeId = string.IsNullOrEmpty(ability.sourceId) ? ability.id : ability.id + StringTable.CachedString3548() + ability.sourceId;
                heroUnit.RemoveExactModifier(ability.stat_name, ability.chance / 100f, BuffSource.SpecialAbility, storeId);
            }
            heroUnit.abilityUnits.Remove(found);
        }
    }

    public void ApplyDebuffsToTarget(GameObject applyto)
    {
        for (int index = 0; index < heroUnit.abilityUnits.Count; index++)
        {
            SpecialAbility ability = heroUnit.abilityUnits[index];
            // Only After_Attack abilities apply buffs on hit.
            if (ability.Kind == SpecialAbility.AbilityType.After_Attack)
            {
                if (string.IsNullOrEmpty(ability.id) || ability.chance <= 0)
                {
                    return;
                }
                if (applyto.GetComponent<MonsterManager>()?.monsterUnit.isDead ?? false) return;
                if (applyto.GetComponent<HeroManager>()?.heroUnit.isDead ?? false) return;
                var creatureManager = applyto?.GetComponent<CreatureManager>();
                if (creatureManager == null || creatureManager.buffManager == null) return;

                // totalValue = chance / 100 + stat CachedString3299, scaled down by the monster's
                // epitaph for this id: chance 80, stat 0.5 and epitaph 0.5 give 1.3 * 0.5 = 0.65.
                float totalValue = ability.chance / 100f + heroUnit.ComputeScaledStat(StringTable.CachedString3299());
                MonsterManager monsterManager = applyto.GetComponent<MonsterManager>();
                if (monsterManager != null)
                {
                    string effectKey = ability.id.ToLower();
                    if (monsterManager.monsterUnit.HasEpitaph(effectKey))
                    {
                        float reduceRate = monsterManager.monsterUnit.GetEpitaph(effectKey);
                        totalValue *= (1 - reduceRate);
                    }
                }

                // The whole part gives guaranteed applications and the fraction the chance of one
                // more: 1.3 applies one buff and a second 30% of the time.
                int integerPart = Mathf.FloorToInt(totalValue);
                float fractionalPart = totalValue - integerPart;
                bool buffApplied = false;

                for (int i = 0; i < integerPart; i++)
                {
                    var buff = Buff.CreateBuff(ability.id, StringTable.GetString197(), null, applyto, 1, this.gameObject);
                    if (buff != null)
                    {
                        creatureManager.buffManager.ApplyBuffDirect(buff);
                        buffApplied = true;
                    }

                    // Coin mark buffs get chance / 100 as their multiplier after being applied.
                    if (buff is CoinMarkBuff coinBuff)
                    {
                        coinBuff.coinMarkMult = ability.chance / 100f;
                    }
                }

                if (fractionalPart > 0 && UnityEngine.Random.value < fractionalPart)
                {
                    var buff = Buff.CreateBuff(ability.id, StringTable.GetString197(), null, applyto, 1, this.gameObject);
                    if (buff != null)
                    {
                        creatureManager.buffManager.ApplyBuffDirect(buff);
                        buffApplied = true;
                    }

                    if (buff is CoinMarkBuff coinBuff)
                    {
                        coinBuff.coinMarkMult = ability.chance / 100f;
                    }
                }

                // Once any buff lands on a monster, its epitaph for this id is removed, so the
                // reduction only softens hits until the first successful application.
                if (buffApplied && monsterManager != null)
                {
                    string effectKey = ability.id.ToLower();
                    if (monsterManager.monsterUnit.HasEpitaph(effectKey))
                    {
                        monsterManager.monsterUnit.RemoveMonsterEpitaph(effectKey);
                    }
                }
            }
        }
    }

    public void ExitWaitRegister()
    {
        // Leaving the wait removes the bubble, clears isWaitToRegister and returns the hero to
        // patrol.
        GetComponent<Collider>().excludeLayers = 256;   // 开启碰撞
        Destroy(registerFx);
        heroUnit.isWaitToRegister = false;
        fsm.ChangeState(NpcBehavior.patrol);
    }

    private void FlashOnHit()
    {
        // Raises the flash amount to 0.8 and, through Invoke, calls the method named by
        // CachedString3301 0.1 s later.
        spriteMaterial.SetFloat(StringTable.CachedString3300(), 0.8f);
        Invoke(StringTable.CachedString3301(), 0.1f);
    }

    public void ApplyKnockback(Vector3 attackPos, float value, float knockX, float knockY)//受击击退
    {
        // value scales both components: ReceiveDamage uses 0.25 for fully absorbed hits and 1
        // otherwise.
        SetKnockback(knockX * value, knockY * value, attackPos);
    }

    void FIXKnockbackDeal()
    {
        // In FixedUpdate Time.deltaTime is the fixed step, so each step moves 15 * step of the way
        // to zero; below magnitude 0.1 it snaps to zero, letting movement code write velocity
        // again.
        if (knockbackVelocity.magnitude > 0.1f)
        {
            knockbackVelocity = Vector3.Lerp(knockbackVelocity, Vector3.zero, knockSpeed * Time.deltaTime);
        }
        else
        {
            knockbackVelocity = Vector3.zero;
        }
    }

    void FIXElasticKnockbackDeal()
    {
        Rigidbody rigidbody = GetComponent<Rigidbody>();
        if (rigidbody != null)
        {
            Vector3 v = rigidbody.velocity;
            // The whole remaining knockback is added every step, so the total push is the sum of
            // the decaying values; z is dropped.
            Vector3 newV = v + new Vector3(knockbackVelocity.x, knockbackVelocity.y, 0);
            rigidbody.velocity = newV;
        }
    }

    public void SetEmoji(GameObject obj)
    {
        // Keeps one bubble per hero: the old one is destroyed before the new one is spawned under
        // bubbleAnchor.
        if (emoji != null)
        {
            Destroy(emoji);
        }
        emoji = FXController.Instance.SpawnUnderParent(obj, bubbleAnchor);
    }

    /// <summary>
    /// 存满金币时回去休息
    /// </summary>
    public void CheckCoinStorage()
    {
        // Full once coin reaches ProductionRate; only Training mode sends the hero to sleep with
        // the storage bubble, while the log runs in any mode.
        if (heroUnit.coin >= heroUnit.ProductionRate && !heroUnit.isInAltar && !heroUnit.isWaitToRegister)
        {
            if (TownMng.Instance.game_mode == GameMode.Training)
            {
                fsm.ChangeState(NpcBehavior.sleep);
                SetEmoji(FXController.Instance.fx_emoji_storage);
            }
            Debug.Log(StringTable.CachedString3476());
        }
    }

    void TickRageTimer()
    {
        rageTickTimer += Time.deltaTime;
        if (rageTickTimer >= RageTickInterval)
        {
            rageTickTimer = 0;
            TickRageSet();
        }
    }

    void TickRageSet()
    {
        // A non-zero town rate for CachedString3292 blocks passive rage here and in
        // AccumulateRageNearby.
        if (TownMng.Instance.GetParamRate(StringTable.CachedString3292()) != 0) { return; }
        if (!heroUnit.isDead && !heroUnit.isInAltar && !heroUnit.isChild && !heroUnit.isInHouse && heroUnit.rage_count < heroUnit.rage_count_max)
        {
            // Gain per second = bonus(CachedString3293) * 100 * (1 + bonus(CachedString3294));
            // e.g. 0.05 and 0.2 give 6. Only heroes below rage_count_max that are alive, adult and
            // outside the altar and houses gain.
            float baseIncrease = SumAbilityBonus(StringTable.CachedString3293(), 0f) * 100 * SumAbilityBonus(StringTable.CachedString3294(), 1f);
            if (baseIncrease > 0)
            {
                heroUnit.rage_count += baseIncrease;
            }
        }
    }

    void TickRageBuff()
    {
        // At or above max, a rage buff is applied and the count reset, but only if the buff could
        // be created.
        if (heroUnit.rage_count >= heroUnit.rage_count_max)
        {
            var rageBuff = Buff.CreateBuff(StringTable.GetString205(), StringTable.GetString197(), null, null, 10, null);
            if (rageBuff != null)
            {
                buffManager.ApplyBuffDirect(rageBuff);
                heroUnit.rage_count = 0;
            }
        }
        // While the rage buff is active and the hero is alive and off the altar, highlight stays
        // on and the colour pulses every frame.
        if (heroUnit.IsBuffActive(StringTable.GetString205()) && !heroUnit.isInAltar && !heroUnit.isDead)
        {
            spriteMaterial.SetFloat(StringTable.GetString363(), 1);
            PulseRageColor();
        }
    }

    public float SumAbilityBonus(string _identifier, float defaultValue)
    {
        // Returns defaultValue plus chance / 100 of every ability with this id: default 1 with
        // chances 20 and 10 gives 1.3. Default 0 yields an additive bonus, default 1 a multiplier.
        float total = defaultValue;

        for (int i = 0; i < heroUnit.abilityUnits.Count; i++)
        {
            var ability = heroUnit.abilityUnits[i];
            if (ability.id == _identifier)
            {
                total += ability.chance / 100f;
            }
        }
        return total;
    }

    IEnumerator HighlightFlashRoutine()
    {
        // Yellow tint fades in over 0.2 s, holds 0.1 s and fades out over 0.2 s, then the
        // highlight is cleared; fades follow frame time, and final values are set explicitly after
        // each loop.
        TweenHelper.RewindAndPlayTween(transform.Find(StringTable.CachedString3256()).gameObject, StringTable.CachedString3257());
        Color color = Color.yellow;
        spriteMaterial.SetFloat(StringTable.GetString363(), 1);
        float ContiTime = 0.2f, ContiCount = 0;
        while (ContiCount < ContiTime)
        {
            ContiCount += Time.deltaTime;
            float alpha = Mathf.Lerp(0, 1, ContiCount / ContiTime);
            color.a = alpha;
            spriteMaterial.SetColor(StringTable.GetString364(), color);
            yield return null;
        }
        color.a = 1;
        spriteMaterial.SetColor(StringTable.GetString364(), color);
        yield return new WaitForSeconds(0.1f);
        ContiCount = 0;
        while (ContiCount < ContiTime)
        {
            ContiCount += Time.deltaTime;
            float alpha = Mathf.Lerp(1, 0, ContiCount / ContiTime);
            color.a = alpha;
            spriteMaterial.SetColor(StringTable.GetString364(), color);
            yield return null;
        }
        spriteMaterial.SetFloat(StringTable.GetString363(), 0);
        color.a = 0;
        spriteMaterial.SetColor(StringTable.GetString364(), color);
    }

    public void StartHighlightFlash()
    {
        StartCoroutine(HighlightFlashRoutine());
    }

    /// <summary>
    /// 缴税
    /// </summary>
    public void DepositCoin()
    {
        // Moves all carried coin into the building's tax; without a building or buildingUnit it
        // only logs and the coin stays with the hero.
        if (AssignedBuilding == null)
        {
            Debug.Log(StringTable.CachedString1849() + gameObject.name + StringTable.CachedString3576());
            return;
        }
        if (AssignedBuilding.buildingUnit == null)
        {
            Debug.Log(StringTable.CachedString1849() + gameObject.name + StringTable.CachedString3577());
            return;
        }
        AssignedBuilding.buildingUnit.tax += heroUnit.coin;
        heroUnit.coin = 0;
    }

    /// <summary>
    /// 进入工作的房子
    /// </summary>
    public void EnterHouse()
    {
        // Without a building the hero falls back to patrol.
        if (AssignedBuilding == null)
        {
            Debug.Log(StringTable.CachedString1849() + gameObject.name + StringTable.CachedString3317());
            if (fsm != null)
            {
                fsm.ChangeState(NpcBehavior.patrol);
            }
            return;
        }

        // Coin is deposited before entering; the hero moves to the building's x at z 50, stops,
        // and registers as an occupant.
        DepositCoin();
        heroUnit.isInHouse = true;
        transform.position = new Vector3(AssignedBuilding.transform.position.x, transform.position.y, 50);
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        AssignedBuilding.RegisterOccupant(heroUnit);
        GetComponent<Collider>().excludeLayers = 768;
    }

    /// <summary>
    /// 英雄进入酒馆的座位
    /// </summary>
    public void SitInDecorateBar(DecorateBar bar)
    {
        if (bar == null)
        {
            Debug.LogError(StringTable.CachedString3342());
            return;
        }
        // bar.DataLabel must parse as an integer capacity; a full bar, or a heroic spirit, gets a
        // message and the hero stays out.
        if (!int.TryParse(bar.DataLabel, out int capacity))
        {
            Debug.LogError(StringTable.CachedString3343() + bar.DataLabel);
            return;
        }
        if (bar.Residents.Count >= capacity)
        {
            UIController.Instance.ShowMessage(MainController.Instance.i18N_Controller.GetText(StringTable.CachedString3344(), null), StringTable.GetString154(), null, 0f);
            return;
        }
        if (heroUnit.isHeroicSpirit)
        {
            UIController.Instance.ShowMessage(MainController.Instance.i18N_Controller.GetText(StringTable.CachedString3345(), null), StringTable.GetString154(), null, 0f);
            return;
        }
        // The hero is queued for registration at its building, parked 70 below the altar at z 50,
        // made kinematic and put to sleep before the bar is notified.
        if (AssignedBuilding != null)
        {
            AssignedBuilding.QueueHeroRegistration(heroUnit);
        }
        transform.position = new Vector3(TownMng.Instance.altar.transform.position.x, TownMng.Instance.altar.transform.position.y - 70, 50);
        heroUnit.isInBar = true;
        rd.isKinematic = true;
        fsm.ChangeState(NpcBehavior.sleep);
        //确保游戏物体没有线性速度
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        bar.OnBarEnterNotify(gameObject);
        GetComponent<Collider>().excludeLayers = 768;
        PnHeroManager.Instance.RefreshHeroList();
    }

    public void RestoreInBar()
    {
        // Same placement and state as SitInDecorateBar, without the capacity checks, building
        // queue, bar notification or hero list refresh.
        heroUnit.isInBar = true;
        transform.position = new Vector3(TownMng.Instance.altar.transform.position.x, TownMng.Instance.altar.transform.position.y - 70, 50);
        rd.isKinematic = true;
        fsm.ChangeState(NpcBehavior.sleep);
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<Collider>().excludeLayers = 768;
    }

    /// <summary>
    /// 离开房子
    /// </summary>
    /// <param name="force">是否不等待收税且不切换状态</param>
    /// <param name="forceDrop">是否变成抛出去的方式</param>
    public bool LeaveHouse(bool force = false, bool forceDrop = false)
    {
        // Without a building the hero is marked out of the house and false is returned, without
        // moving it.
        if (AssignedBuilding == null)
        {
            Debug.LogError(StringTable.CachedString1849() + gameObject.name + StringTable.CachedString3348());
            heroUnit.isInHouse = false;
            return false;
        }
        // Unless force is set, the hero stays inside while the building waits for tax, and false
        // is returned.
        if (AssignedBuilding.buildingUnit != null && AssignedBuilding.buildingUnit.needWaitingForTakeTax && !force)
        {
            return false;
        }
        heroUnit.isInHouse = false;
        transform.position = new Vector3(AssignedBuilding.transform.position.x, transform.position.y, 0 + UnityEngine.Random.Range(-0.1f, 0.1f));

        // force also keeps the current FSM state; the build state is never switched to patrol
        // here.
        if (fsm.currentState != fsm.states[NpcBehavior.build] && !force)
        {
            fsm.ChangeState(NpcBehavior.patrol);
        }
        AssignedBuilding.RemoveOccupant(heroUnit);
        GetComponent<Collider>().enabled = true;
        if (forceDrop)
        {
            // Same impulse as ReturnToBarSpot: upward, with -1 or 0 on x.
            GetComponent<Rigidbody>().AddForce(new Vector3(UnityEngine.Random.Range(-1, 1), 1, 0) * 10000 * 16, ForceMode.Impulse);
        }
        return true;
    }

    /// <summary>
    /// 显示等待登记的气泡
    /// </summary>
    public void ShowRegisterBubble()
    {
        // The bubble is spawned only while registerFx is null, so repeated calls don't stack
        // bubbles.
        GetComponent<Collider>().excludeLayers = 768;
        if (registerFx == null)
        {
            registerFx = FXController.Instance.SpawnUnderParent(FXController.Instance.fx_wait_to_register, bubbleAnchor);
        }
    }

    public void EnsureIdleAnim()
    {
        if (AnimatorHelp.GetCurrentStateName() != StringTable.CachedString3321())
        {
            AnimatorHelp.Play(StringTable.CachedString3321());
        }
    }

    /// <summary>
    /// 点击治疗
    /// </summary>
    public void ClickHeal()
    {
        // The click is counted even when no heal follows. Tree healing or the 0.1 s cooldown
        // blocks it; otherwise hp gains 25, clamped to the cap.
        SteamAchievementMng.Instance.CountHealClicks();
        if (autoTreeHeal || healClickCooldown > 0) { return; }
        heroUnit.hp += 25;

        if (heroUnit.hp > heroUnit.ComputeScaledStat(StringTable.StringAt761()))
        {
            heroUnit.hp = heroUnit.ComputeScaledStat(StringTable.StringAt761());
        }
        FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_heal, transform, 15);
        healClickCooldown = 0.1f;
    }

    public void FaceTarget(Transform other)
    {
        // Flips the root SpriteRenderer, whereas formation and rage code scale the body child.
        if (other.position.x < transform.position.x)
        {
            GetComponent<SpriteRenderer>().flipX = true;
            return;
        }
        GetComponent<SpriteRenderer>().flipX = false;
    }

    public void ShowHammerSprite()
    {
        weapon_sprite.SetActive(false);
        hammer_sprite.SetActive(true);
    }

    public void ShowWeaponSprite()
    {
        weapon_sprite.SetActive(true);
        hammer_sprite.SetActive(false);
    }

    /// <summary>
    /// 死亡，生成墓碑
    /// </summary>
    public void Die()
    {
        // wasInHouse is read before the building removal so the tomb of a hero that died in a
        // house can be shifted 50 lower on z.
        bool wasInHouse = false;
        if (heroUnit.isInAltar && TownMng.Instance != null && TownMng.Instance.altar != null)
        {
            AltarController altarController = TownMng.Instance.altar.GetComponent<AltarController>();
            if (altarController != null)
            {
                altarController.TakeHeroOffAltar(gameObject);
            }
        }
        if (AssignedBuilding != null)
        {
            wasInHouse = heroUnit.isInHouse;
            AssignedBuilding.RemoveOccupant(heroUnit);
            AssignedBuilding.EvictHeroResident(heroUnit);
        }
        // The activity event entry CachedString3359 must exist in eventDict.
        ActivityEventManager.Instance.eventDict[StringTable.CachedString3359()].bury_hero_count++;
        TownMng.Instance.townData.bury_hero_count++;
        MainController.Instance.teamManager.LeaveTeam(gameObject, heroUnit.teamId, true);
        TownMng.Instance.UnregisterUnit2(gameObject);
        TownMng.Instance.heros.Remove(gameObject);
        TownMng.Instance.heroicSpirits.Remove(gameObject);
        FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_monster_born, gameObject.transform, 0f);
        // Only non-spirit heroes leave a tomb; it carries the hero's gold, starts at the hero's
        // position and is launched upward.
        if (!heroUnit.isHeroicSpirit)
        {
            GameObject tomb = Instantiate(Resources.Load<GameObject>(StringTable.CachedString3360()), MainController.Instance.GameScene.transform.Find(StringTable.StringAt762()).transform);
            tomb.GetComponent<Tomb>().SetHeroGold(heroUnit);
            tomb.transform.position = transform.position;
            if (wasInHouse)
            {
                tomb.transform.position -= new Vector3(0, 0, 50);
            }
            tomb.GetComponent<Rigidbody>().AddForce(new Vector3(0, 1, 0) * 10000 * 16, ForceMode.Impulse);
            TownMng.Instance.tombs.Add(tomb);
            SteamAchievementMng.Instance.CheckBuriedHeroes();
        }
        PnHeroManager.Instance.RefreshHeroList();
        // The hero object is destroyed last, after all lists and UI are updated.
        Destroy(gameObject);
    }

    /// <summary>
    /// 移除英雄
    /// </summary>
    public virtual void RemoveHero()
    {
        // Like Die without altar removal, counters or tomb; it also closes the info panel when
        // that panel shows this hero.
        if (AssignedBuilding != null)
        {
            AssignedBuilding.EvictHeroResident(heroUnit);
        }
        MainController.Instance.teamManager.LeaveTeam(gameObject, heroUnit.teamId, true);
        TownMng.Instance.UnregisterUnit2(gameObject);
        TownMng.Instance.heros.Remove(gameObject);
        if (UIController.Instance?.pnHeroInfo != null)
        {
            PnHeroInfo info = UIController.Instance.pnHeroInfo.GetComponent<PnHeroInfo>();
            if (info != null && info.cur_hero == this)
            {
                info.ClosePanel();
            }
        }
        PnHeroManager.Instance.RefreshHeroList();
        Destroy(gameObject);
    }

    /// <summary>
    /// 被选中
    /// </summary>
    public void OnSelected()
    {
        // Camera focus is read before the panel opens; FocusCamera runs only if the camera already
        // followed this hero. Selecting also tries a click heal.
        bool isCameraTarget = MainController.Instance.sceneCamera.target == gameObject;
        UIController.Instance.OpenHeroInfo();
        UIController.Instance.pnHeroInfo.GetComponent<PnHeroInfo>().ShowHeroInfo(this);
        if (isCameraTarget)
        {
            FocusCamera();
        }
        TweenHelper.RewindAndPlayTween(transform.Find(StringTable.CachedString3256()).gameObject, StringTable.CachedString3257());
        ClickHeal();
    }

    public void OnEmpty()
    {
    }

    public void FocusCamera()
    {
        TweenHelper.RewindAndPlayTween(transform.Find(StringTable.CachedString3256()).gameObject, StringTable.CachedString3257());
        MainController.Instance.sceneCamera.FocusOn(gameObject, 150f);
    }

    public void ClearCameraFocus()
    {
        MainController.Instance.sceneCamera.ClearFocus();
    }

    /// <summary>
    /// 左键按下刷新时刻
    /// </summary>
    public void BeginMouseHold(bool isPortrait = false)
    {
        // Only one press time is finite at a time, so Update applies the delay that matches where
        // the press began.
        if (isPortrait)
        {
            mousePortraitDownTime = Time.time;
            mouseDownTime = float.PositiveInfinity;
        }
        else
        {
            mouseDownTime = Time.time;
            mousePortraitDownTime = float.PositiveInfinity;
        }
        // lastMousePos starts at the press point, so the first held frame's delta is measured from
        // there.
        isMouseDown = true;
        lastMousePos = MainController.Instance.playerController.mousePosition;
    }

    /// <summary>
    /// 松手抛出英雄
    /// </summary>
    public void ReleaseThrow(bool unused = false)
    {
        // thrown records whether a grab actually started; the resets below run for plain clicks
        // too.
        bool thrown = isGrab;
        isGrab = false;
        isMouseDown = false;
        mouseDownTime = float.PositiveInfinity;
        mousePortraitDownTime = float.PositiveInfinity;
        TownMng.Instance.ClearBuildingArrows();
        // A target team guid that no longer resolves to a hero is cleared to GetString114.
        if (TownMng.Instance.GetHeroById(heroUnit.targetTeamHeroGuid) == null)
        {
            heroUnit.targetTeamHeroGuid = StringTable.GetString114();
        }
        if (!thrown)
        {
            return;     // a click that grabbed nothing throws nothing
        }

        // Landing will stamp grabLandingTime; velocity = last frame's mouse delta × throwForce,
        // with gravity on.
        awaitingLanding = true;
        rd.useGravity = true;
        Debug.Log(StringTable.CachedString3327() + throwForceDir.ToString());
        rd.velocity = throwForceDir * throwForce;
        GetComponent<CapsuleCollider>().excludeLayers = 256;
    }

    /// <summary>
    /// 加入目标英雄的队伍
    /// </summary>
    public void JoinTeam()
    {
        // The hero at targetTeamHeroGuid must exist. A hero with teamId -1 gets a new team first;
        // a full team shows a message and nothing joins.
        GameObject teamHero = TownMng.Instance.GetHeroById(heroUnit.targetTeamHeroGuid).gameObject;
        Debug.Log(StringTable.CachedString3437() + gameObject.name + StringTable.CachedString3438() + teamHero.name + StringTable.CachedString3439());
        if (teamHero.GetComponent<HeroManager>().heroUnit.teamId == -1)
        {
            MainController.Instance.teamManager.CreateTeam(teamHero);
        }
        if (!MainController.Instance.teamManager.CanJoinTeam(teamHero.GetComponent<HeroManager>().heroUnit.teamId))
        {
            UIController.Instance.ShowMessage(MainController.Instance.i18N_Controller.GetText(StringTable.CachedString3440(), null), StringTable.GetString154(), null, 0f);
            return;
        }
        MainController.Instance.teamManager.JoinTeam(gameObject, teamHero.GetComponent<HeroManager>().heroUnit.teamId);
        MainController.Instance.teamManager.RefreshTeamView(teamHero.GetComponent<HeroManager>().heroUnit.teamId);
    }

    public void PlayTeamUpGlow()
    {
        Debug.Log(StringTable.CachedString3349());
        FXController.Instance.SpawnUnderParent(FXController.Instance.fx_teamup, bubbleAnchor);
    }

    public void PlayDisteamUpBurst()
    {
        Debug.Log(StringTable.CachedString3606());
        FXController.Instance.SpawnUnderParent(FXController.Instance.fx_disteamup, bubbleAnchor);
    }

    /// <summary>
    /// 英雄被抓住时跟随鼠标
    /// </summary>
    void FollowMouseWhileHeld()
    {
        isGround = false;
        // Grab is entered only when not already current, so the state is not restarted every
        // frame.
        if (fsm.currentState != fsm.states[NpcBehavior.grab])
        {
            fsm.ChangeState(NpcBehavior.grab);
        }
        GetComponent<CapsuleCollider>().excludeLayers = 768;
        float halfHeight = ((ISpriteHeight)this).SpriteHeight / 2f;
        // Mouse y is clamped to ground y + half the sprite height and written back, so
        // throwForceDir also sees the clamped value. With ground 0, halfHeight 20 and mouse y 10,
        // y becomes 20 and the hero sits at 20 - 20 + 5 = 5.
        if (MainController.Instance.playerController.mousePosition.y < MainController.Instance.GameScene.transform.Find(StringTable.StringAt1067()).position.y + halfHeight)
        {
            MainController.Instance.playerController.mousePosition.y = MainController.Instance.GameScene.transform.Find(StringTable.StringAt1067()).position.y + halfHeight;
        }
        transform.position = new Vector3(MainController.Instance.playerController.mousePosition.x, MainController.Instance.playerController.mousePosition.y - halfHeight + 5f, transform.position.z);
        MainController.Instance.playerController.GrabGobj = gameObject;
    }

    public void ShowHighlight()
    {
        spriteMaterial.SetFloat(StringTable.GetString363(), 1);
    }

    public void ClearHighlight()
    {
        spriteMaterial.SetFloat(StringTable.GetString363(), 0);
    }

    public void ShowColorTint()
    {
        spriteMaterial.SetFloat(StringTable.GetString363(), 1);
        spriteMaterial.SetColor(StringTable.GetString364(), new Color(0.55f, 0.3f, 1f, 1f));
    }

    public void ResetSpriteColor()
    {
        spriteMaterial.SetFloat(StringTable.GetString363(), 0);
        spriteMaterial.SetColor(StringTable.GetString364(), new Color(1, 1, 1, 1));
    }

    public void ShowFrostTint()
    {
        spriteMaterial.SetFloat(StringTable.CachedString3352(), 0.12f);
        spriteMaterial.SetColor(StringTable.CachedString3353(), new Color(0.49f, 0.782f, 1f, 1));
        spriteMaterial.SetFloat(StringTable.CachedString3354(), 0.576f);
        spriteMaterial.SetFloat(StringTable.CachedString3355(), 0.849f);
    }

    public void UpdateReproduction()
    {
        if (heroUnit.celibacy_period)
        {
            reproduction_recover_time += Time.fixedDeltaTime * reproduction_recover_speed;
            if (reproduction_recover_time >= reproduction_recover_max)
            {
                heroUnit.celibacy_period = false;
                reproduction_recover_time = 0;
            }
        }
    }

    void TickAge()
    {
        // One year per game day; born_time is reset to now rather than advanced, so time past the
        // day boundary is dropped.
        if (GameTime.CurrentTime - heroUnit.born_time >= GameTime.SecondsPerGameDay) // 如果当前时间-出生时间大于一天，年龄+1，重置出生时间
        {
            heroUnit.age++;
            SteamAchievementMng.Instance.CheckHeroAge(heroUnit.age);
            heroUnit.born_time = GameTime.CurrentTime;
        }
        // Children start at age 4 in InitializeHero, so they grow up after one game day.
        if (heroUnit.age >= 5 && heroUnit.isChild)  // 年龄大于等于5且为孩子时长大
        {
            heroUnit.isChild = false;
            GetComponent<Collider>().excludeLayers = 256;
            Debug.Log(gameObject.name + StringTable.CachedString3603());
            fsm.ChangeState(NpcBehavior.patrol);
        }
    }

    public void UpdateHeroicSpiritTimer()
    {
        if (heroUnit.isHeroicSpirit)
        {
            // The countdown calls Die once it reaches 0.
            if (heroUnit.heroicSpirit_time <= 0)
            {
                heroUnit.heroicSpirit_time = 0;
                Die();
            }
            heroUnit.heroicSpirit_time -= Time.deltaTime;
        }
    }

    void ResetIfFallen()
    {
        // Called from SetHeroUnit: a local y below -20 is moved up to 100, keeping x and z.
        if (transform.localPosition.y < -20f)
        {
            transform.localPosition = new Vector3(transform.localPosition.x, 100f, transform.localPosition.z);
        }
    }

    /// <summary>
    /// 增加怒气，并按能力分给附近的英雄
    /// </summary>
    public void AccumulateRageNearby()
    {
        if (TownMng.Instance.GetParamRate(StringTable.CachedString3292()) != 0) { return; }
        // amount = 5 * (1 + two ability bonuses) * (1 + town rate); bonuses 0.2 and 0.1 with rate
        // 0 give 6.5.
        float amount = 5f * (SumAbilityBonus(StringTable.CachedString3294(), 0f) + SumAbilityBonus(StringTable.CachedString3374(), 0f) + 1f) * (1f + TownMng.Instance.GetParamRate(StringTable.StringAt1059()));

        // With a share multiplier above 1 (1 + bonus CachedString3375), this hero and each other
        // living hero within 200 units that is not on the altar, a child or in a house gain amount
        // * multiplier; otherwise only this hero gains amount. No cap is applied here.
        float amountRate = SumAbilityBonus(StringTable.CachedString3375(), 1f);
        if (amountRate > 1)
        {
            float reloadAmount = amount * amountRate;
            heroUnit.rage_count += reloadAmount;

            float boundaryDis = 200;
            foreach (GameObject target in TownMng.Instance.heros)
            {
                if (target == null || target == this.gameObject)
                {
                    continue;
                }

                HeroManager heroMng = target.GetComponent<HeroManager>();
                if (heroMng == null || heroMng.heroUnit.isDead || heroMng.heroUnit.isInAltar || heroMng.heroUnit.isChild ||
                    heroMng.heroUnit.isInHouse || Vector3.Distance(transform.position, target.transform.position) > boundaryDis)
                {
                    continue;
                }

                heroMng.heroUnit.rage_count += reloadAmount;
            }
        }
        else
        {
            heroUnit.rage_count += amount;
        }
    }

    public void PulseRageColor()
    {
        // blinkRate 1 gives one-second fades, alternating red to amber and amber to red.
        blinkProgress += Time.deltaTime * blinkRate;
        if (blinkProgress >= 1)
        {
            blinkProgress = 0;
            pulseFromRed = !pulseFromRed;
        }

        Color color;
        if (pulseFromRed)
        {
            color = Color.Lerp(ColorPalette.VividRed, ColorPalette.AmberOrange, blinkProgress);
        }
        else
        {
            color = Color.Lerp(ColorPalette.AmberOrange, ColorPalette.VividRed, blinkProgress);
        }
        spriteMaterial.SetColor(StringTable.GetString364(), color);
    }

    /// <summary>
    /// 重启行为树
    /// </summary>
    public void RefreshBehaviorTree()
    {
        // Toggling enabled restarts an enabled tree; a disabled one stays off. The rest plays an
        // animation and logs which case applies.
        BehaviorTree tree = GetComponent<BehaviorTree>();
        if (tree != null && tree.enabled)
        {
            tree.enabled = false;
            tree.enabled = true;
            Debug.Log(StringTable.CachedString2625() + gameObject.name + StringTable.CachedString3382());
        }
        AnimatorHelp.Play(StringTable.CachedString1930());
        if (heroUnit.stamina <= 0f)
        {
            Debug.Log(StringTable.CachedString2625() + gameObject.name + StringTable.CachedString3383());
            return;
        }
        if (AssignedBuilding != null)
        {
            Debug.Log(StringTable.CachedString2625() + gameObject.name + StringTable.CachedString3384());
            return;
        }
        Debug.Log(StringTable.CachedString2625() + gameObject.name + StringTable.CachedString3385());
    }

    void HealOnAttack()
    {
        // Heal = stat GetString358 * bonus CachedString3485: stat 40 with bonus 0.1 heals 4.
        if (heroUnit.abilityUnits.Count == 0) { return; }
        float value = 0f;
        float rate = SumAbilityBonus(StringTable.CachedString3485(), 0f);
        if (rate <= 0) { return; }
        value = heroUnit.ComputeScaledStat(StringTable.GetString358()) * rate;
        heroUnit.hp += value;
        DamageTextManager.ShowDamageText(value, transform.Find(StringTable.CachedString3264()), StringTable.GetString158(), false);
    }

    public void RefreshTreeHeal()
    {
        // Mirrors TownMng.treeHeal_is_active.
        if (!TownMng.Instance.treeHeal_is_active)
        {
            autoTreeHeal = false;
            return;
        }
        autoTreeHeal = true;
    }

    public void DisableTreeHeal()
    {
        autoTreeHeal = false;
    }

    public void SetHeroUnit(HeroUnit hu)
    {
        // Negative hp is raised to 0 before use. fsm and buffManager must already be set, since
        // RestoreState and AssignOwner use them.
        if (hu.hp < 0)
        {
            hu.hp = 0;
        }
        this.heroUnit = hu;
        guid = this.heroUnit.guid;
        this.heroUnit.RefreshBlessings();
        RestoreState();
        buffManager.AssignOwner(heroUnit);
        ResetIfFallen();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="_heroid">从初始化那边传过来的英雄ID</param>
    /// <param name="ischild">是否为孩子</param>
    public void InitializeHero(string _heroid, bool ischild = false, bool whetheRebirth = false, string createMethod = "N")
    {
        heroUnit = new HeroUnit();
        heroUnit.SetupWithDefaultName(_heroid, whetheRebirth, createMethod);

        // A guid is generated only if setup left it empty.
        if (string.IsNullOrEmpty(heroUnit.guid))
        {
            heroUnit.guid = System.Guid.NewGuid().ToString();
        }

        guid = this.heroUnit.guid; // 从heroUnit同步到类级别的guid
        AnimatorHelp = ComponentExtensions.GetOrAddComponent<AnimatorUtil>(this.gameObject);   // 添加動畫工具
        AnimatorHelp.animator = GetComponent<Animator>();
        heroUnit.isChild = ischild;

        fsm = GetComponent<FSM>();
        fsm.Init();
        RestoreState();
        // Sprite height is measured only if not already set on the prefab.
        if (((ISpriteHeight)this).SpriteHeight == 0)
        {
            ((ISpriteHeight)this).SpriteHeight = transform.Find(StringTable.CachedString3256()).GetComponent<SpriteRenderer>().bounds.size.y;
        }
        rd = GetComponent<Rigidbody>();
        this.spriteMaterial = transform.Find(StringTable.CachedString3256()).GetComponent<SpriteRenderer>().material; // 获取人物身体上材质
        //如果是孩子
        if (heroUnit.isChild)
        {
            // Age and born_time are set here on every call, 4 for a child and 10 otherwise,
            // overriding whatever setup assigned.
            heroUnit.born_time = GameTime.CurrentTime;
            heroUnit.age = 4;
        }
        else/// 否则，出生时间为当前时间，年龄为10岁
        {
            heroUnit.born_time = GameTime.CurrentTime;
            heroUnit.age = 10;
        }
        buffManager = GetComponent<BuffManager>();         // 获取buff管理器
        if (buffManager == null)                           // 如果没有buff管理器，就去生成一个
        {
            buffManager = gameObject.AddComponent<BuffManager>();
        }
        buffManager.AssignOwner(heroUnit);

        knockbackMass = rd.mass;
    }

    /// <summary>
    /// 根据英雄数据恢复状态
    /// </summary>
    void RestoreState()
    {
        // Flag priority: child, dead, waiting to register (unless on the altar), in a house, on
        // the altar, else patrol; the first match wins.
        if (heroUnit.isChild)
        {
            Debug.Log(gameObject.name + StringTable.CachedString3536());
            fsm.ChangeState(NpcBehavior.child);
            return;
        }
        if (heroUnit.isDead)
        {
            Debug.Log(gameObject.name + StringTable.CachedString3537());
            fsm.ChangeState(NpcBehavior.heal);
            return;
        }
        if (heroUnit.isWaitToRegister && !heroUnit.isInAltar)
        {
            Debug.Log(gameObject.name + StringTable.CachedString3538());
            fsm.ChangeState(NpcBehavior.WaitToRegister);
            return;
        }
        if (heroUnit.isInHouse)
        {
            Debug.Log(gameObject.name + StringTable.CachedString3539());
            fsm.ChangeState(NpcBehavior.sleep);
            // In a house: sleep first, then EnterHouse repeats the deposit, placement and occupant
            // registration.
            EnterHouse();
            return;
        }
        if (heroUnit.isInAltar)
        {
            Debug.Log(gameObject.name + StringTable.CachedString3540());
            // On the altar the hero enters ritual and is added back to the altar.
            fsm.ChangeState(NpcBehavior.ritual);
            TownMng.Instance.altar.GetComponent<AltarController>().AddHero(gameObject);
            return;
        }
        fsm.ChangeState(NpcBehavior.patrol);
    }
}
