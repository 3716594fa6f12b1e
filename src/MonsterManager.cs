/*
 * Runs one monster in the town scene. It sets up stats and helper components, takes and deals
 * damage, reacts to being grabbed and thrown by the player, and pays out coins, experience and
 * items when it dies. InitializeMonster must run before the combat, rage or drop methods, because
 * they read monsterUnit, buffManager, AnimatorHelp and spriteMaterial. Damage goes through
 * TakeDamage: shield absorption, retargeting, knockback, HP loss and, at zero HP, a death
 * animation. That animation's end callback calls DropRewards and, for most kinds, DestroySelf.
 * Knockback is stored in knockbackVelocity, decayed and added to the rigidbody every physics step,
 * while the grab state pins the transform to the mouse in LateUpdate.
 */
using System;
using OPS.Obfuscator.Attribute;
using Strings;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// buffManager is used here without being declared in this class, so it comes from CreatureManager.
/// </summary>
[NotObfuscatedCause("Class: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
[NotObfuscatedCause("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[NotObfuscatedCause("Namespace: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
[NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
[NotObfuscatedCause("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class MonsterManager : CreatureManager, ISpriteHeight
{
    /// <summary>
    /// Key passed to InitFromTables, SpawnMonster, RecordMonsterKill and the boss achievement
    /// calls, so it must match the table entries.
    /// </summary>
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public string monsterID;

    [NotObfuscatedCause(
        "Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public Transform rageAnchor;

    /// <summary>
    /// The theif and fox kinds are handled apart: they get the isVulnerable animator flag while
    /// grabbed, and they are not destroyed when their death animation ends.
    /// </summary>
    [NotObfuscatedCause(
        "Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public MonsterKind monsterType;
    /// <summary>
    /// Holds every stat and status flag read here. It is replaced by InitializeMonster and by
    /// RestoreFromSave.
    /// </summary>
    [NotObfuscatedCause(
        "Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public MonsterUnit monsterUnit;

    /// <summary>
    /// While true, LateUpdate pins the monster to the mouse and collisions with heroes, monsters or
    /// buildings cause no damage.
    /// </summary>
    [NotObfuscatedCause(
        "Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public bool isGrab;

    /// <summary>
    /// Start overwrites any inspector value with this object's own Rigidbody.
    /// </summary>
    [NotObfuscatedCause(
        "Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public Rigidbody rb;

    /// <summary>
    /// Refreshed every grabbed LateUpdate, so ThrowGrabbedMonster's mouse delta spans only the
    /// movement since the last frame.
    /// </summary>
    private Vector3 lastMousePosition;
    [NotObfuscatedCause(
        "Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public float throwForce = 0.01f;
    /// <summary>
    /// Marks a monster the player is holding before buying it. Like isGrab, it blocks collision
    /// damage.
    /// </summary>
    [NotObfuscatedCause(
        "Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public bool isPurchase;

    /// <summary>
    /// Current attack target, switched by TakeDamage when something hits this monster.
    /// </summary>
    [NotObfuscatedCause(
        "Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject target;

    [NotObfuscatedCause(
        "Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public MonsterFSM fsm;
    /// <summary>
    /// All of these aliases return the same fsm field. Assigning fsm changes every one of them.
    /// </summary>
    public MonsterFSM FSM => fsm;
    public MonsterFSM monsterFSM => fsm;
    public MonsterFSM monsterFsm => fsm;
    public MonsterFSM MonsterMachine => fsm;
    public MonsterFSM MonsterBehaviour => fsm;
    public MonsterFSM StateMachine => fsm;
    public MonsterFSM stateMachine => fsm;
    public MonsterFSM aiFSM => fsm;
    public MonsterFSM ai => fsm;
    public MonsterFSM agent => fsm;
    public MonsterFSM RFSM => fsm;
    public MonsterFSM fsmBase => fsm;
    public MonsterFSM fsmManager => fsm;

    /// <summary>
    /// Found or added in InitializeMonster, which also wires it to this object's Animator.
    /// </summary>
    [NotObfuscatedCause(
        "Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public AnimatorUtil AnimatorHelp;

    [NotObfuscatedCause(
        "Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public Collider col;
    /// <summary>
    /// Enabled only between StartMeleeAttack and the DisableWeaponCollider callback at the end of
    /// the clip.
    /// </summary>
    [NotObfuscatedCause(
        "Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public Collider weapon_col;
    [NotObfuscatedCause(
        "Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public Collider extra_weapon_col;

    [NotObfuscatedCause(
        "Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public AbilityKind attackType;
    /// <summary>
    /// Set by ApplyKnockback, then decayed and added to the rigidbody velocity in each FixedUpdate.
    /// </summary>
    [NotObfuscatedCause(
        "Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public Vector3 knockbackVelocity = Vector3.zero; // Add this field to handle knockback
    /// <summary>
    /// Lerp rate per second. With a 0.02 s physics step, t is 0.3, so each step removes 30 percent
    /// of the remaining knockback.
    /// </summary>
    private float knockbackSmoothness = 15f; // Adjust this value for desired smoothness

    /// <summary>
    /// Set on entering a Ground collision, cleared on leaving one and every frame while grabbed.
    /// </summary>
    [NotObfuscatedCause(
        "Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public bool isGround = false;

    [NotObfuscatedCause(
        "Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject posNowMark;

    /// <summary>
    /// Set from the Visual renderer's material in InitializeMonster. It receives the rage shader
    /// properties and is destroyed by ReleaseTexture.
    /// </summary>
    [NotObfuscatedCause(
        "Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public Material spriteMaterial;

    /// <summary>
    /// Seconds accumulated toward the next rage point.
    /// </summary>
    private float rageTimer = 0f;
    /// <summary>
    /// Runs from 0 to glowDuration and is used directly as the Lerp factor in
    /// PulseSpriteColorCycle.
    /// </summary>
    private float glowTimer = 0f;
    private const float glowDuration = 1f; // Time in seconds to interpolate the glow
    private bool glowDirection = true; // True = glowing up, false = fading down
    /// <summary>
    /// Multiplies deltaTime in the pulse. At 2, each half of the pulse lasts 0.5 s.
    /// </summary>
    private float rageGlowSpeed = 1f;

    /// <summary>
    /// Sprite height in world units, reachable only through the ISpriteHeight cast. Half of it is
    /// the offset between the sprite's centre and its feet when grabbed.
    /// </summary>
    [SerializeField]
    [NotObfuscatedCause(
        "Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    private float _spriteHeight;
    [NotObfuscatedCause(
        "Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject emoji;

    float ISpriteHeight.SpriteHeight { get => _spriteHeight; set => _spriteHeight = value; }

    /// <summary>
    /// Replaces the stats with saved data and moves to the saved position. It then rebinds
    /// buffManager to the new unit, so buffManager must already be set. Boss stats and the HP bar
    /// are not reapplied here.
    /// </summary>
    public virtual void RestoreFromSave(MonsterSaveData data)
    {
        monsterUnit = data.monsterUnit;
        transform.position = data.position.ToVector3();
        buffManager.AssignOwner(monsterUnit);
    }

    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    private void Start()
    {
        rb = GetComponent<Rigidbody>();
        col = GetComponent<Collider>();
    }

    public void OnGameObjectIdle(GameObject go)
    {
    }

    /// <summary>
    /// Clears all motion and gravity so the body does not fight the position LateUpdate writes.
    /// ThrowGrabbedMonster turns gravity back on.
    /// </summary>
    public void EnterGrabState()
    {
        isGrab = true;
        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
        rb.useGravity = false;
    }

    /// <summary>
    /// Anchors the floating number at the Visual child.
    /// </summary>
    private void ShowDamagePopup(float amount, string damageType = "normal", bool isCritical = false)
    {
        Transform attackAnchor = transform.Find("Visual");
        DamageTextManager.ShowDamageText(amount, attackAnchor, damageType, isCritical);
    }

    /// <summary>
    /// For bosses only, it reads the config row keyed by the town's current HotLevel. Attack and HP
    /// are always replaced, and maxHp is set equal to hp so the boss starts full. A value of -1 for
    /// attack speed or buff chance keeps the table value. Every value goes through float.Parse, so
    /// a non-numeric entry throws.
    /// </summary>
    public void ReloadBossStatsOnSetup()
    {
        if (monsterUnit.isBoss) {
            monsterUnit.hp = float.Parse(ConfigTable.useDataID(TownMng.Instance.HotLevel.ToString()).GetBossHp());
            monsterUnit.maxHp = monsterUnit.hp;
            monsterUnit.attack = float.Parse(ConfigTable.useDataID(TownMng.Instance.HotLevel.ToString()).GetBossAttack());
            if (float.Parse(ConfigTable.useDataID(TownMng.Instance.HotLevel.ToString()).GetBossAttackSpeed()) != -1) {
                monsterUnit.attackSpeed = float.Parse(ConfigTable.useDataID(TownMng.Instance.HotLevel.ToString()).GetBossAttackSpeed());
            }
            if (float.Parse(ConfigTable.useDataID(TownMng.Instance.HotLevel.ToString()).GetBossBuffChance()) != -1) {
                monsterUnit.buff_chance = float.Parse(ConfigTable.useDataID(TownMng.Instance.HotLevel.ToString()).GetBossBuffChance());
            }
        }
    }

    /// <summary>
    /// Destroys the material instances used by this monster's sprite so they do not outlive the
    /// object.
    /// </summary>
    private void ReleaseTexture()
    {
        // Release spriteMaterial if it was instantiated
        if (spriteMaterial != null) {
            Destroy(spriteMaterial);
            spriteMaterial = null;
        }

        var visualChild = transform.Find("Visual");
        if (visualChild != null) {
            var sr = visualChild.GetComponent<SpriteRenderer>();
            if (sr != null && sr.material != null) {
                Destroy(sr.material);
            }
        }
    }

    /// <summary>
    /// Runs ReleaseTexture and removes the object from the town's monster list before destroying
    /// it, so nothing iterating that list meets a destroyed object.
    /// </summary>
    [NotObfuscatedCause(
        "Because the method might be a method called through reflection.")]
    public virtual void DestroySelf()
    {
        ReleaseTexture();
        TownMng.Instance.monsters.Remove(gameObject);
        Destroy(this.gameObject);
    }

    /// <summary>
    /// The order is: ignore dead targets, let shields absorb, record post-shield damage for DPS,
    /// show the absorbed part, retarget, knock back, subtract HP and handle death. For example, 30
    /// damage against a 10 point shield records 20, shows 10 as buffed text and pops up 20. Damage
    /// fully absorbed only causes knockback.
    /// </summary>
    public virtual void TakeDamage(float damage, GameObject hitter = null, float horForce = 1f,
        float verForce = 0, Vector3 pos = default, string damageType = "normal", bool isCritical = false)
    {
        if (monsterUnit.isDead) {
            return;
        }

        float originalDamage = damage;
        damage = ShieldBuffExtensions.AbsorbDamage(monsterUnit, damage);

        if (DPSManager.Instance != null) {
            string hitterName = hitter != null ? hitter.name : "environment";
            string targetName = gameObject.name;
            DPSManager.Instance.AddDamage(damage, hitterName, targetName);
        }

        if (damage < originalDamage) {
            DamageTextManager.ShowDamageText(originalDamage - damage, transform.Find("Visual"), "buffed",
                false);
            FXController.Instance.SpawnBubbleAt(FXController.Instance.fx_shield_beAttack,
                transform.Find("Visual"));
        }

        if (damage <= 0) {
            ApplyKnockback(horForce, verForce, pos);
            return;
        }

        ShowDamagePopup(damage, damageType, isCritical);
        if (hitter != null) {
            // A hitter replaces a missing or building target. A non-boss also switches when the
            // hitter is closer on x: a target 50 away loses to a hitter 20 away. A boss keeps any
            // non-building target.
            if (target == null || target.GetComponent<BuildingController>() != null) {
                target = hitter;
            } else if (!monsterUnit.isBoss &&
                       Math.Abs(target.transform.position.x - transform.position.x) >
                       Math.Abs(hitter.transform.position.x - transform.position.x)) {
                target = hitter;
            }
        }

        ApplyKnockback(horForce, verForce, pos);

        // Hits on slave monsters count toward an achievement, but HP is untouched. The popup and
        // knockback have already happened.
        if (monsterUnit.isSlave) {
            SteamAchievementMng.Instance.CountCapturedGoblinHits();
            damage = 0;
        }

        monsterUnit.hp -= damage;
        if (monsterUnit.hp > 0) {
            FlashOnHit();
        }

        // Setting isDead makes later calls return at the top. A hero killer gains rage. Buffs are
        // cleared, the main collider is disabled and layers 8 and 9 are excluded from the capsule
        // before the kill is recorded and the death clip starts.
        if (monsterUnit.hp <= 0 && !monsterUnit.isDead) {
            if (hitter != null) {
                if (hitter.GetComponent<HeroManager>() != null) {
                    hitter.GetComponent<HeroManager>().AccumulateRageNearby();
                }
            }

            buffManager.ClearActiveBuffs();
            col.enabled = false;
            monsterUnit.isDead = true;
            GetComponent<CapsuleCollider>().excludeLayers = 1 << 8 | 1 << 9;
            TownMng.Instance.townData.RecordMonsterKill(monsterID);
            PlayDeathAnimation();
        }
    }

    /// <summary>
    /// The first Ground contact sets isGround and leaves only layer 9 excluded. Heroes, monsters
    /// and buildings are expected to carry a Rigidbody. An impact hurts only when their speed times
    /// 0.1 exceeds 5, and the damage is capped at a tenth of maxHp. For example, speed 80 against
    /// maxHp 100 deals 8, while speed 150 deals 10. No hitter is passed, so the target does not
    /// change.
    /// </summary>
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    protected virtual void OnCollisionEnter(Collision collision)
    {
        if (!isGround && collision.gameObject.tag == "Ground") {
            isGround = true;
            GetComponent<CapsuleCollider>().excludeLayers = 1 << 9;
        }

        if (collision.gameObject.tag == "Hero" ||
            collision.gameObject.tag == "Monster" ||
            collision.gameObject.tag == "Building") {
            if (isGrab || isPurchase)
                return;
            if (collision.gameObject.GetComponent<Rigidbody>().velocity.magnitude * 0.1f > 5f) {
                var otherVelocity = collision.gameObject.GetComponent<Rigidbody>().velocity;
                if (otherVelocity.magnitude * 0.1f > monsterUnit.maxHp / 10) {
                    TakeDamage(monsterUnit.maxHp / 10);
                } else {
                    TakeDamage(collision.gameObject.GetComponent<Rigidbody>().velocity.magnitude * 0.1f);
                }
            }
        }
    }

    /// <summary>
    /// Any exit from a Ground contact clears isGround, even if another ground contact remains.
    /// </summary>
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    protected virtual void OnCollisionExit(Collision collision)
    {
        if (collision.gameObject.tag == "Ground") {
            isGround = false;
        }
    }

    /// <summary>
    /// Destroys the previous emoji first, so at most one exists, then spawns the new one under the
    /// Emoji child.
    /// </summary>
    public void ShowEmojiFromTop(GameObject type)
    {
        if (emoji != null) {
            Destroy(emoji);
        }

        emoji = FXController.Instance.SpawnUnderParent(
            type,
            transform.Find("Emoji"));
    }

    /// <summary>
    /// Clears the weapon's previous hits before replaying the attack clip. Unlike melee, it does
    /// not enable weapon_col.
    /// </summary>
    public void StartRangedAttack()
    {
        weapon_col.GetComponent<MonsterWeaponCol>().ResetTriggers();
        AnimatorHelp.Play("Attack", -1, 0f);
    }

    /// <summary>
    /// Adds 5 with no cap, unlike AddRage. From 18 of 20 the count reaches 23, and the next
    /// UpdateRageMode applies the rage buff and resets it to 0.
    /// </summary>
    public void AddRageSmall()
    {
        float progress = 5f;
        monsterUnit.rage_count += progress;
    }

    /// <summary>
    /// There are three failure paths. If total_time is 0, defaults are reset. If no generations
    /// remain, the held monster is released. If boss time is running, nothing is consumed. On
    /// success one generation is spent, for example 1 becomes 0, so the next call takes the release
    /// path.
    /// </summary>
    public void PurchaseMonster()
    {
        if (MenuDataManager.Instance.genMonsterData.total_time == 0) {
            UIController.Instance.ShowFailMessage(MainController.Instance.i18N_Controller.GetString(StringTable.nbn(), null), StringTable.GetString154(), null, 0f);
            MenuDataManager.Instance.genMonsterData.ResetGenerationDefaults();
            return;
        } else if (MenuDataManager.Instance.genMonsterData.gen_count_remain <= 0) {
            UIController.Instance.ShowFailMessage(MainController.Instance.i18N_Controller.GetString(StringTable.jlh(), null), StringTable.GetString154(), null, 0f);
            ReleaseMonsterFromPurchase();
            return;
        } else {
            if (TownMng.Instance.boss_time_remain > 0) {
                UIController.Instance.ShowFailMessage(MainController.Instance.i18N_Controller.GetString(StringTable.jlg(), null), StringTable.GetString154(), null, 0f);
                return;
            }
            MenuDataManager.Instance.genMonsterData.gen_count_remain--;
        }


        // The held monster is thrown and becomes a normal, non-general monster, so DropRewards
        // adds its price to the coin drop. A fresh copy then takes its place in the player's grab.
        isPurchase = false;
        ThrowGrabbedMonster();
        monsterUnit.isGeneral = false;
        var newMonster = TownMng.Instance.SpawnMonster(monsterID, false, StringTable.ww());
        newMonster.GetComponent<MonsterManager>().isPurchase = true;
        newMonster.GetComponent<MonsterManager>().isGrab = true;
        MainController.Instance.playerController.GrabGobj = newMonster;
    }

    /// <summary>
    /// Undoes a pending purchase. It drops the object from the monster list, clears the panel's
    /// hold flag and summon effect, closes the confirm popup, then destroys the object.
    /// </summary>
    public void ReleaseMonsterFromPurchase()
    {
        TownMng.Instance.monsters.Remove(gameObject);
        isPurchase = false;
        UIController.Instance.pnMonster.GetComponent<PnMonster>().isHold = false;
        UIController.Instance.uIMainMenu.GetComponent<UIMainMenu>().DismissSummonEffect();
        UIController.Instance.pnPopupComfirm.GetComponent<PnPopupComfirm>().Close();
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Tints the Visual sprite red and schedules ResetTakeDamageAnim by name after 0.1 s. Rapid
    /// hits each schedule their own reset to white.
    /// </summary>
    private void FlashOnHit()
    {
        GameObject gameObject = transform.Find("Visual").gameObject;
        gameObject.GetComponent<SpriteRenderer>().color = new Color(1, 0.3f, 0.3f, 1); // Flash red
        Invoke(nameof(ResetTakeDamageAnim), 0.1f); // Reset after 0.1 seconds
    }

    /// <summary>
    /// Exponential decay toward zero. Below a magnitude of 0.1 it snaps to zero so the tail does
    /// not drift forever.
    /// </summary>
    private void DecayKnockback()
    {
        // Gradually reduce the knockback velocity over time using Lerp for smoothness
        if (knockbackVelocity.magnitude > 0.1f) {
            knockbackVelocity = Vector3.Lerp(knockbackVelocity, Vector3.zero, knockbackSmoothness * Time.deltaTime);
        } else {
            knockbackVelocity = Vector3.zero; // Stop small movements
        }
    }

    /// <summary>
    /// Adds one point only while alive and below the maximum.
    /// </summary>
    private void AddRage()
    {
        if (!monsterUnit.isDead && monsterUnit.rage_count < monsterUnit.rage_count_max) {
            float count = 1;
            monsterUnit.rage_count += count;
        }
    }

    /// <summary>
    /// Pushes away from pos along x: a source to the right pushes left. Both components are
    /// multiplied by 2500 and divided by mass, so push 1 at mass 50 gives 50 units. The result
    /// replaces any earlier knockback. Bosses are never knocked back.
    /// </summary>
    public void ApplyKnockback(float pushSpeed, float jumpHeight, Vector3 pos)
    {
        if (!monsterUnit.isBoss) {
            Vector3 direction = Vector3.zero;
            if ((pos - transform.position).x > 0) {
                direction.x = -1;
            } else {
                direction.x = 1;
            }

            knockbackVelocity = new Vector3(direction.x * pushSpeed * 5f * 500f / monsterUnit.mass,
                jumpHeight * 5f * 500f / monsterUnit.mass, 0);
        }
    }

    /// <summary>
    /// Called when the death clip ends. Rewards are dropped before any destruction so the position
    /// and stats are still valid. Bosses also update achievements, the town and the tutorial. Thief
    /// and fox kinds stay in the scene and only bump goblin kill counters.
    /// </summary>
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    private void OnDeathAnimationEnd()
    {
        DropRewards();
        if (monsterUnit.isBoss) {
            SteamAchievementMng.Instance.CheckBossKills(monsterID);
            TownMng.Instance.OnBossDefeated();
            SteamAchievementMng.Instance.CountBossKill(monsterID);

            if (TutorialManager.Instance != null) {
                TutorialManager.Instance.NotifyBossFightEnded();
            }
        }

        if (monsterType != MonsterKind.theif && monsterType != MonsterKind.fox) {
            DestroySelf();
        } else {
            TownMng.Instance.townData.IncrementGoblinKilled();
            SteamAchievementMng.Instance.CheckGoblinKills();
        }
    }

    /// <summary>
    /// Resets the weapon's hit triggers, enables the collider and plays the attack with
    /// DisableWeaponCollider as the end callback, so hits land only during the clip.
    /// </summary>
    public void StartMeleeAttack()
    {
        if (weapon_col == null) {
            Debug.LogError(gameObject.name + ":weapon monster disabled");
            return;
        }

        if (monsterUnit.isDead) {
            return;
        }

        weapon_col.GetComponent<MonsterWeaponCol>().ResetTriggers();
        weapon_col.enabled = true;
        AnimatorHelp.Play("Attack", DisableWeaponCollider, false);
    }

    /// <summary>
    /// Restores gravity and throws with velocity equal to the last frame's mouse delta times
    /// throwForce.
    /// </summary>
    public void ThrowGrabbedMonster()
    {
        if (rb == null) {
            return;
        }

        isGrab = false;
        rb.useGravity = true;
        Vector3 dir = MainController.Instance.playerController.mousePosition - lastMousePosition;
        rb.velocity = dir * throwForce;
    }

    /// <summary>
    /// Pays each eligible hero within 170 units its share of coins and experience, where the share
    /// is the drop divided by CountNearbyHeroes. A paid hero also passes that count's checks, so
    /// the divisor is at least 1. Child heroes outside training are counted but not paid. With 30
    /// coins, two adults and one child, each adult gets 10.
    /// </summary>
    public void DropRewards()
    {
        foreach (Collider obj in Physics.OverlapSphere(transform.position, 170f)) {
            if (obj.gameObject.CompareTag("Hero")) {
                if (!obj.gameObject.GetComponent<HeroManager>().heroUnit.isInAltar &&
                    !obj.gameObject.GetComponent<HeroManager>().heroUnit.isInHouse &&
                    !obj.gameObject.GetComponent<HeroManager>().isGrab &&
                    !obj.gameObject.GetComponent<HeroManager>().heroUnit.isDead &&
                    !obj.gameObject.GetComponent<HeroManager>().heroUnit.isWaitToRegister &&
                    !obj.gameObject.GetComponent<HeroManager>().heroUnit.isHeroicSpirit) {
                    if (TownMng.Instance.isTrainningChild || !obj.gameObject.GetComponent<HeroManager>().heroUnit.isChild) {
                        if (monsterUnit.isGeneral) {
                            obj.gameObject.GetComponent<HeroManager>().AddCoin(
                                monsterUnit.drop_coin / CountNearbyHeroes());
                        } else {
                            obj.gameObject.GetComponent<HeroManager>().AddCoin(
                                (monsterUnit.drop_coin + monsterUnit.price) / CountNearbyHeroes());
                        }

                        obj.gameObject.GetComponent<HeroManager>().GainExperience(
                            monsterUnit.drop_exp / CountNearbyHeroes());
                    }
                }
            }
        }

        TownMng.Instance.AddHot(monsterUnit.drop_hot);

        //generate item by loot table
        if (monsterUnit.DecorateDropIdText != "0") {
            string[] item_id = monsterUnit.GetDecorateDropIds();
            float[] rate = monsterUnit.GetDecorateDropRates();
            int[] enemied = monsterUnit.GetDecorateDropKillCounts();
            int length = Mathf.Min(item_id.Length, Mathf.Min(rate.Length, enemied.Length));

            for (int i = 0; i < length; i++) {
                if (!string.IsNullOrEmpty(item_id[i]) &&
                    TownMng.Instance.townData.AccumulatedMonsterIdKilled[monsterUnit.id] > enemied[i] &&
                    Random.Range(0, 1000) < rate[i]) {
                    TownMng.Instance.SpawnItem(
                        Strings.StringTable.hkn(),
                        1,
                        transform.position,
                        monsterUnit.id,
                        item_id[i]
                    );
                }
            }
        }

        // Outside Normal waves, only bosses reach the table drops.
        if (TownMng.Instance.game_mode != WaveType.Normal && !monsterUnit.isBoss) {
            return;
        }

        // Types, rates and quantities are parallel lists separated by |. Each rate is per mille,
        // scaled by 1 plus a town parameter, so 100 with 0.2 becomes 120. Ids above 9100, or equal
        // to 9002, also multiply by extraDropRate when it exceeds 1. No drop spawns once the town
        // holds 100 items.
        if (monsterUnit.DropIdCombined != "0") {
            string[] item_type = monsterUnit.DropIdCombined.Split('|');
            string[] rate = monsterUnit.DropRateCombined.Split('|');
            string[] amount = monsterUnit.QuantityKey.Split('|');
            int length = Mathf.Min(item_type.Length, rate.Length);

            for (int i = 0; i < length; i++) {
                if (!string.IsNullOrEmpty(item_type[i])) {
                    float randomNum = Random.Range(0, 1000);
                    float rateTmp = float.Parse(rate[i]);

                    rateTmp *= (1 + TownMng.Instance.GetParamRate("1218"));

                    int tmp;
                    if (int.TryParse(item_type[i], out tmp)) {
                        if (tmp > 9100 || tmp == 9002) {
                            if (monsterUnit.extraDropRate > 1f) {
                                rateTmp *= monsterUnit.extraDropRate;
                            }
                        }
                    }

                    if (randomNum < rateTmp && TownMng.Instance.items.Count < 100) {
                        TownMng.Instance.SpawnItem(
                            item_type[i],
                            int.Parse(amount[i]),
                            transform.position,
                            monsterUnit.id,
                            ""
                        );
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ping-pongs the glow between red and amber. Each time glowTimer reaches glowDuration it
    /// resets and the direction flips. After 0.5 s at speed 1, the colour is halfway between them.
    /// </summary>
    public void PulseSpriteColorCycle()
    {
        glowTimer += Time.deltaTime * rageGlowSpeed;

        if (glowTimer >= glowDuration) {
            glowTimer = 0f;
            glowDirection = !glowDirection;
        }

        Color currentGlow;
        if (glowDirection) {
            currentGlow = Color.Lerp(ColorPalette.VividRed, ColorPalette.AmberOrange,
                glowTimer);
        } else {
            currentGlow = Color.Lerp(ColorPalette.AmberOrange, ColorPalette.VividRed,
                glowTimer);
        }

        spriteMaterial.SetColor("_GlowColor", currentGlow);
    }

    /// <summary>
    /// Re-applies the dead layer exclusion for subclasses that call this directly, then plays the
    /// death clip with OnDeathAnimationEnd as its callback.
    /// </summary>
    public virtual void PlayDeathAnimation()
    {
        GetComponent<CapsuleCollider>().excludeLayers = 1 << 8 | 1 << 9;
        AnimatorHelp.Play(StringTable.cmy(), OnDeathAnimationEnd, true);
    }

    /// <summary>
    /// Damage is the scaled stat times multiplier. Heroes are hurt only by uncharmed monsters, so a
    /// charmed monster does nothing to heroes. Monsters are hurt only when either side is charmed.
    /// Minions are always hurt but never receive buffs.
    /// </summary>
    public void AttackTarget(GameObject other, float multiplier)
    {
        if (other.GetComponent<HeroManager>() != null && !monsterUnit.isCharm) {
            other.GetComponent<HeroManager>().ReceiveDamage(monsterUnit.ComputeScaledStat(StringTable.GetString358()) * multiplier,
                monsterUnit.hor_force, monsterUnit.ver_force, transform.position);
            ApplyBuffChance(other, monsterUnit.default_buff_id, monsterUnit.ComputeScaledStat(StringTable.ewx()));
            return;
        }

        if (other.GetComponent<MonsterManager>() != null) {
            if (monsterUnit.isCharm || other.GetComponent<MonsterManager>().monsterUnit.isCharm) {
                other.GetComponent<MonsterManager>().TakeDamage(monsterUnit.ComputeScaledStat(StringTable.GetString358()) * multiplier,
                    gameObject, monsterUnit.hor_force, monsterUnit.ver_force, default, "normal", false);
                ApplyBuffChance(other, monsterUnit.default_buff_id, monsterUnit.ComputeScaledStat(StringTable.ewx()));
            }
        } else if (other.GetComponent<MinionManager>() != null) {
            MinionManager minion = other.GetComponent<MinionManager>();
            float attack = monsterUnit.ComputeScaledStat(StringTable.GetString358());
            float horForce = monsterUnit.hor_force;
            float verForce = monsterUnit.ver_force;
            minion.ApplyDamage(attack * multiplier, gameObject, horForce, verForce, transform.position);
        }
    }

    /// <summary>
    /// Adds one rage point per accumulated second. The remainder is discarded: steps of 0.6 and 0.6
    /// reach 1.2 and reset to 0.
    /// </summary>
    private void UpdateRageTimer()
    {
        rageTimer += Time.deltaTime;
        if (rageTimer >= 1f) {
            rageTimer = 0f;
            AddRage();
        }
    }

    /// <summary>
    /// At full rage it applies BUFF_ANGRY and clears the count only if the buff was created. The
    /// shader rage flag and pulse stay on while that buff is active and the monster lives.
    /// </summary>
    private void UpdateRageMode()
    {
        if (monsterUnit.rage_count >= monsterUnit.rage_count_max) {
            Buff newBuff = Buff.CreateBuff("BUFF_ANGRY", StringTable.GetString211(), null, null, 10, null);
            if (newBuff != null) {
                buffManager.ApplyBuffDirect(newBuff);
                monsterUnit.rage_count = 0;
            }
        }

        if (monsterUnit.IsBuffActive("BUFF_ANGRY") && !monsterUnit.isDead) {
            spriteMaterial.SetFloat("_IsRageMode", 1);
            PulseSpriteColorCycle();
        } else {
            spriteMaterial.SetFloat("_IsRageMode", 0);
        }
    }

    /// <summary>
    /// For bosses only, it clones the scene's boss HP bar template under SceneUI and binds it to
    /// this monster.
    /// </summary>
    public void SpawnBossHpBar()
    {
        if (monsterUnit.isBoss) {
            GameObject boss_hpBar = Instantiate(UIController.Instance.barBossHp.gameObject,
                UIController.Instance.SceneUI.transform);
            boss_hpBar.GetComponent<BarBossHp>().SetMonster(gameObject);
        }
    }

    /// <summary>
    /// Like the ranged start, but also returns the weapon to its origin before replaying the clip.
    /// </summary>
    public void StartMagicAttack()
    {
        weapon_col.GetComponent<MonsterWeaponCol>().ResetTriggers();
        weapon_col.GetComponent<MonsterWeaponCol>().ResetAtOrigin();
        AnimatorHelp.Play("Attack", -1, 0f);
    }

    /// <summary>
    /// Invoked by name from FlashOnHit, so renaming it breaks the reset.
    /// </summary>
    [NotObfuscatedCause("Because the method might be a method called through reflection.")]
    private void ResetTakeDamageAnim()
    {
        GameObject gameObject = transform.Find("Visual").gameObject;
        gameObject.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f); // Return to normal
    }

    /// <summary>
    /// Uses the same 170 unit radius and exclusion flags as DropRewards but has no child rule. It
    /// returns 0 when no hero qualifies.
    /// </summary>
    public int CountNearbyHeroes()
    {
        int count = 0;
        foreach (Collider col in Physics.OverlapSphere(transform.position, 170f)) {
            if (col.gameObject.CompareTag("Hero")) {
                HeroManager heroMng = col.gameObject.GetComponent<HeroManager>();
                if (!heroMng.heroUnit.isInAltar &&
                    !heroMng.heroUnit.isInHouse &&
                    !heroMng.isGrab &&
                    !heroMng.heroUnit.isDead &&
                    !heroMng.heroUnit.isWaitToRegister &&
                    !heroMng.heroUnit.isHeroicSpirit) {
                    count++;
                }
            }
        }

        return count;
    }

    /// <summary>
    /// While grabbed, it forces the grab state and clears all capsule layer exclusions. The mouse y
    /// is clamped in place to the ground plus half the sprite height, and the monster is placed at
    /// that point minus half its height plus 10. With ground 0 and height 40, mouse y is at least
    /// 20 and monster y at least 10.
    /// </summary>
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    protected virtual void LateUpdate()
    {
        if (isGrab) {
            isGround = false;
            if (monsterType == MonsterKind.theif || monsterType == MonsterKind.fox) {
                AnimatorHelp.SetBool("isVulnerable");
            }

            if (fsm.currentState != fsm.states[MonsterState.grab]) {
                fsm.SetState(MonsterState.grab);
            }

            GetComponent<CapsuleCollider>().excludeLayers = 0;
            lastMousePosition = MainController.Instance.playerController.mousePosition;
            if (MainController.Instance.playerController.mousePosition.y <
                MainController.Instance.GameScene.transform.Find("Ground").position.y +
                ((ISpriteHeight)this).SpriteHeight / 2) {
                MainController.Instance.playerController.mousePosition.y =
                    MainController.Instance.GameScene.transform.Find("Ground").position.y +
                    ((ISpriteHeight)this).SpriteHeight / 2;
            }

            transform.position = new Vector3(MainController.Instance.playerController.mousePosition.x,
                MainController.Instance.playerController.mousePosition.y -
                ((ISpriteHeight)this).SpriteHeight / 2 + 10, transform.position.z);
        }
    }

    /// <summary>
    /// Decays before adding, so even the first step after a hit adds slightly less than the stored
    /// knockback. Each step adds on top of the rigidbody velocity.
    /// </summary>
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    private void FixedUpdate()
    {
        DecayKnockback();
        ApplyKnockbackVelocity();
    }

    /// <summary>
    /// End callback for the melee clip. It disables the weapon collider and clears its hits for the
    /// next swing.
    /// </summary>
    private void DisableWeaponCollider()
    {
        if (weapon_col == null) {
            Debug.LogError(gameObject.name + ":weapon monster disabled");
            return;
        }

        weapon_col.enabled = false;
        weapon_col.GetComponent<MonsterWeaponCol>().ResetTriggers();
    }

    /// <summary>
    /// The rate is a probability from 0 to 1 checked against Random.value: 0.25 applies the buff
    /// one time in four. Dead heroes or monsters are skipped. The buff goes to the target's
    /// CreatureManager only if it has a buffManager.
    /// </summary>
    public void ApplyBuffChance(GameObject target, string buffid, float rate)
    {
        float randomFloat = Random.value;
        MonsterManager tarMonMng = target.GetComponent<MonsterManager>();
        HeroManager tarHeroMng = target.GetComponent<HeroManager>();
        if ((tarMonMng?.monsterUnit.isDead ?? false) || (tarHeroMng?.heroUnit.isDead ?? false)) {
            return;
        }

        if (randomFloat < rate) {
            Buff buff = Buff.CreateBuff(buffid, StringTable.GetString211(), null, target, 1, null);
            if (buff != null && target.GetComponent<CreatureManager>() != null &&
                target.GetComponent<CreatureManager>().buffManager != null) {
                target.GetComponent<CreatureManager>().buffManager.ApplyBuffDirect(buff);
            }
        }
    }

    /// <summary>
    /// Order matters: the unit is built from the tables before mass, boss stats, the HP bar and
    /// buff binding read it. Mass goes through GetComponent rather than rb, which Start fills. A
    /// BuffManager is added when none exists.
    /// </summary>
    public virtual void InitializeMonster(string recordId = "0")
    {
        monsterUnit = new MonsterUnit();
        monsterUnit.InitFromTables(monsterID, recordId);
        fsm = GetComponent<MonsterFSM>();
        AnimatorHelp = ComponentExtensions.GetOrAddComponent<AnimatorUtil>(gameObject);
        AnimatorHelp.animator = GetComponent<Animator>();
        spriteMaterial = transform.Find("Visual").GetComponent<SpriteRenderer>().material;
        GetComponent<Rigidbody>().mass = monsterUnit.mass;
        ReloadBossStatsOnSetup();
        SpawnBossHpBar();
        buffManager = GetComponent<BuffManager>();
        if (buffManager == null) {
            buffManager = gameObject.AddComponent<BuffManager>();
        }

        buffManager.AssignOwner(monsterUnit);
    }

    /// <summary>
    /// Adds only the x and y knockback to the current velocity, leaving z untouched. It does
    /// nothing without a rigidbody.
    /// </summary>
    public void ApplyKnockbackVelocity()
    {
        if (rb != null) {
            Vector3 currentVelocity = rb.velocity;
            Vector3 newVelocity = currentVelocity +
                                  new Vector3(knockbackVelocity.x, knockbackVelocity.y, 0);
            rb.velocity = newVelocity;
        }
    }
}
