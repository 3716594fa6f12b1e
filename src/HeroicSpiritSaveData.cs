/*
 * Serializable save entry holding a heroic spirit's unit data together with its saved position.
 */
using System.Collections.Generic;
using UnityEngine;
using OPS.Obfuscator.Attribute;

[System.Serializable, DoNotObfuscateClass, NotObfuscated]
public class HeroicSpiritSaveData
{
    [DoNotRename] public HeroUnit heroicSpiritUnit;
    [DoNotRename] public SerializableVector3 position;
}
