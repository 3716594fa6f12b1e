using Newtonsoft.Json;
using System.Collections;
using UnityEngine;

/// <summary>
/// 분노 버프
/// 레벨별 공격력/공격속도 배율과 지속시간은 밸런스 데이터에서 읽음
/// - 중첩 최대 3개, 중첩이 많을수록 지속시간이 빨리 줄어듦
/// </summary>
[System.Serializable]
public class RageBuff : Buff
{
    [JsonProperty]
    private float baseAttackMultiplier;   // 레벨별 기본 공격력 배율
    [JsonProperty]
    private float baseAttackSpeedMultiplier; // 레벨별 기본 공격속도 배율
    
    public GameObject rageEffectPrefab;   // 분노 이펙트 프리팹

    [JsonIgnore]
    private float lastAppliedAttackBonus;
    [JsonIgnore]
    private float lastAppliedAttackSpeedBonus; // 마지막으로 적용한 공격속도 보너스
    private GameObject rageEffectInstance; // 현재 재생 중인 이펙트 인스턴스
    
    [JsonIgnore]
    private Coroutine effectCoroutine; // 이펙트 변경 코루틴 참조

    /// <summary>
    /// 분노 버프 생성자 - 스킬 레벨에 따른 배율/지속시간 적용
    /// </summary>
    /// <param name="level">스킬 레벨</param>
    /// <param name="rageEffectPrefab">분노 이펙트 프리팹 (null이면 기본 FXController 프리팹 사용)</param>
    public RageBuff(int level, GameObject rageEffectPrefab = null)
    {
        buffId = Strings.StringTable.GetString205();
        buffName = Strings.StringTable.GetString351();
        isPositive = true;

        foreach (var data in BuffDataTable.GetAll())
        {
            if (data.GetSkillName() == Strings.StringTable.GetString205() && data.GetLevel() == level.ToString())
            {
                duration = float.Parse(data.GetDuration());
                baseAttackMultiplier = float.Parse(data.GetAttackMultiplier());
                baseAttackSpeedMultiplier = float.Parse(data.GetAttackSpeedMultiplier());
                break;
            }
        }

        isPermanent = false; // 일시적 버프
        isStackable = true; // 중첩 가능
        maxStacks = 3; // 최대 3중첩
        
        // 분노 이펙트 프리팹 설정 (null이면 기본 FXController 프리팹 사용)
        if (rageEffectPrefab == null)
        {
            this.rageEffectPrefab = FXController.Instance.fx_rage;
        }
        else
        {
            this.rageEffectPrefab = rageEffectPrefab;
        }
    }

    /// <summary>
    /// 유닛에 버프 부착 - 스탯 반영 후 이펙트 표시
    /// </summary>
    /// <param name="target">대상 유닛</param>
    public override void AttachUnit(MemberUnit target)
    {
        base.AttachUnit(target);
        UpdateBuffStats(); // 스탯 업데이트
        OnApply(target);
    }

    /// <summary>
    /// 현재 공격력 배율
    /// </summary>
    public float GetAttackMultiplier()
    {
        // 현재 적용해야 할 공격력 배율
        return CalculateAttackMultiplier();
    }
    
    /// <summary>
    /// 버프 중첩 추가 시 호출
    /// </summary>
    public override void IncreaseStack()
    {
        base.IncreaseStack();
        UpdateBuffStats(); // 스탯 업데이트
        UpdateRageEffectColor(); // 중첩 수에 따른 이펙트 색상 설정
    }
    
    /// <summary>
    /// 버프 만료 시 스탯과 이펙트 정리
    /// </summary>
    public override void OnExpire()
    {
        base.OnExpire();

        RemoveBuffStats(); // 적용된 스탯 제거
        DisableRageEffect();
        ResetAppliedBonuses();
    }

