using System;
using UnityEngine;
using DG.Tweening;
using OPS.Obfuscator.Attribute;

[NotObfuscatedCauseAttribute("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
[NotObfuscatedCauseAttribute("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class DecorateGeneAbility : DecorateController {
    string nadesc => data.ReadEntryStatsA()[4];

    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    public override void Update() {
        base.Update();
    }

    public override void RemoveEffect() {
        if (string.IsNullOrEmpty(tag1) || string.IsNullOrEmpty(addPropsValue) || string.IsNullOrEmpty(faField)) {
            return;
        }
        foreach (var go in TownMng.Instance.heros) {
            if (go.GetComponent<HeroManager>().heroUnit.tag.Contains(faField)) {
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
        RemoveEffect();
        OnBuilt();
    }

    string faField => data.ReadEntryStatsA()[1];

    string tag1 => data.ReadEntryStatsA()[2];
    string addPropsValue => data.ReadEntryStatsA()[3];

    public override void OnBuilt() {
        RemoveEffect();

        if (string.IsNullOrEmpty(tag1) || string.IsNullOrEmpty(addPropsValue) || string.IsNullOrEmpty(faField)) {
            Debug.LogError("装饰物填表错误！faName为" + tag1 + "; value为" + addPropsValue + "；faField为" + faField+ "desc为" + nadesc);
            return;
        }
        foreach (var go in TownMng.Instance.heros) {
            if (go.GetComponent<HeroManager>().heroUnit.tag.Contains(faField)) {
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

/// <summary>
/// 全局给属性的装饰物
/// </summary>
[NotObfuscatedCauseAttribute("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
[NotObfuscatedCauseAttribute("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class DecorateGlobalAbility : DecorateController {
    public override void RemoveEffect() {
        if (string.IsNullOrEmpty(tag2) || string.IsNullOrEmpty(addPropsValue)) {
            return;
        }
        foreach (var go in TownMng.Instance.heros) {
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
        RemoveEffect();

        if (string.IsNullOrEmpty(tag2) || string.IsNullOrEmpty(addPropsValue)) {
            Debug.LogError("全局装饰物增加属性，填表错误！faName为" + tag2 + "; value为" + addPropsValue);
            return;
        }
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

[NotObfuscatedCauseAttribute("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
[NotObfuscatedCauseAttribute("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class DecorateMagicTower : DecorateController {
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public bool is_cd;
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    public override void Update() {
        base.Update();
        if (data.cd_current > 0) //倒计时不为0 
        {
            is_cd = true;
            data.cd_current -= Time.deltaTime;
            magic_gobj.SetActive(false);
        }

        if (data.cd_current <= 0)//倒计时结束
        {
            is_cd = false;
            data.cd_current = 0;
            magic_gobj.SetActive(true);
        }





        if (is_light_bigger) {
            magic_gobj.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        } else {
            magic_gobj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }

    }

    string kjd => data.FindLevelEntry(data.id, data.lv).key;

    public DecorateMagicTower() {
    }

    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject magic_gobj;

    [NotObfuscatedCauseAttribute("Because the method might be a method called through reflection.")]
    public void SetLightBiggerFalse() {
        is_light_bigger = false;
    }

    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public bool is_light_bigger;









    public void EnlargeLightAfterDelay(GameObject gameObject) {
        is_light_bigger = true;
        CancelInvoke("SetLightBiggerFalse");
        Invoke("SetLightBiggerFalse", 0.1f);
    }

    public override void LoadData(DecorateData _data, bool _enter = true) {
        base.LoadData(_data, _enter);
        Debug.Log("结晶：" + kjd);
        if (_data.cd_current == -1f) {
            LoadCooldownFromData();
        }
    }


    public void OpenMagicPanelWhenReady() {
        if (data.cd_current > 0) {
            return;
        }
        Debug.Log(kjd);
        UIController.Instance.UIMagic.GetComponent<UIMagic>().BeginCast(BuffDataTable.Get(kjd).GetSkillName(), this);
    }
    public void LoadCooldownFromData() {
        data.cd_current = float.Parse(BuffDataTable.Get(kjd).GetCooldown());
    }
}

[NotObfuscatedCauseAttribute("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
[NotObfuscatedCauseAttribute("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class DecorateNormal : DecorateController {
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
