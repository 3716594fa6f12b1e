/*
 * Decoration whose only effect is the shared flag TownMng.Instance.treeHeal_is_active: OnBuilt
 * sets it and RemoveEffect clears it. Because it is one bool, removing any heal tree clears it
 * even if another one is still built.
 */
using System;
using UnityEngine;
using DG.Tweening;
using OPS.Obfuscator.Attribute;

[NotObfuscatedCauseAttribute("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
[NotObfuscatedCauseAttribute("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class DecorateHealTree : DecorateController {
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    public override void Update() {
        base.Update();
    }

    public override void LoadData(DecorateData _data, bool _enter = true) {
        base.LoadData(_data, _enter);
    }
    public override void RemoveEffect() {
        TownMng.Instance.treeHeal_is_active = false;
    }


    /// <summary>
    /// Empty override: removing a child leaves the heal flag unchanged.
    /// </summary>
    public override void OnChildRemoved(GameObject gameObject) {
    }

    public override void OnBuilt() {
        TownMng.Instance.treeHeal_is_active = true;
    }

    [NotObfuscatedCauseAttribute("Because the method might be a method called through reflection.")]
    public override void RecycleBuilding() {
        base.RecycleBuilding();
    }
}
