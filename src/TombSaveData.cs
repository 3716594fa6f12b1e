/*
 * Serializable tomb record: its gold, the hero unit it holds, and its position in
 * SerializableVector3 form.
 */
using System.Collections.Generic;
using UnityEngine;
using OPS.Obfuscator.Attribute;

[System.Serializable, DoNotObfuscateClass, NotObfuscated]
public class TombSaveData
{
    [DoNotRename] public int gold;
    [DoNotRename] public HeroUnit heroUnit;
    
    [DoNotRename] public SerializableVector3 position;
}
