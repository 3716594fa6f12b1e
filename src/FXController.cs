/*
 * Keeps references to effect prefabs and spawns them into the scene. LoadEffectPrefabs fills the
 * prefab fields from Resources, and the Spawn methods then instantiate a given prefab at a target
 * position, usually placing the copy under the shared FXTransform container. Bubble effects go
 * through a per-prefab queue: SpawnBubbleAt takes an instance from the queue or makes a new one,
 * and ReturnToPool deactivates an instance and queues it again, up to ten per prefab. The object
 * most recently created by SpawnAtSelfWithDepth is stored in fx_mouse_follow_obj, and LateUpdate
 * moves it to the mouse position every frame. Other code reaches the controller through the static
 * Instance property, which finds the scene's FXController on first use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using OPS.Obfuscator.Attribute;

public class FXController : MonoBehaviour
{
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject FXTransform;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_lvup;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_heal;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_monster_born;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_coin;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_honor;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_gem;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_item;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_teamup;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_disteamup;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_wait_to_register;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_finger;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_empty_room_arrow;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_emoji_sleep;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_emoji_sleepy;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_emoji_dead;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_emoji_storage;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_emoji_shackle;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_emoji_fear;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_spirite;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_smoke;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_hero_born;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_boss_born;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_damage_word;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_evade_word;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_shield_word;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_stone_magic_explode;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_treasure;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_run_smoke;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_coin_particle;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_mouse_follow_light;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_mouse_follow_obj;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_slime_fragment;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_beAttack;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_buff_frozen;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_buff_burn;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_buff_poison;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_buff_love;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_buff_coin_mark;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_buff_stun;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_ui_magic_field;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_gain_shield;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_magic_shield;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_magic_firewall;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_shield_beAttack;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_shield_buff;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_rage;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_card_apply;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_event_burning_particle;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_event_heroic_spirit_smoke;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_event_demon_gift;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_bless_light;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_point_goblin_magic;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_point_grace_magic;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject fx_ui_patrol_range;

    /// <summary>
    /// Filled only at the end of LoadEffectPrefabs, so it stays null until that method has run.
    /// </summary>
    private AnimatorUtil animator;
    /// <summary>
    /// Cached singleton reference behind Instance. It can also be set directly through the Instance
    /// setter.
    /// </summary>
    private static FXController _instance;
    public static FXController Instance
    {
        get
        {
            // Unity's overloaded == treats a destroyed component as null, so after the cached
            // controller is destroyed the getter searches the scene again. If no active
            // FXController exists, FindObjectOfType returns null and Instance stays null.
            if (_instance == null)
            {
                _instance = FindObjectOfType<FXController>();
            }
            return _instance;
        }
        // Lets other code register or swap the controller explicitly. A later null assignment
        // makes the getter search the scene again on the next read.
        set {
            _instance = value;

        }
        
    }
    /// <summary>
    /// Must run before the prefab fields are handed to the spawn methods. Otherwise those fields
    /// keep whatever the inspector held, and GameObject.Instantiate throws on a null prefab.
    /// Calling it again reloads every listed field.
    /// </summary>
    public void LoadEffectPrefabs()
    {
        fx_lvup = Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_LVUP);
        fx_heal = Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_HEAL);
        fx_monster_born = Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_MONSTER_FOUND);
        fx_coin = Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_COIN);
        fx_honor = Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_HONOR);
        fx_treasure = Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_TREASURE);
        fx_gem = Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_GEM);
        fx_item = Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_ITEM);
        fx_teamup = Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_TEAM_UP);
        fx_disteamup = Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_DIS_TEAM_UP);
        fx_wait_to_register = Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_WAIT_REGISTER);
        fx_finger = Resources.Load<GameObject>(FilePath.ANIMATION_FINGER);
        fx_empty_room_arrow = Resources.Load<GameObject>(FilePath.ANIMATION_EMPTY_ROOM_ARROW);
        fx_emoji_sleep = Resources.Load<GameObject>(FilePath.ANIMATION_EMOJI_SLEEP);
        fx_emoji_sleepy = Resources.Load<GameObject>(FilePath.ANIMATION_EMOJI_SLEEPY);
        fx_emoji_dead = Resources.Load<GameObject>(FilePath.ANIMATION_EMOJI_DEAD);
        fx_emoji_storage = Resources.Load<GameObject>(FilePath.ANIMATION_EMOJI_STORAGE);
        fx_emoji_shackle = Resources.Load<GameObject>(FilePath.ANIMATION_EMOJI_SHACKLE);
        fx_emoji_fear = Resources.Load<GameObject>(FilePath.ANIMATION_EMOJI_FEAR);
        fx_spirite = Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_SPIRITE);
        fx_smoke = Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_SMOKE);

        fx_hero_born= Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_HERO_BORN);
        fx_boss_born = Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_BOSS_BORN);

        fx_damage_word = Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_DAMAGE_WORD);
        fx_evade_word= Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_EVADE_WORD);
        fx_stone_magic_explode= Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_STONE_MAGIC_EXPLODE);
        fx_run_smoke = Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_RUNNING_SMOKE);
        fx_coin_particle = Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_COIN_PARTICLE);
        fx_mouse_follow_light = Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_MOUSE_FOLLOW_LIGHT);
        fx_slime_fragment= Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_SLIME_FRAGMENT);
        fx_beAttack=Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_BEATTACK_HIT);

        fx_buff_frozen=Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_BUFF_FROZE);
        fx_buff_burn=Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_BUFF_BURN);
        fx_buff_poison=Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_BUFF_POISON);
        fx_buff_love=Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_BUFF_LOVE);
        fx_buff_coin_mark=Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_BUFF_COIN_MARK);
        fx_buff_stun=Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_BUFF_STUN);

        fx_ui_magic_field=Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_UI_MAGIC_FIELD);
        fx_shield_word = Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_SHIELD_WORD);
        fx_gain_shield=Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_GAIN_SHIELD);
        fx_magic_shield= Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_MAGIC_SHIELD);
        fx_shield_beAttack= Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_SHIELD_BEATTACK);
        fx_shield_buff = Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_BUFF_SHIELD);
        fx_rage=Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_RAGE);

        fx_card_apply=Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_CARD_APPLY);
        fx_event_burning_particle=Resources.Load<GameObject>(FilePath.ANIMATION_EVENT_BURNING_PARTICLE);
        fx_event_heroic_spirit_smoke=Resources.Load<GameObject>(FilePath.ANIMATION_EVENT_HEROIC_SPIRIT_SMOKE);
        fx_event_demon_gift=Resources.Load<GameObject>(FilePath.ANIMATION_EVENT_DEMON_GIFT);
        fx_bless_light=Resources.Load<GameObject>(FilePath.ANIMATION_BLESS_LIGHT);

        fx_point_goblin_magic=Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_POINT_GOBLIN_MAGIC);
        fx_point_grace_magic=Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_POINT_GRACE_MAGIC);
        fx_ui_patrol_range=Resources.Load<GameObject>(FilePath.ANIMATION_EFFECT_UI_PATROL_RANGE);

        // Fetches the AnimatorUtil on this GameObject, adding one first if none is present, and
        // keeps it in animator.
        animator = this.gameObject.GetOrAddComponent<AnimatorUtil>();
            
        
    }
    /// <summary>
    /// Creates the copy at the parent's position and rotation, but it is not parented to it: the
    /// copy lives under FXTransform and only its z is shifted. With the default zOffset and a
    /// parent at (1, 2, 0), the result sits at (1, 2, -15). The copy does not follow the parent
    /// afterwards.
    /// </summary>
    public GameObject SpawnAtTransformWithDepth(GameObject prefab, Transform parent, float zOffset = 15f)
    {
        GameObject fxInstance = GameObject.Instantiate(prefab, parent.position, parent.rotation);
        // Setting transform.parent keeps the world position, so the copy stays where Instantiate
        // put it while moving into the container.
        fxInstance.transform.parent = FXTransform.transform;
        fxInstance.SetActive(true);
        // Changes only z. A negative zOffset pushes the copy the other way, so zOffset = -5 with
        // the parent at z = 0 gives z = 5.
        fxInstance.transform.position = new Vector3(fxInstance.transform.position.x, fxInstance.transform.position.y, fxInstance.transform.position.z-zOffset);
        return fxInstance;
    }
    /// <summary>
    /// Unity's Destroy is deferred until the end of the current frame, so obj is still usable for
    /// the rest of this frame. It does not go through the pool, even for instances obtained from
    /// SpawnBubbleAt.
    /// </summary>
    public void DestroyEffect(GameObject obj)
    {
        GameObject.Destroy(obj);
    }

    //特效预制体的临时储存池
    private Dictionary<GameObject, Queue<GameObject>> fxInstancePool = new Dictionary<GameObject, Queue<GameObject>>();
    /// <summary>
    /// Per-prefab cap on queued instances. When a queue already holds ten, ReturnToPool destroys
    /// the eleventh returned instance instead of queuing it.
    /// </summary>
    private const int MaxPoolSize = 10;

    // 从池中获取或实例化特效对象
    private GameObject GetOrInstantiateFromPool(GameObject prefab)
    {
        // Queues are keyed by prefab reference, so only returns made with the same prefab object
        // can be reused here. A prefab with no queue, or an empty queue, falls through to a fresh
        // Instantiate.
        if (fxInstancePool.TryGetValue(prefab, out Queue<GameObject> pool) && pool.Count > 0)
        {
            var reusedFx = pool.Dequeue();
            // A queued instance may have been destroyed by other code since it was returned. Unity
            // then reports it as null, so it is dropped and a new instance is made instead,
            // without dequeuing further entries.
            if (reusedFx != null)
            {
                // A reused instance may still carry animation state from its last use, so a
                // BubbleText on it is reset before the instance is reactivated.
                BubbleText bubbleText = reusedFx.GetComponent<BubbleText>();//重置动画播放
                if (bubbleText != null)
                {
                    bubbleText.ResetAndRecycle();
                }

                reusedFx.SetActive(true);
                return reusedFx;
            }
        }

        // A fresh instance is created at the prefab's own position and keeps the prefab's active
        // state. SpawnBubbleAt activates it and places it at the target afterwards.
        GameObject fxInstance = GameObject.Instantiate(prefab);
        fxInstance.transform.parent = FXTransform.transform;
        return fxInstance;
    }

    /// <summary>
    /// Pooled counterpart of the other spawn methods. The instance is positioned at the target but
    /// stays under FXTransform, so it does not follow the target afterwards. The prefab passed here
    /// is handed to BubbleText so the later return can use the same dictionary key.
    /// </summary>
    public GameObject SpawnBubbleAt(GameObject prefab, Transform target)
    {
        GameObject fxInstance = GetOrInstantiateFromPool(prefab);

        // Only the position is copied. Rotation comes from the prefab on a fresh instance, or from
        // its last use on a reused one.
        fxInstance.transform.position = target.position;
        fxInstance.SetActive(true);

        // Any prefab can be spawned here. Prefabs without a BubbleText get one added, so the
        // instance is always handed to ScheduleAutoReturn.
        BubbleText bubbleText = fxInstance.GetComponent<BubbleText>();
        if (bubbleText == null)
        {

            bubbleText = fxInstance.AddComponent<BubbleText>();
        }
        // Always receives the original prefab, never the instance. ReturnToPool needs that prefab
        // as its key, and keying by the instance would give each object its own queue that no
        // spawn ever reads.
        bubbleText.ScheduleAutoReturn(prefab);

        return fxInstance;
    }

    // 回收特效实例到池中
    [NotObfuscatedCause("Because the method might be a method called through reflection.")]
    public void ReturnToPool(GameObject prefab, GameObject obj)
    {
        // A null or already destroyed object is ignored, so calling this late, after the object
        // has been destroyed elsewhere, is harmless.
        if (obj == null) return;
        

        // 获取BubbleText组件
        BubbleText bubbleText = obj.GetComponent<BubbleText>();
        if (bubbleText != null)
        {
            // The BubbleText is stopped before deactivation, so a pending return it scheduled does
            // not run on an object that is already queued.
            bubbleText.AbortAndRecycle();
        }

        // 禁用对象并重置父级
        obj.SetActive(false);
        // Moves the object back under the container in case other code reparented it while it was
        // active. Its world position stays where it was.
        obj.transform.parent = FXTransform
            .transform;

        // 回收到池
        if (!fxInstancePool.ContainsKey(prefab))
        {
            // A queue is created lazily on the first return for a prefab, so SpawnBubbleAt finds
            // an empty or missing queue until something has been returned.
            fxInstancePool[prefab] = new Queue<GameObject>();
        }
        // Nothing checks whether obj is already queued, so returning the same object twice puts it
        // in the queue twice. For example, with eight entries queued, a return brings the count to
        // nine, and at ten further returns go to the destroy branch.
        if (fxInstancePool[prefab].Count < MaxPoolSize)
        {
            fxInstancePool[prefab].Enqueue(obj);
        }
        else
        {
            // Unity's Destroy here removes the GameObject at the end of the frame. It is already
            // inactive and never enters the queue.
            Destroy(obj); // 池子满了就销毁
        }
    }

    /// <summary>
    /// Unlike the other spawn helpers, this makes the copy a child of target, so it moves with the
    /// target and is destroyed together with it. It starts exactly at the target's position and
    /// rotation.
    /// </summary>
    public GameObject SpawnUnderParent(GameObject prefab, Transform target)//将prefab实例化为target的子对象
    {
        GameObject fxInstance = GameObject.Instantiate(prefab, target.position, target.rotation);
        fxInstance.transform.parent = target;
        fxInstance.SetActive(true);
        return fxInstance;
    }
    /// <summary>
    /// The copy takes the parent's position and rotation, is moved under FXTransform, and is then
    /// shifted by offset in world axes. The parent's rotation does not turn the offset, and the
    /// copy does not follow the parent afterwards.
    /// </summary>
    public GameObject SpawnWithOffset(GameObject prefab, Transform parent, Vector3 offset)
    {
        GameObject fxInstance = GameObject.Instantiate(prefab, parent.position, parent.rotation);
        fxInstance.transform.parent = FXTransform.transform;
        fxInstance.SetActive(true);
        // Adds each component of offset in world space. A parent at (2, 3, 0) with offset (0, 1,
        // -5) gives (2, 4, -5).
        fxInstance.transform.position = new Vector3(fxInstance.transform.position.x+offset.x, 
            fxInstance.transform.position.y+offset.y, fxInstance.transform.position.z+offset.z);
        return fxInstance;
    }

    /// <summary>
    /// Spawns at this controller's own transform with no rotation, shifted by offsetZ on z. For
    /// example, a controller at (0, 0, 10) with offsetZ = -2 gives z = 8. The instance becomes the
    /// mouse follower for LateUpdate.
    /// </summary>
    public GameObject SpawnAtSelfWithDepth(GameObject prefab, float offsetZ = 0f)
    {
        // 创建特效实例
        GameObject fxInstance = GameObject.Instantiate(prefab, this.transform.position, Quaternion.identity);
        // Reparenting after Instantiate keeps the world position, so the z shift on the next line
        // applies to the spawn position.
        fxInstance.transform.parent = FXTransform.transform;
        fxInstance.transform.position = new Vector3(fxInstance.transform.position.x, fxInstance.transform.position.y, fxInstance.transform.position.z + offsetZ);
        fxInstance.SetActive(true);

        // Only one follower is tracked. A second call replaces the reference, and the earlier
        // instance is not destroyed: it stays where it was last moved.
        fx_mouse_follow_obj = fxInstance;

        return fxInstance;
    }

    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    void LateUpdate()
    {
        if (fx_mouse_follow_obj != null)
        {
            // Copies x and y from GetMouseWorldPos evaluated against this transform and keeps the
            // follower's own z, so the depth chosen through offsetZ at spawn is preserved.
            fx_mouse_follow_obj.transform.position = new Vector3(CommonUtility.GetMouseWorldPos(this.transform).x, CommonUtility.GetMouseWorldPos(this.transform).y, fx_mouse_follow_obj.transform.position.z);
        }
    }
}
