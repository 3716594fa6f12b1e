/*
 * Serializable Unity record for one defense entry, holding its monster list, numeric settings such
 * as rate, duration and crystal HP, and a drop id with count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DefenseDataItem
{
    [SerializeField]
    public string id;

    [SerializeField]
    public List<DefenseMonsterData> monsters;

    [SerializeField]
    public float rate;

    [SerializeField]
    public int gen_amount;

    [SerializeField]
    public float duration;

    [SerializeField]
    public int crystal_hp;

    [SerializeField]
    public string drop_id;

    [SerializeField]
    public int drop_count;
}
