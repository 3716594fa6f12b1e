/*
 * Serializable save wrapper for the altar's single AltarUnit state.
 */
using System.Collections.Generic;
using UnityEngine;
using OPS.Obfuscator.Attribute;

[System.Serializable, DoNotObfuscateClass, NotObfuscated]
public class AltarSaveData
{
    [DoNotRename] public AltarUnit altarUnit;
}
