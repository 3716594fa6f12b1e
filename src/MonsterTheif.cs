/*
 * Handles a thief monster that can be shackled to a tax station. ShackleAtTaxStation puts it in
 * the slave state: it stops the monster, makes its collider ignore layers 8 and 9, sets hp very
 * high, and stores the station's guid in monsterUnit.bindGuid. RestoreFromSave sets the same slave
 * state again, and BindDecorate turns the saved guid back into the station component 0.1 s later.
 * LateUpdate keeps the shackle emoji in step with the slave flag. When the monster is dead and not
 * a slave, LateUpdate counts toward removal, and DestroySelf unlinks the station and removes the
 * object.
 */
using DG.Tweening;
using System;
using UnityEngine;

/// <summary>
/// 怪物小偷
/// </summary>
public class MonsterTheif : MonsterManager
{
    public DecorateTaxStation taxStation;
    public float patrolTimer;
    public float deadTimer;
    public bool hasDroppedLootOnLanding;
    public float patrol_time = 10;
    /// <summary>
    /// Time in seconds, summed from frame deltas, that the monster must stay dead and unshackled
    /// before DestroySelf runs. 1800 s is 30 minutes.
    /// </summary>
    private const float removeTime = 1800f; // 移除时间
    /// <summary>
    /// Limits emoji checks to about once per second instead of once per frame.
    /// </summary>
    private float emojiTimer = 0;

    protected override void OnCollisionExit(Collision collision)
    {
        base.OnCollisionExit(collision);
    }

    public void BindDecorate()
    {
        // If no cached object matches the guid, taxStation keeps its current value.
        GameObject _go = TownMng.Instance.GetCachedObject(monsterUnit.bindGuid);
        Debug.Log("绑定       :" + _go);
        if (_go != null)
        {
            taxStation = _go.GetComponent<DecorateTaxStation>();
        }
    }
    protected override void OnCollisionEnter(Collision collision)
    {
        base.OnCollisionEnter(collision);
        if (monsterUnit.isSlave == true)
        {
            // The mask (1<<8)|(1<<9) = 768 excludes layers 8 and 9. It is set again on each
            // collision while the monster is a slave.
            gameObject.GetComponent<CapsuleCollider>().excludeLayers = (1 << 8) | (1 << 9);
        }
    }

    //  绑定道具
    private void OnTriggerEnter(Collider other)
    {
        if (monsterType == MonsterKind.theif && monsterUnit.isSlave == true
             && other.gameObject.tag == GameTag.ItemTag)
        {
            ItemManager fruit = other.gameObject.GetComponent<ItemManager>();
            if (fruit != null)
            {
                string itemID = fruit.itemUnit.itemID;
                // Items with these three IDs are ignored. Any other item gets the hover call and
                // the thief tween.
                if (itemID != nameof(ThiefIgnoredItem.b_6g)
                  && itemID != nameof(ThiefIgnoredItem.b_6c)
                  && itemID != nameof(ThiefIgnoredItem.b_6d))
                {
                    fruit.OnMouseEnter();
                    TweenHelper.RewindAndPlayTween(transform.Find(GameTag.VisualChild).gameObject, MonsterKind.theif.ToString());
                }
            }
        }
    }

    //摧毁自身
    public void PlayDestroyFX()
    {
        FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_monster_born, transform.Find(GameTag.FxPointTop).transform, 15f);
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
        // 捕获状态下的表情
        emojiTimer += Time.deltaTime;
        if (emojiTimer >= 1f)
        {
            emojiTimer = 0;
            if (monsterUnit.isSlave == true)
            {
                if (emoji == null)
                {
                    ShowEmojiFromTop(FXController.Instance.fx_emoji_shackle);
                }
            }
            else //重置表情
            {
                // Only an emoji whose name contains the shackle effect's name is removed, so other
                // emojis stay.
                if (emoji != null && emoji.name.Contains(FXController.Instance.fx_emoji_shackle.name))
                {
                    Destroy(emoji);
                    emoji = null;
                }
            }
        }

        // deadTimer grows only while the monster is dead and not a slave.
        if (monsterUnit.isSlave == false && monsterUnit.isDead)
        {
            //判断是否消失
            deadTimer += Time.deltaTime;
            if (deadTimer >= removeTime)
            {
                DestroySelf();
            }
        }
    }

    // 设置绑定的税收建筑 
    public void ShackleAtTaxStation(DecorateTaxStation _taxStation)
    {
        taxStation = _taxStation;
        AnimatorHelp.PlayTrigger(AnimKey.Fall);
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        gameObject.GetComponent<CapsuleCollider>().excludeLayers = (1 << 8) | (1 << 9);

        patrol_time = 20f;
        monsterUnit.isDead = false;
        // A huge hp keeps the shackled thief effectively alive, and clearing isDead stops the
        // removal countdown.
        monsterUnit.hp = 1e10f;
        monsterUnit.isSlave = true;
        target = null;
        // BindDecorate later uses this guid to find the station again after a load.
        monsterUnit.bindGuid = _taxStation.data.guid;
        emojiTimer = 0;
        ShowEmojiFromTop(FXController.Instance.fx_emoji_shackle);
    }

    public override void DestroySelf()
    {
        if (taxStation != null)
        {
            taxStation.theif = null;
            // The station's links are cleared first, so it no longer refers to a monster that is
            // about to be destroyed.
            taxStation.data.monster_bind_guid = GameTag.EmptyGuid;
        }

        target = TownMng.Instance.altar;
        MonsterBehaviour.SetState(MonsterState.escape);
        TownMng.Instance.monsters.Remove(gameObject);
        // The escape state is set right away. The effect and the destruction both happen one
        // second later.
        Invoke("PlayDestroyFX", 1);
        Destroy(gameObject, 1);
    }

    public override void RestoreFromSave(MonsterSaveData data)
    {
        base.RestoreFromSave(data);
        Invoke("BindDecorate", 0.1f);
        if (monsterUnit.isSlave == true)
        {
            gameObject.GetComponent<CapsuleCollider>().excludeLayers = (1 << 8) | (1 << 9);
            patrol_time = 20f;
            emojiTimer = 0;
            ShowEmojiFromTop(FXController.Instance.fx_emoji_shackle);
        }
    }
}
