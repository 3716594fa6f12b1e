/*
 * Decoration that grants one ability to each hero and heroic spirit in TownMng. OnBuilt first
 * removes its earlier grant, then adds a SpecialAbility built from the entry stats' name at index
 * 2 and value at index 3, plus the decoration's level and id. RemoveEffect passes newly built
 * SpecialAbility objects with the same values to RemoveAbility.
 */
using System;
using UnityEngine;
using DG.Tweening;
using OPS.Obfuscator.Attribute;

/// <summary>
/// 全局给属性的装饰物
/// </summary>
[NotObfuscatedCauseAttribute("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
[NotObfuscatedCauseAttribute("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class DecorateGlobalAbility : DecorateController {
    public override void RemoveEffect() {
        // Nothing was granted when either stat is empty, so there is nothing to take back.
        if (string.IsNullOrEmpty(tag2) || string.IsNullOrEmpty(addPropsValue)) {
            return;
        }
        // Each entry must carry a HeroManager, or GetComponent returns null and the call throws.
        foreach (var go in TownMng.Instance.heros) {
            // float.Parse uses the current culture and throws on non-numeric text.
            go.GetComponent<HeroManager>().RemoveAbility(new SpecialAbility(tag2, float.Parse(addPropsValue), data.lv, Strings.StringTable.GetString114(), data.id.ToString()));
        }

        foreach (var go in TownMng.Instance.heroicSpirits) {
            go.GetComponent<HeroManager>().RemoveAbility(new SpecialAbility(tag2, float.Parse(addPropsValue), data.lv, Strings.StringTable.GetString114(), data.id.ToString()));
        }
    }

    public override void RebuildState() {
        RemoveEffect();
        OnBuilt();
    }

    public override void LoadData(DecorateData _data, bool _enter = true) {
        base.LoadData(_data, _enter);
        Debug.Log("晶胶升级");
    }

    [NotObfuscatedCauseAttribute("Because the method might be a method called through reflection.")]
    public override void RecycleBuilding() {
        base.RecycleBuilding();
    }

    string tag2 => data.ReadEntryStatsA()[2];
    string addPropsValue => data.ReadEntryStatsA()[3];

    public DecorateGlobalAbility() {
    }

    public override void OnBuilt() {
        // Removing first lets repeated OnBuilt calls replace the grant rather than add a second
        // one.
        RemoveEffect();

        if (string.IsNullOrEmpty(tag2) || string.IsNullOrEmpty(addPropsValue)) {
            Debug.LogError("全局装饰物增加属性，填表错误！faName为" + tag2 + "; value为" + addPropsValue);
            return;
        }
        // Only heroes present at this moment receive the ability; heroes added later are not
        // covered here.
        foreach (var go in TownMng.Instance.heros) {
            go.GetComponent<HeroManager>().AddAbility(new SpecialAbility(tag2, float.Parse(addPropsValue), data.lv, Strings.StringTable.GetString114(), data.id.ToString()));
        }

        foreach (var go in TownMng.Instance.heroicSpirits) {
            go.GetComponent<HeroManager>().AddAbility(new SpecialAbility(tag2, float.Parse(addPropsValue), data.lv, Strings.StringTable.GetString114(), data.id.ToString()));
        }
    }

    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    public override void Update() {
        base.Update();
    }
}