    /// <summary>
    /// 버프 스탯 업데이트 - 중첩 효과 반영
    /// </summary>
    private void UpdateBuffStats()
    {
        // 대상 유닛 찾기
        GameObject targetObj = TownMng.Instance.GetCachedObject(targetGuid);
        if (targetObj == null)
        {
            return;
        }

        // 대상 유닛 정보 가져오기
        MemberUnit target = null;
        HeroManager heroManager = targetObj.GetComponent<HeroManager>();
        MonsterManager monsterManager = targetObj.GetComponent<MonsterManager>();

        if (heroManager != null)
        {
            target = heroManager.heroUnit;
        }
        else if (monsterManager != null)
        {
            target = monsterManager.monsterUnit;
        }

        if (target == null)
        {
            return;
        }

        // 현재 중첩 수에 따른 총 배율 계산
        float currentAttackMultiplier = CalculateAttackMultiplier();
        float currentAttackSpeedMultiplier = CalculateAttackSpeedMultiplier();

        // 배율에서 1을 뺀 값이 실제 보너스
        float currentAttackBonus = currentAttackMultiplier - 1f;
        float currentAttackSpeedBonus = currentAttackSpeedMultiplier - 1f;

        bool updateAttack = isRestoring || currentAttackBonus > lastAppliedAttackBonus;
        bool updateAttackSpeed = isRestoring || currentAttackSpeedBonus > lastAppliedAttackSpeedBonus;

        // 공격력 보너스 업데이트
        if (updateAttack)
        {
            if (lastAppliedAttackBonus != 0f && !isRestoring)
            {
                target.RemoveExactModifier(Strings.StringTable.GetString358(), lastAppliedAttackBonus, BuffSource.Buff, buffId);
            }
            lastAppliedAttackBonus = currentAttackBonus;
            target.AddCappedModifier(Strings.StringTable.GetString358(), lastAppliedAttackBonus, BuffSource.Buff, buffId);
        }

        // 공격속도 보너스 업데이트
        if (updateAttackSpeed)
        {
            if (lastAppliedAttackSpeedBonus != 0f && !isRestoring)
            {
                target.RemoveExactModifier(Strings.StringTable.GetString294(), lastAppliedAttackSpeedBonus, BuffSource.Buff, buffId);
            }
            lastAppliedAttackSpeedBonus = currentAttackSpeedBonus;
            target.AddCappedModifier(Strings.StringTable.GetString294(), lastAppliedAttackSpeedBonus, BuffSource.Buff, buffId);
        }

        // 남은 시간 갱신
        if (!isPermanent && duration > remainingTime)
        {
            remainingTime = duration;
        }
    }

    /// <summary>
    /// 적용된 보너스 스탯 제거
    /// </summary>
    private void RemoveBuffStats()
    {
        GameObject targetObj = TownMng.Instance.GetCachedObject(targetGuid);
        if (targetObj == null)
        {
            return;
        }

        MemberUnit target = null;
        HeroManager heroManager = targetObj.GetComponent<HeroManager>();
        MonsterManager monsterManager = targetObj.GetComponent<MonsterManager>();

        if (heroManager != null)
        {
            target = heroManager.heroUnit;
        }
        else if (monsterManager != null)
        {
            target = monsterManager.monsterUnit;
        }

        if (target == null)
        {
            return;
        }

        if (lastAppliedAttackBonus != 0f)
        {
            target.RemoveExactModifier(Strings.StringTable.GetString358(), lastAppliedAttackBonus, BuffSource.Buff, buffId);
            lastAppliedAttackBonus = 0f;
        }

        if (lastAppliedAttackSpeedBonus != 0f)
        {
            target.RemoveExactModifier(Strings.StringTable.GetString294(), lastAppliedAttackSpeedBonus, BuffSource.Buff, buffId);
            lastAppliedAttackSpeedBonus = 0f;
        }
    }
    
