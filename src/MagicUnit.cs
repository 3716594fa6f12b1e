/*
 * Serializable record of one spell's settings: its name and level as strings, three free numeric
 * parameters, cooldown, base damage, horizontal and vertical force, and a cast-radius multiplier.
 * It holds data only and has no methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[global::System.Serializable]
[global::OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Because of compatibility component: .Net Framework - Compatibility : Because of the 'Do not obfuscate serializable classes' settings.")]
[global::OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of compatibility component: .Net Framework - Compatibility : Because of the 'Do not obfuscate serializable classes' settings.")]
[global::OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
public class MagicUnit
{
    public string name;
    public string level;
    public float param1;
    public float param2;
    public float param3;
    public float cooldown;
    public float base_damage;
    public float base_hor_force;
    public float base_ver_force;
    public float cast_radius_mul;
    /// <summary>
    /// The only field given a starting value: 1 rather than 0 unless it is set.
    /// </summary>
    public float overAfterDestTime = 1f;
}
