/*
 * Crystal tower decoration with a cooldown kept in data.cd_current. Update counts it down each
 * frame, hides magic_gobj while it runs and shows it at zero. OpenMagicPanelWhenReady starts a
 * UIMagic cast only once the cooldown has ended, LoadCooldownFromData refills it from
 * BuffDataTable, and EnlargeLightAfterDelay scales the visual up briefly.
 */
using System;
using UnityEngine;
using DG.Tweening;
using OPS.Obfuscator.Attribute;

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

        // Checked after the decrement, so the frame that crosses zero clamps and shows the object
        // at once; 0.01 left with 0.016 elapsed gives -0.006, clamped to 0.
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

    /// <summary>
    /// Looked up again on every read, from the current id and level.
    /// </summary>
    string abilityKey => data.FindLevelEntry(data.id, data.lv).key;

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
        // Cancelling first restarts the 0.1 s window on each call, so rapid calls keep the light
        // enlarged until 0.1 s after the last one.
        CancelInvoke("SetLightBiggerFalse");
        Invoke("SetLightBiggerFalse", 0.1f);
    }

    public override void LoadData(DecorateData _data, bool _enter = true) {
        base.LoadData(_data, _enter);
        Debug.Log("结晶：" + abilityKey);
        // Only a stored value of exactly -1 reloads from the table; any other value, including 0,
        // is kept.
        if (_data.cd_current == -1f) {
            LoadCooldownFromData();
        }
    }


    public void OpenMagicPanelWhenReady() {
        if (data.cd_current > 0) {
            return;
        }
        Debug.Log(abilityKey);
        UIController.Instance.UIMagic.GetComponent<UIMagic>().BeginCast(BuffDataTable.Get(abilityKey).GetSkillName(), this);
    }
    public void LoadCooldownFromData() {
        // Parse throws if the Cooldown cell is not a number.
        data.cd_current = float.Parse(BuffDataTable.Get(abilityKey).GetCooldown());
    }
}
