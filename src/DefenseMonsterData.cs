/*
 * Serializable Unity record tying a monster id to a level and weight, both kept as strings.
 */
using System;
using UnityEngine;

// Defense Monster Data
[Serializable]
public  class DefenseMonsterData
{
    [SerializeField]
    public string monster_id;

    [SerializeField]
    public string level;

    [SerializeField]
    public string weight;

    /// <summary>
    /// Stores the three arguments unchanged, with no checks, so nulls are kept.
    /// </summary>
    public DefenseMonsterData(string monster_id, string level, string weight) 
    {
        this.monster_id = monster_id;
        this.level = level;
        this.weight = weight;
    }
}
