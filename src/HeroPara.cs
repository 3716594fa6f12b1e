/*
 * Defines a Unity asset type with no fields of its own.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;


/// <summary>
/// Editors create instances from the asset Create menu, named HeroPara by default.
/// </summary>
[CreateAssetMenu(fileName = "HeroPara", menuName = "ScriptableObject/HeroPara")]
public class HeroPara : ScriptableObject {
    
}
