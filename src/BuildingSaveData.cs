/*
 * A serializable save record that carries one building's BuildingUnit.
 */
using OPS.Obfuscator.Attribute;
[System.Serializable, DoNotObfuscateClass, NotObfuscated]
public class BuildingSaveData
{
    [DoNotRename] public BuildingUnit buildingUnit;
}
