/*
 * Serializable shooting settings for a decoration: attack flag, shot timer, type string, bullets
 * per shot and interval.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

[Serializable]
public class DecorateSlimePaotaiData
{
    public bool is_attack_time;
    public float shoot_time;
    public string current_type = Strings.StringTable.GetString114();
    public int bullet_num = 1;
    public float shoot_interval = 3f;
}
