/*
 * Save entry for one egg, holding its EggUnit record together with its scene position.
 */
using System.Collections.Generic;
using UnityEngine;
using OPS.Obfuscator.Attribute;

[System.Serializable, DoNotObfuscateClass, NotObfuscated]
public class EggSaveData
{
    [DoNotRename] public EggUnit eggUnit;
    [DoNotRename] public SerializableVector3 position;
}
