/*
 * Decoration with no behavior of its own: its overrides call the base implementation, and LoadData
 * also logs a fixed message after the base load.
 */
using System;
using UnityEngine;
using DG.Tweening;
using OPS.Obfuscator.Attribute;

[NotObfuscatedCauseAttribute("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
[NotObfuscatedCauseAttribute("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class DecorateNormal : DecorateController {
    /// <summary>
    /// Default values bind to the static type at the call site, so this default of true applies
    /// only to calls made through DecorateNormal.
    /// </summary>
    public override void LoadData(DecorateData _data, bool _enter = true) {
        base.LoadData(_data, _enter);
        Debug.Log("自动酿酒加速器开启");
    }
    [NotObfuscatedCauseAttribute("Because the method might be a method called through reflection.")]
    public override void RecycleBuilding() {
        base.RecycleBuilding();
    }

    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    public override void Update() {
        base.Update();
    }
}