    /// <summary>
    /// 버프 적용 - 분노 이펙트 표시
    /// </summary>
    /// <param name="target">대상 유닛</param>
    public override void OnApply(MemberUnit target)
    {
        GameObject targetObj = TownMng.Instance.GetCachedObject(target.guid);
        if (targetObj != null)
        {
            HeroManager heroManager = targetObj.GetComponent<HeroManager>();
            MonsterManager monsterManager = targetObj.GetComponent<MonsterManager>();
            
            UnityEngine.Transform anchor = null;
            if (heroManager != null && heroManager.rageAnchor != null)
            {
                heroManager.rageAnchor.gameObject.SetActive(true);
                anchor = heroManager.rageAnchor;
            }
            else if (monsterManager != null && monsterManager.rageAnchor != null)
            {
                monsterManager.rageAnchor.gameObject.SetActive(true);
                anchor = monsterManager.rageAnchor;
            }
            
            // 분노 이펙트 프리팹으로 이펙트 생성
            if (FXController.Instance != null && rageEffectInstance == null && anchor != null)
            {
                rageEffectInstance = FXController.Instance.SpawnUnderParent(rageEffectPrefab, anchor);
            }           
            
            UpdateRageEffectColor(); // 중첩 수에 따른 이펙트 색상 설정
        }
    }

    /// <summary>
    /// 적용된 보너스 기록 초기화
    /// </summary>
    private void ResetAppliedBonuses()
    {
        lastAppliedAttackBonus = 0f;
        lastAppliedAttackSpeedBonus = 0f;
    }

    /// <summary>
    /// 남은 시간 감소 및 만료 처리
    /// </summary>
    public override void TickAndExpire()
    {
        // 영구지속 버프는 시간 감소하지 않음
        if (!isPermanent)
        {
            // 중첩이 늘어날수록 시간 감소량 증가
            remainingTime -= Time.deltaTime * Mathf.Pow(1.25f, currentStacks - 1);

            if (remainingTime <= 0f)
            {
                OnExpire(); 
            }
        }
    }
        
    /// <summary>
    /// 현재 공격속도 배율
    /// </summary>
    public float GetAttackSpeedMultiplier()
    {
        return CalculateAttackSpeedMultiplier();
    }
    
    /// <summary>
    /// 분노 이펙트 완전 비활성화
    /// </summary>
    private void DisableRageEffect()
    {       
        GameObject targetObj = TownMng.Instance.GetCachedObject(targetGuid);
        if (targetObj != null)
        {
            HeroManager heroManager = targetObj.GetComponent<HeroManager>();
            MonsterManager monsterManager = targetObj.GetComponent<MonsterManager>();
            if (heroManager != null && heroManager.rageAnchor != null)
            {
                heroManager.rageAnchor.gameObject.SetActive(false);
            }
            else if (monsterManager != null && monsterManager.rageAnchor != null)
            {
                monsterManager.rageAnchor.gameObject.SetActive(false);
            }
            
            // 색상 코루틴 정지
            StopColorCoroutine();
            
            // 분노 이펙트 제거
            if (rageEffectInstance != null)
            {
                FXController.Instance.DestroyEffect(rageEffectInstance);
                rageEffectInstance = null;
            }        
            
            // 분노 효과 적용으로 변경된 색상 초기화
            if (targetObj != null && heroManager != null)
            {
                heroManager.spriteMaterial.SetFloat(Strings.StringTable.GetString363(), 0f);
                heroManager.spriteMaterial.SetColor(Strings.StringTable.GetString364(), Color.white); // 흰색으로 완전 초기화
            }
        }
    }
  
    /// <summary>
    /// 분노 효과 색상 업데이트 (중첩 수에 따른 색상 변경)
    /// </summary>
    private void UpdateRageEffectColor()
    {
        if (rageEffectInstance == null)
        {
            return;
        }

        SpriteRenderer spriteRenderer = rageEffectInstance.GetComponentInChildren<SpriteRenderer>();
        if (spriteRenderer == null)
        {
            return;
        }

        switch (currentStacks)
        {
            case 1:
                // 1중첩: 흰색(기본)
                spriteRenderer.color = Color.white;
                StopColorCoroutine(); // 흰색일 때는 코루틴 정지
                break;
                
            case 2:
                // 2중첩: 밝은 빨간색
                spriteRenderer.color = new Color(1f, 0.5f, 0.5f, 1f);
                StopColorCoroutine(); // 2중첩일 때는 코루틴 정지
                break;
                
            case 3:
                // 3중첩: 무지개 색상
                StartColorCoroutine(spriteRenderer);
                break;
            default:
                // 그 외: 변경 없음
                break;
        }
    }
    
