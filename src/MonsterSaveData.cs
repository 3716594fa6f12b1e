/*
 * Serializable record pairing a monster's unit data with its position as a serializable vector.
 */
using System.Collections.Generic;
using UnityEngine;
using OPS.Obfuscator.Attribute;

[System.Serializable, DoNotObfuscateClass, NotObfuscated]
public class MonsterSaveData
{
    [DoNotRename] public MonsterUnit monsterUnit;
    [DoNotRename] public SerializableVector3 position;
}
