/*
 * Serializable backpack decoration data with one flag, true by default.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

[Serializable]
public class DecorateBigBackpackData
{
    public bool isJoinEgg = true;
}
