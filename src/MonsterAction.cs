/*
 * Drives one monster's attacks and movement. Bullets and effects are clones of the
 * MonsterManager's weapon colliders, spawned with staggered coroutines. Movement uses either a
 * DOTween move along x or a rigidbody velocity dash that MoveTowardPoint starts and StopMoving
 * ends through Invoke. Awake must run first, since it caches the drag values StopMoving restores.
 * TeleportToBack and TeleportToTarget share teleportObj, which is consumed and cleared on
 * teleport, and every "which side" choice goes through BackOrFrontCheck.
 */
using System.Collections;
using DG.Tweening;
using Strings;
using UnityEngine;

// 动作集合
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class MonsterAction : MonoBehaviour {
    // 子弹数量
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public float bullet_num = 1;

    // 钢体物理力
    private Rigidbody rb;

    // 阻力
    private float drag;

    // 角阻力
    private float angularDrag;

    // 传送目标
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject teleportObj;

    // 特效对象
    private GameObject magic_obj1, magic_obj2, magic_obj3;
    
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    void Awake() {
        // 得到该物体的钢体
        rb = GetComponent<Rigidbody>();

        // 保存钢体阻力
        drag = rb.drag;

        // 保存钢体角速度
        angularDrag = rb.angularDrag;
    }

    // 远程子弹
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because the method might be a animation method.")]
    public void ShootBullet(float branching_factor) {
        // The int counter is compared with the float bullet_num, so 2.5 fires three bullets (0, 1,
        // 2) and zero or less fires none. With branching_factor 1 and three bullets, speeds are 1,
        // 1.4 and 1.8 and delays are 0, 0.1 and 0.2 seconds.
        for (int i = 0; i < bullet_num; i++) {
            // Each bullet gets its own coroutine, so the shots overlap instead of blocking one
            // another.
            StartCoroutine(ShootBulletDelayed(1f + i * 0.4f * branching_factor, 0.1f * i));
        }
    }

    // 延迟射击子弹
    private IEnumerator ShootBulletDelayed(float speed, float delay) {
        yield return new WaitForSeconds(delay);
        ShootSingleBullet(speed);
    }

    // 附加子弹
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because the method might be a animation method.")]
    public void ShootExtraBullet(float branching_factor) {
        for (int i = 0; i < bullet_num; i++) {
            // Same speed and delay spread as ShootBullet, but every extra bullet passes a fixed
            // 0.1 duration to LaunchAtTarget.
            StartCoroutine(ShootExtraBulletDelayed(1f + i * 0.4f * branching_factor, 0.1f * i, 0.1f));
        }
    }

    // 附加子弹延迟生成
    private IEnumerator ShootExtraBulletDelayed(float speed, float delay, float duration) {
        yield return new WaitForSeconds(delay);
        ShootExtraSingleBullet(speed, duration);
    }

    // 向目标前进
    public void DashBehindTarget(float run_time) {
        if (GetComponent<MonsterManager>().target == null) {
            return;
        }

        // 目标对象
        GameObject target = GetComponent<MonsterManager>().target;

        // 目标与怪物位置
        Vector3 targetPos = target.transform.position;

        // 后方-前方判断
        Vector3 move_vec;
        // True puts the spot 30 units toward -x of the target, false 30 toward +x. With the target
        // at x 100 that is 70 or 130.
        if (BackOrFrontCheck(target)) {
            move_vec = targetPos + new Vector3(-30f, 0, 0);
        } else {
            move_vec = targetPos + new Vector3(30f, 0, 0);
        }
        // Only the x of move_vec is used, because MoveToPosition keeps the monster's own y and z.
        MoveToPosition(run_time, move_vec);
    }

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    // 向目标冲刺
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because the method might be a animation method.")]
    public void RunToHero(float run_time) {
        MonsterManager mm = GetComponent<MonsterManager>();
        if (mm.target == null) {
            return;
        }

        // 死亡或受伤不移动
        if (mm.monsterUnit.IsBuffActive(StringTable.GetString202()) || mm.monsterUnit.IsBuffActive(StringTable.GetString207())) {
            // Ends any running dash and restores the rigidbody settings instead of starting a new
            // dash while either buff is active.
            StopMoving();
            return;
        }
        
        // 确定冲刺方向
        if (mm.target.transform.position.x > transform.position.x) {
            MoveTowardPoint(run_time, 160f, mm.target.transform.position + new Vector3(200, 0, 0));
        } else {
            MoveTowardPoint(run_time, 160f, mm.target.transform.position - new Vector3(200, 0, 0));
        }
    }

    // 传送到目标身后
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because the method might be a animation method.")]
    public void TeleportToBack() {
        // teleportObj is a public field and must be assigned before this call. TeleportToTarget
        // clears it again.
        if (teleportObj == null) {
            return;
        }

        // 目标与怪物位置
        Vector3 targetPos = teleportObj.transform.position;

        // 后方-前方判断
        Vector3 teleportPos;
        if (BackOrFrontCheck(teleportObj)) {
            teleportPos = targetPos + new Vector3(-30f, 0, 0);
        } else {
            teleportPos = targetPos + new Vector3(30f, 0, 0);
        }
        // Besides moving, this makes teleportObj the new MonsterManager target.
        TeleportToTarget(teleportPos);
    }

    // 在目标的位置生成特效
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because the method might be a animation method.")]
    public void PlayPointMagic(float time) {
        if (GetComponent<MonsterManager>().target == null) {
            return;
        }

        // 生成指定位置的特效
        magic_obj1 = Instantiate(GetComponent<MonsterManager>().weapon_col.gameObject, FXController.Instance.FXTransform.transform);
        // Takes x and z from the target but y from the monster, which keeps the effect at the
        // monster's height.
        magic_obj1.transform.position = new Vector3(GetComponent<MonsterManager>().target.transform.position.x, GetComponent<MonsterManager>().transform.position.y, GetComponent<MonsterManager>().target.transform.position.z);
        magic_obj1.GetComponent<MonsterWeaponCol>().SpawnParticleAt(magic_obj1.transform.position, 1);

        // magic_obj1 is overwritten on every call, but the coroutine holds its own reference, so
        // earlier clones are still enabled and destroyed.
        StartCoroutine(PlayMagic(time, magic_obj1));
    }

    // 方向特效
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because the method might be a animation method.")]
    public void PlayDirectionMagic(float time) {
        // 如果没有目标则不生成
        if (GetComponent<MonsterManager>().target == null) {
            return;
        }

        // 生成指定位置的特效
        magic_obj2 = Instantiate(GetComponent<MonsterManager>().weapon_col.gameObject, FXController.Instance.FXTransform.transform);
        Debug.Log("PlayDirectionMagicinstant");
        magic_obj2.transform.position = GetComponent<MonsterManager>().weapon_col.transform.position;
        // +1 when the target is right of the weapon collider, otherwise -1, including when both x
        // values are equal.
        int direc = GetComponent<MonsterManager>().target.transform.position.x > GetComponent<MonsterManager>().weapon_col.transform.position.x ? 1 : -1;
        foreach (Transform item in magic_obj2.transform) {
            // Mirrors every direct child horizontally to face the target. The particles receive
            // the opposite sign, -direc.
            item.localScale = new Vector3(direc, 1, 1);
        }
        magic_obj2.GetComponent<MonsterWeaponCol>().SpawnParticleAt(magic_obj2.transform.position, -direc);

        StartCoroutine(PlayDirectionEffect(time, magic_obj2));
    }

    // 跳跃到目标的位置
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because the method might be a animation method.")]
    public void JumpToHero() {
        if (GetComponent<MonsterManager>().target != null) {
            // A monster right of the target lands 30 units right of it, and one left of it lands
            // 30 left, so it stays on its own side.
            if (transform.position.x > GetComponent<MonsterManager>().target.transform.position.x) {
                MoveToPosition(0.2f, GetComponent<MonsterManager>().target.transform.position + new Vector3(30, 0, 0));
            } else {
                MoveToPosition(0.2f, GetComponent<MonsterManager>().target.transform.position - new Vector3(30, 0, 0));
            }
        }
    }

    // 播放状态机激光移动特效
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because the method might be a animation method.")]
    public void PlayLaserMoveMagic(float time) {
        // 如果没有目标则不生成
        if (GetComponent<MonsterManager>().target == null) {
            return;
        }

        // 生成指定位置的特效
        magic_obj3 = Instantiate(GetComponent<MonsterManager>().weapon_col.gameObject, FXController.Instance.FXTransform.transform);
        // Unlike PlayPointMagic, this clone starts at the weapon collider, not under the target.
        magic_obj3.transform.position = GetComponent<MonsterManager>().weapon_col.transform.position;
        magic_obj3.GetComponent<MonsterWeaponCol>().SpawnParticleAt(magic_obj3.transform.position, 1);

        StartCoroutine(PlayMagic(time, magic_obj3));
    }

    // 播放特效
    private IEnumerator PlayMagic(float time, GameObject magic_obj) {
        yield return new WaitForSeconds(time);
        // The clone's BoxCollider is switched on only after `time` seconds, and the clone is
        // destroyed one second later.
        magic_obj.GetComponent<BoxCollider>().enabled = true;

        yield return new WaitForSeconds(1f);
        Destroy(magic_obj);
    }

    // 播放方向特效
    private IEnumerator PlayDirectionEffect(float time, GameObject magic_obj) {
        yield return new WaitForSeconds(time);
        // Same enable-then-destroy timing as PlayMagic.
        magic_obj.GetComponent<BoxCollider>().enabled = true;

        yield return new WaitForSeconds(1f);
        Destroy(magic_obj);
    }

    // 单向射击子弹
    private void ShootSingleBullet(float speed) {
        if (GetComponent<MonsterManager>().weapon_col != null && GetComponent<MonsterManager>() != null) {
            GameObject bullet_obj = Instantiate(GetComponent<MonsterManager>().weapon_col.gameObject, MainController.Instance.GameScene.transform.Find("BulletPool"));
            bullet_obj.transform.position = GetComponent<MonsterManager>().weapon_col.transform.position;
            // These flags are set on the clone before launching it, so it leaves with physics
            // running and its collider on.
            bullet_obj.GetComponent<MonsterWeaponCol>().isBulletStart = true;
            bullet_obj.GetComponent<Rigidbody>().isKinematic = false;
            bullet_obj.GetComponent<BoxCollider>().enabled = true;
            bullet_obj.GetComponent<MonsterWeaponCol>().LaunchTowardTarget(speed);
            bullet_obj.GetComponent<MonsterWeaponCol>().EnableSpriteOnActivate();
        }
    }

    // 附加子弹生成
    private void ShootExtraSingleBullet(float speed, float duration) {
        if (GetComponent<MonsterManager>().extra_weapon_col != null && GetComponent<MonsterManager>() != null) {
            GameObject bullet_obj = Instantiate(GetComponent<MonsterManager>().extra_weapon_col.gameObject, MainController.Instance.GameScene.transform.Find("BulletPool"));
            bullet_obj.transform.position = GetComponent<MonsterManager>().extra_weapon_col.transform.position;
            bullet_obj.GetComponent<MonsterWeaponCol>().isBulletStart = true;
            bullet_obj.GetComponent<Rigidbody>().isKinematic = false;
            bullet_obj.GetComponent<BoxCollider>().enabled = true;
            // Uses LaunchAtTarget with a duration, where the plain bullet uses LaunchTowardTarget
            // with speed only.
            bullet_obj.GetComponent<MonsterWeaponCol>().LaunchAtTarget(speed, duration);
            bullet_obj.GetComponent<MonsterWeaponCol>().EnableSpriteOnActivate();
        }
    }

    // 瞬移
    public void TeleportToTarget(Vector3 pos) {
        // pos is applied directly, with no tween and no side check.
        transform.position = pos;

        // 清空目标
        GetComponent<MonsterManager>().target = teleportObj;
        // Clearing the field makes the next TeleportToBack return early until teleportObj is
        // assigned again.
        teleportObj = null;
    }

    // 移动到指定距离
    public void MoveToPosition(float time, Vector3 pos) {
        // y轴与玩家相同
        transform.DOMove(new Vector3(pos.x, transform.position.y, transform.position.z), time, false).SetEase(Ease.InOutSine);
    }

    // 向目标位置冲刺
    public void MoveTowardPoint(float time, float speed, Vector3 pos) {
        // 线性移动
        Vector3 dir = (pos - transform.position).normalized;
        Debug.Log("Throw" + dir.ToString());
        // 正规化取得方向
        rb.velocity = (new Vector3(pos.x, 0, 0) - new Vector3(transform.position.x, 0, 0)).normalized * speed;
        Debug.Log("Throw" + rb.velocity.ToString());

        // Zero drag keeps the velocity from decaying. Gravity off and frozen Y/Z keep the dash
        // flat until StopMoving.
        rb.drag = 0;
        rb.angularDrag = 0;
        rb.useGravity = false;
        rb.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
        // StopMoving is invoked by name, so renaming it breaks the call. Repeated dashes queue
        // several invokes, and the earliest one ends the dash.
        Invoke("StopMoving", time);
    }

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because the method might be a method called through reflection.")]
    public void StopMoving() {
        // Restores the values cached in Awake and unfreezes Y. Z position and rotation stay
        // frozen.
        rb.drag = drag;
        rb.useGravity = true;
        rb.angularDrag = angularDrag;
        rb.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
    }

    // 后方-前方判断
    private bool BackOrFrontCheck(GameObject obj) {
        // For heroes, facing comes from the x scale of the body child found by name, and a
        // positive scale returns true. Example: body scale x 1 makes DashBehindTarget aim at the
        // target's x minus 30.
        if (obj.GetComponent<HeroManager>() != null) {
            Transform target;
            if ((target = obj.transform.Find(StringTable.BodyChildName())) != null) {
                return target.localScale.x > 0;
            }
        } else if (obj.GetComponent<MonsterManager>() != null) {
            Transform target;
            if ((target = obj.transform) != null) {
                return target.localScale.x > 0;
            }
        }

        // Fallback for any other object, or a hero without a body child: true when this monster is
        // left of obj.
        return transform.position.x < obj.transform.position.x;
    }

}
