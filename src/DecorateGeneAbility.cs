/*
 * Grants a special ability to each hero and heroic spirit whose unit tag contains a configured
 * substring, and withdraws it on rebuild or recycle. Settings come from the stats row: index 1 is
 * the tag filter, 2 the ability name, 3 its value and 4 a description. OnBuilt clears any earlier
 * grant and then adds the ability. RemoveEffect walks the same two town lists with the same
 * filter.
 */
using System;
using UnityEngine;
using DG.Tweening;
using OPS.Obfuscator.Attribute;

[NotObfuscatedCauseAttribute("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
[NotObfuscatedCauseAttribute("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class DecorateGeneAbility : DecorateController {
    /// <summary>
    /// Each of these properties re-reads the stats row on every access.
    /// </summary>
    string nadesc => data.ReadEntryStatsA()[4];

    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    public override void Update() {
        base.Update();
    }

    public override void RemoveEffect() {
        // Unlike OnBuilt, missing settings are skipped here without logging.
        if (string.IsNullOrEmpty(tag1) || string.IsNullOrEmpty(addPropsValue) || string.IsNullOrEmpty(faField)) {
            return;
        }
        foreach (var go in TownMng.Instance.heros) {
            // Contains is a substring match, so a filter of "A" also matches a tag of "AB".
            if (go.GetComponent<HeroManager>().heroUnit.tag.Contains(faField)) {
                // Built from the same values that OnBuilt uses, so it describes the grant being
                // withdrawn.
                go.GetComponent<HeroManager>().RemoveAbility(new SpecialAbility(tag1, float.Parse(addPropsValue), data.lv, nadesc, data.id.ToString()));
            }
        }

        foreach (var go in TownMng.Instance.heroicSpirits) {
            if (go.GetComponent<HeroManager>().heroUnit.tag.Contains(faField)) {
                go.GetComponent<HeroManager>().RemoveAbility(new SpecialAbility(tag1, float.Parse(addPropsValue), data.lv, nadesc, data.id.ToString()));
            }
        }
    }


    [NotObfuscatedCauseAttribute("Because the method might be a method called through reflection.")]
    public override void RecycleBuilding() {
        RemoveEffect();
        base.RecycleBuilding();
    }

    public override void LoadData(DecorateData _data, bool _enter = true) {
        base.LoadData(_data, _enter);
        Debug.Log("洗衣池已变大");
    }
    public override void OnChildRemoved(GameObject gameObject) {
    }

    public override void RebuildState() {
        // Removing first keeps the grant from being applied twice when OnBuilt runs again.
        RemoveEffect();
        OnBuilt();
    }

    string faField => data.ReadEntryStatsA()[1];

    string tag1 => data.ReadEntryStatsA()[2];
    string addPropsValue => data.ReadEntryStatsA()[3];

    public override void OnBuilt() {
        RemoveEffect();

        // All three settings must be present; the description may be empty.
        if (string.IsNullOrEmpty(tag1) || string.IsNullOrEmpty(addPropsValue) || string.IsNullOrEmpty(faField)) {
            Debug.LogError("装饰物填表错误！faName为" + tag1 + "; value为" + addPropsValue + "；faField为" + faField+ "desc为" + nadesc);
            return;
        }
        foreach (var go in TownMng.Instance.heros) {
            if (go.GetComponent<HeroManager>().heroUnit.tag.Contains(faField)) {
                // float.Parse throws on a non-numeric value, which aborts the loop partway
                // through.
                go.GetComponent<HeroManager>().AddAbility(new SpecialAbility(tag1, float.Parse(addPropsValue), data.lv, nadesc, data.id.ToString()));
            }
        }

        foreach (var go in TownMng.Instance.heroicSpirits) {
            if (go.GetComponent<HeroManager>().heroUnit.tag.Contains(faField)) {
                go.GetComponent<HeroManager>().AddAbility(new SpecialAbility(tag1, float.Parse(addPropsValue), data.lv, nadesc, data.id.ToString()));
            }
        }
    }
}
