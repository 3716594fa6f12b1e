/*
 * Serializable save entry pairing a hero's unit data with its position.
 */
using OPS.Obfuscator.Attribute;
[System.Serializable, DoNotObfuscateClass, NotObfuscated]
public class HeroSaveData
{
    [DoNotRename] public HeroUnit heroUnit;
    [DoNotRename] public SerializableVector3 position;
}
