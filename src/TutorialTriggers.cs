/*
 * Turns game activity into tutorial events and forwards them to TutorialManager only while its
 * tutorial is active. StartTutorialCoreGuide subscribes to altar and building events once. Update
 * polls for actions that raise no event: a drop in remaining summons, and, during the GetEgg or
 * Hatch steps, an egg assigned to a building or one that has finished hatching.
 */
using UnityEngine;

/// <summary>
/// 教程触发器：把游戏中的行为转成 TutorialManager 的事件
/// （召唤boss和击杀boss由 TownMng 直接发出）
/// </summary>
public class TutorialTriggers : MonoBehaviour
{
    private bool isStarted;
    private int lastGenCount;

    /// <summary>
    /// 启动核心引导：监听祭坛和建筑的事件
    /// </summary>
    public void StartTutorialCoreGuide()
    {
        // Guards against subscribing twice, which would fire every event twice per action.
        if (isStarted) return;
        isStarted = true;

        AltarController altar = TownMng.Instance.altar.GetComponent<AltarController>();
        altar.OnAltarAnimComplete += () => Fire(TutorialEvent.WelcomeIntroCompleted);
        altar.OnHeroRecruited += () => Fire(TutorialEvent.OnHeroJoined);
        altar.OnEggCreated += () => Fire(TutorialEvent.OnBulkMonsterDecomposed);
        BuildingController.OnBuildingCompleted += OnBuildingCompleted;
        BuildingController.OnTaxCollected += OnTaxCollected;
        BuildingController.OnBuildingUpgraded += OnBuildingUpgraded;
        lastGenCount = MenuDataManager.Instance.genMonsterData.gen_count_remain;
    }

    private void OnBuildingCompleted() { Fire(TutorialEvent.OnBuildingCompleted1); }
    private void OnTaxCollected() { Fire(TutorialEvent.OnHarvest); }
    private void OnBuildingUpgraded() { Fire(TutorialEvent.OnUpgraded); }

    private void OnDestroy()
    {
        // The building events are static and outlive this component, so they are unhooked here.
        BuildingController.OnBuildingCompleted -= OnBuildingCompleted;
        BuildingController.OnTaxCollected -= OnTaxCollected;
        BuildingController.OnBuildingUpgraded -= OnBuildingUpgraded;
    }

    private void Fire(string eventName)
    {
        // Events raised with no manager or with an inactive tutorial are dropped, not queued.
        if (TutorialManager.Instance != null && TutorialManager.Instance.isTutorialActive)
        {
            TutorialManager.Instance.InvokeEvent(eventName);
        }
    }

    // 没有事件可监听的行为：召唤生物（消耗召唤次数）、蛋进入房屋、蛋孵化完毕
    private void Update()
    {
        if (!isStarted || TutorialManager.Instance == null || !TutorialManager.Instance.isTutorialActive) return;

        int genCount = MenuDataManager.Instance.genMonsterData.gen_count_remain;
        // Only a decrease counts as a summon: 5 to 4 fires once, while a refill from 4 to 10 only
        // resets the baseline.
        if (genCount < lastGenCount)
        {
            Fire(TutorialEvent.OnMonsterSummoned);
        }
        lastGenCount = genCount;

        TutorialStep step = TutorialManager.Instance.currentStep;
        // Egg checks run only in the two egg steps, and at most one event fires per frame because
        // each match returns.
        if (step != TutorialStep.GetEgg && step != TutorialStep.Hatch) return;
        foreach (GameObject egg in TownMng.Instance.eggs)
        {
            EggManager eggManager = egg != null ? egg.GetComponent<EggManager>() : null;
            if (eggManager == null || eggManager.eggUnit == null) continue;
            if (step == TutorialStep.GetEgg && !string.IsNullOrEmpty(eggManager.eggUnit.building_guid))
            {
                Fire(TutorialEvent.OnApproachEgg);
                return;
            }
            if (step == TutorialStep.Hatch && eggManager.eggUnit.isHatchFinished)
            {
                Fire(TutorialEvent.OnHatchSpawned);
                return;
            }
        }
    }
}
