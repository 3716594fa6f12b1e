/*
 * Serializable record of one dropped stack in the world, holding its ID, count, position, source
 * monster, optional decoration and a pickup flag.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ItemUnit
{
    public string itemID;     // 可以是道具或装备的唯一ID
    public int Quantity;      // 可以是道具数量或装备实例数量
    public string monster_id;    // 既不是item 也不是equipment 就是monstermanager
    public double drop_time;   //掉落时间
    public Vector3 position;

    /// <summary>
    /// The constructor leaves this unset, so new drops start as not picked up.
    /// </summary>
    public bool is_pick;  // 是否捡起

    public string decorateId; // 装饰

    public ItemUnit(string itemID,int Quantity, Vector3 position,string monster_id,string decorateId = "")
    {
        this.itemID = itemID;
        this.Quantity = Quantity;
        this.position = position;
        this.monster_id =monster_id;
        // The drop time is stamped from the game clock at construction, not passed in by the
        // caller.
        this.drop_time = GameTime.CurrentTime;
        this.decorateId = decorateId;
    }

}
