/*
 * A debuff that lowers a member unit's move speed by slowAmount for each stack and can show an
 * effect object on that unit. The value it adds is kept in appliedMoveSpeedModifier so that the
 * same value can be removed later. AttachUnit and IncreaseStack recompute and reapply the
 * modifier, while OnExpire removes it and destroys the effect object.
 */
using Newtonsoft.Json;
using Strings;
using UnityEngine;

[System.Serializable]
public class SlowBuff : Buff
{
    [JsonProperty] public float slowAmount;
    
    private GameObject _slowEffect;
    public GameObject slowEffectPrefab;
    
    /// <summary>
    /// Serialized with the buff, so the exact amount that was added stays known for removal.
    /// </summary>
    [JsonProperty] private float appliedMoveSpeedModifier;
    public override void IncreaseStack()
    {
        base.IncreaseStack();
        if(TownMng.Instance.GetCachedObject(targetGuid) != null)
        {
            ApplySlowEffect();
        }
    }
    private void ApplySlowEffect()
    {
        if (TownMng.Instance.GetMemberUnit(targetGuid) == null)
            return;
        // Removing the old modifier first keeps a single modifier per buff, so stacking does not
        // pile up modifiers.
        RemoveSlowEffect();
        // For example, slowAmount 10 with 3 stacks gives -30.
        appliedMoveSpeedModifier = -slowAmount * currentStacks;
        TownMng.Instance.GetMemberUnit(targetGuid).AddCappedModifier(StringTable.GetString293(), appliedMoveSpeedModifier, BuffSource.Buff, buffId);
        Debug.Log($"슬로우 효과 적용: {appliedMoveSpeedModifier}%, 현재 스택: {currentStacks}");
    }
    public override void OnExpire()
    {
        base.OnExpire();
        if(TownMng.Instance.GetCachedObject(targetGuid) != null)
        {
            RemoveSlowEffect();

            if (_slowEffect != null)
            {
                UnityEngine.Object.Destroy(_slowEffect);
                _slowEffect = null;
            }
        }
    }
    public SlowBuff(float slowAmount, float duration, bool isStackable, int maxStacks = 1, GameObject slowEffectPrefab = null)
    {
        this.buffId = StringTable.GetString198();
        this.buffName = "감속";
        this.slowAmount = slowAmount;
        this.duration = duration;
        this.isPermanent = false;
        this.isPositive = false;
        this.isStackable = isStackable;
        this.maxStacks = maxStacks;
        this.slowEffectPrefab = slowEffectPrefab;
        // With no prefab given, the run smoke effect from FXController is used.
        if (slowEffectPrefab == null)
            this.slowEffectPrefab = FXController.Instance.fx_run_smoke;

    }

    private void RemoveSlowEffect()
    {
        if (TownMng.Instance.GetMemberUnit(targetGuid) == null)
            return;
        Debug.Log($"RemoveSlow 실행 : {appliedMoveSpeedModifier}");
        // Zero means nothing is applied, and resetting to zero makes a repeated call do nothing.
        if (appliedMoveSpeedModifier != 0)
        {
            TownMng.Instance.GetMemberUnit(targetGuid).RemoveExactModifier(StringTable.GetString293(), appliedMoveSpeedModifier, BuffSource.Buff, buffId);
            appliedMoveSpeedModifier = 0;
        }
    }
    public override void AttachUnit(MemberUnit a)
    {
        base.AttachUnit(a);
        ApplySlowEffect();
    }
    public override void OnApply(MemberUnit a)
    {
        // The _slowEffect check stops a repeated OnApply from spawning a second effect.
        if (slowEffectPrefab != null && _slowEffect == null)
        {
            GameObject target = TownMng.Instance.GetCachedObject(a.guid);
            if (target != null)
            {
                _slowEffect = UnityEngine.Object.Instantiate(slowEffectPrefab, target.transform.position, Quaternion.identity);
                _slowEffect.transform.SetParent(target.transform);
                _slowEffect.transform.localPosition = Vector3.zero;
            }
        }
    }
}
