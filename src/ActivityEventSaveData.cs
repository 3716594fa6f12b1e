/*
 * Serializable save form of the activity events: the unit dictionary that ActivityEventManager
 * fills and reads, plus five named float timers that the constructor starts at zero.
 */
using System.Collections.Generic;
using UnityEngine;
using OPS.Obfuscator.Attribute;

[System.Serializable, DoNotObfuscateClass, NotObfuscated]
public class ActivityEventSaveData
{
    [DoNotRename] public Dictionary<string, ActivityEventUnit> eventDict;
    [DoNotRename] public float BurningLegionTimer;
    [DoNotRename] public float HeroicSpiritTimer;
    [DoNotRename] public float DemonGiftTimer;
    [DoNotRename] public float CoinRainTimer;
    [DoNotRename] public float CoinRainGloryTimer;

    public ActivityEventSaveData()
    {
        eventDict = new Dictionary<string, ActivityEventUnit>();
        BurningLegionTimer = 0;
        HeroicSpiritTimer = 0;
        DemonGiftTimer = 0;
        CoinRainTimer = 0;
        CoinRainGloryTimer = 0;
        
    }
}
