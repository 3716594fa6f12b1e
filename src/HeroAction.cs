/*
 * Drives a hero's combat actions: summoning minions, firing pooled bullets, spawning magic effects
 * at the current target, and moving toward or around that target. Most actions read shared state
 * from the sibling HeroManager (target, guid, weapon_col, heroUnit, minions), and the target-based
 * ones return early when target is null. Bullets are rented from WeaponPool using the hero's guid
 * and weapon_col's object as the template. They are set up as live physics projectiles and handed
 * to WeaponAutoReturn for timed recycling when that component exists. Timed steps run as
 * coroutines on this component, and movement goes either through Rigidbody velocity or through one
 * DOTween tweener that is killed before a new one starts.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using OPS.Obfuscator.Attribute;

// 此脚本是英雄动作的脚本
[NotObfuscatedCause("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
[NotObfuscatedCause("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class HeroAction : MonoBehaviour
{
    //移动控制
    private Rigidbody rb;
    /// <summary>
    /// Cached in Start so that StopMoving can put the Rigidbody's drag values back. Start must run
    /// before LaunchAtTarget or StopMoving, since rb is assigned there too.
    /// </summary>
    private float originalDrag; // 保存原始线性阻力
    private float originalAngularDrag; // 保存原始角阻力

    /// <summary>
    /// Base cap only. SummonMinionAction adds heroUnit.GetAddMinionSummonLimit(), so with 2 and a
    /// bonus of 1 a third minion is allowed but a fourth is refused.
    /// </summary>
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public int summon_limit = 2; // 召唤上限
    /// <summary>
    /// A float added to GetAddBulletNum(). ShootBullet fires once for each integer index below the
    /// sum, so a sum of 2.5 fires 3 bullets (i = 0, 1, 2).
    /// </summary>
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public float bullet_num = 1; // 子弹数量
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject minionPrefab; // 拖拽小怪的prefab

    /// <summary>
    /// The single active DOTween move. MoveToPosition, TweenToPosition and StopTween kill it first
    /// so two moves never drive the transform at once.
    /// </summary>
    private Tweener tweener; // 动画控制

    //fx物体储存
    private GameObject magic_fire;
    /// <summary>
    /// Each holds only the most recently spawned effect and is overwritten per call. The coroutine
    /// started with an effect keeps its own reference for destroying or returning it.
    /// </summary>
    private GameObject magic_point;
    private GameObject magic_point_goblin;

    // Start is called before the first frame update
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        originalDrag = rb.drag;
        originalAngularDrag = rb.angularDrag;
    }

    // Update is called once per frame
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    void Update()
    {

    }

    //SummonMinion
    [NotObfuscatedCause("Because the method might be a animation method.")]
    public void SummonMinionAction()
    {
        // A count equal to the cap already refuses. For example, a cap of 2 + 0 with two minions
        // listed returns without spawning.
        if (GetComponent<HeroManager>().minions.Count >= summon_limit + GetComponent<HeroManager>().heroUnit.GetAddMinionSummonLimit())
        {
            Debug.Log("小怪已到达上限：" + (summon_limit + GetComponent<HeroManager>().heroUnit.GetAddMinionSummonLimit()));
            return;
        }
        // Parented under the scene's BulletContainer rather than the hero, so the minion does not
        // follow the hero's transform.
        GameObject obj = Instantiate(minionPrefab, transform.position, transform.rotation, MainController.Instance.GameScene.transform.Find("BulletContainer"));
        // The sign of the body child's x scale picks the side: the minion is shifted 65 units
        // toward +x when positive and toward -x otherwise.
        if (transform.Find(Strings.StringTable.BodyChildName()).localScale.x > 0)
        {
            obj.transform.position += new Vector3(65f, 0, 0);
        }
        else
        {
            obj.transform.position += new Vector3(-65f, 0, 0);
        }

        //设置小怪属性
        float attack = GetComponent<HeroManager>().heroUnit.GetAddAttack("minion") * 0.8f;
        // Minion hp is 60% of the hero's hp, and attack is 80% of GetAddAttack("minion"). For
        // example, hp 100 and a value of 50 give 60 hp and 40 attack.
        obj.GetComponent<MinionManager>().InitializeMinion(GetComponent<HeroManager>().heroUnit.hp * 0.6f, attack, GetComponent<HeroManager>());
        obj.GetComponent<MinionManager>().attackSpeed = GetComponent<HeroManager>().heroUnit.GetAddAttack("minion") * 0.8f;
        // Adding to minions is what lets the cap check above count this minion on later calls.
        GetComponent<HeroManager>().minions.Add(obj);
    }

    //ShootBullet
    [NotObfuscatedCause("Because the method might be a animation method.")]
    public void ShootBullet(float branching_factor)
    {
        // The loop bound is recomputed on each pass from bullet_num plus GetAddBulletNum().
        for (int i = 0; i < bullet_num + GetComponent<HeroManager>().heroUnit.GetAddBulletNum(); i++)
        {
            // 计算子弹批次
            float division = bullet_num + GetComponent<HeroManager>().heroUnit.GetAddBulletNum();
            // Spreads the bullets symmetrically around 1, with ±0.3 jitter. The 3/division factor
            // keeps the total spread similar for any count. With division 3 and branching_factor
            // 1, the offsets before jitter are 0.4, 0.8 and 1.2.
            float offset = 1f + (i - division / 2) * 0.4f * branching_factor * (3f / division) + Random.Range(-0.3f, 0.3f);
            // Each bullet is delayed by 0.1 s per index, and its damage multiplier decays as
            // 0.65^i: 1, 0.65 and about 0.42 for the first three.
            StartCoroutine(GunAttack(offset, 0.1f * i, Mathf.Pow(0.65f, i)));
        }
    }

    //PlayGraceRangerMagic
    [NotObfuscatedCause("Because the method might be a animation method.")]
    public void PlayGraceRangerMagic(int amount)
    {
        // Without a target nothing is spawned, so no burst coroutine starts.
        if (GetComponent<HeroManager>().target == null)
        {
            return;
        }
        magic_fire = Instantiate(FXController.Instance.fx_point_grace_magic, FXController.Instance.FXTransform.transform);
        // The effect sits at the target's x and z but at the hero's own height.
        magic_fire.transform.position = new Vector3(GetComponent<HeroManager>().target.transform.position.x, GetComponent<HeroManager>().transform.position.y, GetComponent<HeroManager>().target.transform.position.z);
        float selfX=transform.position.x;
        float targetX=GetComponent<HeroManager>().target.transform.position.x;
        // The x scale is 1 when the target is to the hero's right and -1 otherwise. GoblinBullet
        // later copies this sign onto each bullet.
        float multiplier=selfX<targetX?1:-1;
        magic_fire.transform.localScale = new Vector3(multiplier, 1 , 1);
        //luck
        if(GetComponent<HeroManager>().SumAbilityBonus("luck", 0f)>0){ 
            // The luck bonus acts as a probability: a roll below it triples amount. Luck 0.25
            // triples roughly one call in four, and luck above 1 triples every time.
            float luck=Random.Range(0f, 1f);
            Debug.Log("神启攻击的加成幸运值：" + luck+"神启英雄的幸运："+GetComponent<HeroManager>().SumAbilityBonus("luck", 0f));
            if(luck<GetComponent<HeroManager>().SumAbilityBonus("luck", 0f)){
                amount *= 3;
                Debug.Log("幸运加成生效");
            }
        }
        // The burst owns the effect from here and destroys it after the last bullet.
        StartCoroutine(GoblinBulletBurst(amount, magic_fire));
    }

    //ShootPointRangeBullet
    [NotObfuscatedCause("Because the method might be a animation method.")]
    public void ShootPointRangeBullet()
    {
        // The bullet starts at weapon_col's position.
        string guid = GetComponent<HeroManager>().guid;
        GameObject weapon = GetComponent<HeroManager>().weapon_col.gameObject;
        GameObject obj = WeaponPool.Instance.RentFromPool(guid, weapon, MainController.Instance.GameScene.transform.Find("BulletContainer"));
        obj.transform.position = GetComponent<HeroManager>().weapon_col.transform.position;
        obj.GetComponent<WeaponCol>().isBulletStart = true;
        obj.GetComponent<WeaponCol>().isInstantiate = true;
        obj.GetComponent<WeaponCol>().bulletDisapearTime = 10;
        // Unlike GunAttack and GoblinBullet, gravity stays off here, and HomeToTargetLevel does
        // the aiming.
        obj.GetComponent<Rigidbody>().isKinematic = false;
        obj.GetComponent<BoxCollider>().enabled = true;
        obj.GetComponent<Rigidbody>().useGravity = false;
        obj.GetComponent<WeaponCol>().HomeToTargetLevel();
        obj.GetComponent<WeaponCol>().EnableSprite();
        // 设置子弹自动回收
        WeaponAutoReturn autoReturn = obj.GetComponent<WeaponAutoReturn>();
        // Without WeaponAutoReturn nothing in this method recycles the bullet. The 10-second timer
        // matches bulletDisapearTime.
        if (autoReturn != null)
        {
            autoReturn.StartTimerAt(10f); // 10秒后自动回收
        }
    }

    //PlayPointMagic
    [NotObfuscatedCause("Because the method might be a animation method.")]
    public void PlayPointMagic(float time)
    {
        if (GetComponent<HeroManager>().target == null)
        {
            return;
        }
        string guid = GetComponent<HeroManager>().guid;
        // 获得特效
        GameObject weapon = GetComponent<HeroManager>().weapon_col.gameObject;
        // The effect object comes from the same weapon pool but is parented under the FX transform
        // and placed at the target's x and z at the hero's height.
        magic_point = WeaponPool.Instance.RentFromPool(guid, weapon, FXController.Instance.FXTransform.transform);
        magic_point.transform.position = new Vector3(GetComponent<HeroManager>().target.transform.position.x, GetComponent<HeroManager>().transform.position.y, GetComponent<HeroManager>().target.transform.position.z);
        // 设置子弹数据
        magic_point.GetComponent<WeaponCol>().SpawnBombEffect(magic_point.transform.position);
        // DestroyMagic enables the effect's collider after time seconds, then recycles it one
        // second later.
        StartCoroutine(DestroyMagic(time, magic_point));
    }

    //PlayGoblinMagic
    [NotObfuscatedCause("Because the method might be a animation method.")]
    public void PlayGoblinMagic(int amount)
    {
        if (GetComponent<HeroManager>().target == null)
        {
            return;
        }
        // Same placement and mirroring as PlayGraceRangerMagic, but with no luck roll, so amount
        // is used as given.
        magic_point_goblin = Instantiate(FXController.Instance.fx_point_goblin_magic, FXController.Instance.FXTransform.transform);
        magic_point_goblin.transform.position = new Vector3(GetComponent<HeroManager>().target.transform.position.x, GetComponent<HeroManager>().transform.position.y, GetComponent<HeroManager>().target.transform.position.z);
        float selfX=transform.position.x;
        float targetX=GetComponent<HeroManager>().target.transform.position.x;
        float multiplier=selfX<targetX?1:-1;
        magic_point_goblin.transform.localScale = new Vector3(multiplier, 1 , 1);
        StartCoroutine(GoblinBulletBurst(amount, magic_point_goblin));
    }

    /// <summary>
    /// 施加冲量移动，并在持续时间后停止
    /// </summary>
    /// <param name="targetPosition">目标位置</param>
    /// <param name="movementDuration">移动持续时间(秒)</param>
    /// <param name="power">冲量大小</param>
    public void LaunchAtTarget(float movementDuration, float power, Vector3 targetPosition)
    {
        // 计算方向并施加冲量
        rb.velocity = (targetPosition - transform.position).normalized * power;
        // 设置计时器停止移动
        Invoke(nameof(StopMoving), movementDuration);
    }

    /// <summary>
    /// 停止移动
    /// </summary>
    [NotObfuscatedCause("Because the method might be a method called through reflection.")]
    public void StopMoving()
    {
        // Reached through Invoke from LaunchAtTarget. It zeroes velocity and restores the drag
        // values cached in Start.
        rb.velocity = Vector3.zero;
        rb.drag = originalDrag; // 恢复原始线性阻力
        rb.angularDrag = originalAngularDrag; // 恢复原始角阻力
    }

    // 移动到怪物左右散开
    [NotObfuscatedCause("Because the method might be a animation method.")]
    public void JumpToMonster()
    {
        if (GetComponent<HeroManager>().target != null)
        {
            // Lands 30 units on the hero's current side of the target: +30 x when the hero is to
            // the right, -30 when left. Only x changes, because TweenToPosition keeps the hero's y
            // and z.
            if (transform.position.x > GetComponent<HeroManager>().target.transform.position.x)
            {
                TweenToPosition(0.2f, GetComponent<HeroManager>().target.transform.position + new Vector3(30, 0, 0));
            }
            else
            {
                TweenToPosition(0.2f, GetComponent<HeroManager>().target.transform.position - new Vector3(30, 0, 0));
            }
        }
    }

    /// <summary>
    /// A 0.1 s dash to the target's far side. DashBehindTarget derives the destination from the
    /// target itself rather than from the position passed in.
    /// </summary>
    [NotObfuscatedCause("Because the method might be a animation method.")]
    public void JumpToMonsterBack()
    {
        if (GetComponent<HeroManager>().target != null)
        {
            DashBehindTarget(0.1f, GetComponent<HeroManager>().target.transform.position);
        }
    }

    [NotObfuscatedCause("Because the method might be a animation method.")]
    public void RunToMonster()
    {
        if (GetComponent<HeroManager>().target == null)
        {
            return;
        }
        // Sets a velocity of 200 toward the target for 1.3 s, after which StopMoving zeroes it.
        LaunchAtTarget(1.3f, 200, GetComponent<HeroManager>().target.transform.position);
    }

    /// <summary>
    /// Only x is taken from targetPosition, with y and z kept at the hero's current values. The
    /// move runs linearly over time seconds.
    /// </summary>
    public void MoveToPosition(float time, Vector3 targetPosition)
    {
        // 那些重物体移动需要销毁原来的Tween
        if (tweener != null && tweener.IsActive())
        {
            tweener.Kill();
        }
        // 移动并保存Tween引用
        tweener = transform.DOMove(new Vector3(targetPosition.x, transform.position.y, transform.position.z), time)
                          .SetEase(Ease.Linear);
    }

    /// <summary>
    /// The same x-only linear move as MoveToPosition. The jump and dash helpers use this one.
    /// </summary>
    public void TweenToPosition(float time, Vector3 targetpostion)
    {
        if (tweener != null && tweener.IsActive())
        {
            tweener.Kill();
        }
        tweener = transform.DOMove(new Vector3(targetpostion.x, transform.position.y, transform.position.z), time)
                  .SetEase(Ease.Linear);
    }


    /// <summary>
    /// The reference is cleared only when a live tween was killed. A finished tween stays
    /// referenced, which the IsActive checks elsewhere tolerate.
    /// </summary>
    public void StopTween()
    {
        if (tweener != null && tweener.IsActive())
        {
            tweener.Kill();
            tweener = null;
        }
    }

    // 移动到目标身后
    public void DashBehindTarget(float time, Vector3 targetPosition)
    {
        if (GetComponent<HeroManager>().target == null)
        {
            return;
        }
        GameObject target = GetComponent<HeroManager>().target;
        Vector3 position = target.transform.position;
        Vector3 destination;
        // A true result puts the hero at -30 x and false at +30. With a monster at x 100 and
        // positive scale, the hero goes to x 70.
        if (DirectionHelper(target))
        {
            destination = position + new Vector3(-30, 0, 0);
        }
        else
        {
            destination = position + new Vector3(30, 0, 0);
        }
        TweenToPosition(time, destination);
    }

    /// <summary>
    /// Heroes are judged by their body child's x-scale sign and monsters by their own root scale.
    /// If neither applies or the body child is missing, it falls back to whether this hero is left
    /// of the target.
    /// </summary>
    private bool DirectionHelper(GameObject target)
    {
        if (target.GetComponent<HeroManager>() != null)
        {
            Transform image = target.transform.Find(Strings.StringTable.BodyChildName());
            if (image != null)
            {
                return image.localScale.x > 0;
            }
        }
        else if (target.GetComponent<MonsterManager>() != null)
        {
            Transform selftrans = target.transform;
            if (selftrans != null)
            {
                return selftrans.localScale.x > 0;
            }
        }
        return transform.position.x < target.transform.position.x;
    }

    private void GoblinBullet(GameObject obj)
    {
        Vector3 position = obj.transform.position;
        // Fires from the effect's first child when it has one, otherwise from the effect's root.
        if (obj.transform.childCount > 0)
        {
            position = obj.transform.GetChild(0).position;
        }
        string guid = GetComponent<HeroManager>().guid;
        GameObject weapon = GetComponent<HeroManager>().weapon_col.gameObject;
        GameObject bullet = WeaponPool.Instance.RentFromPool(guid, weapon, MainController.Instance.GameScene.transform.Find("BulletContainer"));
        bullet.transform.position = position;
        // Copying the effect's ±1 x scale mirrors the bullet to match the effect's direction.
        bullet.transform.localScale = new Vector3(obj.transform.localScale.x, 1, 1);
        WeaponCol mWeaponCol = bullet.GetComponent<WeaponCol>();
        // damageFixMul is set to 1 here, unlike GunAttack's decaying factor, and these bullets
        // fall under gravity.
        mWeaponCol.damageFixMul=1;
        mWeaponCol.isBulletStart = true;
        mWeaponCol.isInstantiate = true;
        mWeaponCol.isGoblinBullet=true;
        mWeaponCol.bulletDisapearTime = 5f;
        Rigidbody bulletRb = bullet.GetComponent<Rigidbody>();
        bulletRb.isKinematic = false;
        bulletRb.useGravity = true;
        bullet.GetComponent<BoxCollider>().enabled = true;
        // The point passed to LaunchSpread is 20 units above the effect's root, even when the
        // bullet starts at the child.
        Vector3 launchDirection = obj.transform.position + new Vector3(0, 20, 0);
        mWeaponCol.LaunchSpread(launchDirection);
        mWeaponCol.EnableSprite();

        // 设置子弹自动回收
        WeaponAutoReturn autoReturn = bullet.GetComponent<WeaponAutoReturn>();
        if (autoReturn != null)
        {
            autoReturn.StartTimerAt(5f); // 5秒后自动回收
        }
    }

    // 按次数连续发射子弹，结束后销毁特效
    IEnumerator GoblinBulletBurst(int count, GameObject obj)
    {
        // With count 3, bullets fire at 0.2, 0.3 and 0.4 s. After a further 0.1 s and 1 s wait,
        // the effect is destroyed at about 1.5 s.
        yield return new WaitForSeconds(0.2f);
        for (int i = 0; i < count; i++)
        {
            // If the effect is destroyed elsewhere mid-burst, bullets stop, but the loop still
            // runs its remaining waits.
            if (obj != null)
            {
                GoblinBullet(obj);
            }
            yield return new WaitForSeconds(0.1f);
        }
        yield return new WaitForSeconds(1f);
        if (obj != null)
        {
            Destroy(obj);
        }
    }

    // GunAttack
    IEnumerator GunAttack(float offSetAngle, float time, float damageFix)
    {
        // Waits the per-bullet delay from ShootBullet before renting, so each bullet reads
        // weapon_col's position at its own fire time.
        yield return new WaitForSeconds(time);
        string guid = GetComponent<HeroManager>().guid;

        GameObject weapon = GetComponent<HeroManager>().weapon_col.gameObject;
        GameObject bullet = WeaponPool.Instance.RentFromPool(guid, weapon, MainController.Instance.GameScene.transform.Find("BulletContainer"));
        bullet.transform.position = GetComponent<HeroManager>().weapon_col.transform.position;
        bullet.GetComponent<WeaponCol>().damageFixMul = damageFix;
        bullet.GetComponent<WeaponCol>().isBulletStart = true;
        bullet.GetComponent<WeaponCol>().isInstantiate = true;
        bullet.GetComponent<WeaponCol>().bulletDisapearTime = 10;
        Rigidbody bulletRb = bullet.GetComponent<Rigidbody>();
        bulletRb.isKinematic = false;
        bulletRb.useGravity = true;
        bullet.GetComponent<BoxCollider>().enabled = true;
        // The angle offset computed in ShootBullet is applied here.
        bullet.GetComponent<WeaponCol>().AimAtHeroFlat(offSetAngle);
        bullet.GetComponent<WeaponCol>().EnableSprite();
        //添加子弹自动回收
        WeaponAutoReturn autoReturn = bullet.GetComponent<WeaponAutoReturn>();
        if (autoReturn != null)
        {
            autoReturn.StartTimerAt(10f);
        }
    }

    // Release the effect anim
    IEnumerator DestroyMagic(float time, GameObject obj)
    {
        yield return new WaitForSeconds(time);
        // The collider is enabled after time seconds and stays on for one second. The effect then
        // goes back to the pool, or is destroyed if it has no WeaponAutoReturn.
        obj.GetComponent<BoxCollider>().enabled = true;
        yield return new WaitForSeconds(1.0f);
        WeaponAutoReturn autoReturn = obj.GetComponent<WeaponAutoReturn>();
        if (autoReturn != null)
        {
            autoReturn.ReturnToPool();
        }
        else
        {
            Destroy(obj);
        }
    }
}