    /// <summary>
    /// 색상 변경 코루틴 시작
    /// </summary>
    private void StartColorCoroutine(SpriteRenderer spriteRenderer)
    {
        StopColorCoroutine();

        // 대상의 MonoBehaviour를 통해 코루틴 실행
        GameObject targetObj = TownMng.Instance.GetCachedObject(targetGuid);
        if (targetObj != null)
        {
            MonoBehaviour targetMonoBehaviour = targetObj.GetComponent<MonoBehaviour>();
            if (targetMonoBehaviour != null)
            {
                effectCoroutine = targetMonoBehaviour.StartCoroutine(ColorChangeCoroutine(spriteRenderer));
            }
        }
    }
    
    /// <summary>
    /// 색상 변경 코루틴 정지
    /// </summary>
    private void StopColorCoroutine()
    {
        if (effectCoroutine != null)
        {
            // 대상의 MonoBehaviour를 통해 코루틴 정지
            GameObject targetObj = TownMng.Instance.GetCachedObject(targetGuid);
            if (targetObj != null)
            {
                MonoBehaviour targetMonoBehaviour = targetObj.GetComponent<MonoBehaviour>();
                if (targetMonoBehaviour != null)
                {
                    targetMonoBehaviour.StopCoroutine(effectCoroutine);
                }
            }
            effectCoroutine = null;
        }
    }
      /// <summary>
    /// 색상 변경 코루틴 - Hue를 조절하여 무지개 색상을 1초마다 순환
    /// </summary>
    /// <param name="spriteRenderer">스프라이트 렌더러</param>
    /// <returns>코루틴 IEnumerator</returns>
    private IEnumerator ColorChangeCoroutine(SpriteRenderer spriteRenderer)
    {
        float cycleSpeed = 1f; // 초당 무지개 색상 순환 횟수
        float hue = 0f;
        
        while (true)
        {
            // 0에서 1까지 색상 순환
            hue += cycleSpeed * Time.deltaTime;
            if (hue >= 1f)
            {
                hue -= 1f; // 0~1 범위로 정규화
            }
            
            // HSV를 RGB로 변환 (최대 채도, 최대 명도)
            Color rainbowColor = Color.HSVToRGB(hue, 1f, 1f);
            rainbowColor.a = 1f; // 알파는 유지
            
            spriteRenderer.color = rainbowColor;
            
            // 다음 프레임까지 대기
            yield return null;
        }
    }

    /// <summary>
    /// 총 공격력 배율 계산
    /// </summary>
    private float CalculateAttackMultiplier()
    {
        float multiplier = baseAttackMultiplier;

        // 공격력은 2중첩/3중첩 시 추가 증가
        if (currentStacks >= 2)
            multiplier += 0.1f; // 2중첩 시 0.1 추가 (누적)
        if (currentStacks >= 3)
            multiplier += 0.2f; // 3중첩 시 0.2 추가 (누적)

        return multiplier; // 기본 배율 + 추가 중첩 배율
    }

    /// <summary>
    /// 총 공격속도 배율 계산
    /// </summary>
    private float CalculateAttackSpeedMultiplier()
    {
        float multiplier = baseAttackSpeedMultiplier;

        // 공격속도는 2중첩/3중첩 시 추가 증가
        if (currentStacks >= 2)
            multiplier += 0.1f; // 2중첩 시 0.1 추가 (누적)
        if (currentStacks >= 3)
            multiplier += 0.2f; // 3중첩 시 0.2 추가 (누적)

        return multiplier; // 기본 배율 + 추가 중첩 배율
    }

}
