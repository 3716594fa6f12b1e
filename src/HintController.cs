/*
 * Runs two independent timed loops of altar dialogue. The first is a random-interval voice loop
 * started from Start. The second is a fixed-interval rite hint loop that other code starts and
 * stops through StartAltarLoop and StopAltarLoop. Each loop keeps a Coroutine handle plus an
 * active flag, so repeated start calls never stack a second coroutine. Both loops stay silent
 * while a tutorial runs, show localized text on the altar talk panel, and call AltarLoopAnimation
 * if the altar animator's base layer is in "Hi".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HintController : MonoBehaviour
{ // 플레이어에게 도움을 주는 제단 대사 기능 스크립트

    public string[] msgList;

    private Coroutine voiceRoutine;
    private Coroutine riteHintRoutine;
    /// <summary>
    /// Set only by the start methods and cleared only by the stop methods; while true, further
    /// start calls return early.
    /// </summary>
    private bool voiceActive;
    private bool riteHintActive;
    private bool equipHintVisible;

    /// <summary>
    /// Bounds for the float Random.Range in VoiceRoutine, so lines are spaced 120 to 300 seconds
    /// apart by default.
    /// </summary>
    public float minInterval = 120f; // 2분
    public float maxInterval = 300f; // 5분

    /// <summary>
    /// A missing tutorial object or manager counts as no tutorial, so the hint loops speak in that
    /// case.
    /// </summary>
    public bool IsTutorialInProgress()
    {
        if (MainController.Instance.tutorialGobj != null)
        {
            TutorialManager tutorialManager = MainController.Instance.tutorialGobj.GetComponent<TutorialInitializer>().tutorialManager;
            if (tutorialManager != null) // TutorialManager 스크립트가 제대로 참조되었는지 확인
            {
                // 튜토리얼이 실행 중일 때 true 반환
                return tutorialManager.isTutorialActive;
            }
        }
        // 둘 중 하나라도 null이면 false 반환
        return false;
    }
    #region voice
    IEnumerator VoiceRoutine()
    {
        // The first attempt comes 3 seconds after the loop starts. After that the random wait
        // follows every attempt, including skipped ones, so a tutorial pauses output but never
        // resets the timer.
        yield return new WaitForSeconds(3f);
        while (true)
        {
            // 튜토리얼이 활성화 상태가 아니라면 (비활성화 상태라면) 음성 출력
            if (!IsTutorialInProgress())
            {
                VoicePrint();
            }
            // "minInterval"초와 "maxInterval"초 사이의 난수를 반환하며, wait 변수에 랜덤한 시간을 넣는다.
            float wait = Random.Range(minInterval, maxInterval);   // 랜덤으로 음성이 출력될 수 있게끔 설정
            yield return new WaitForSeconds(wait);
        }
    }

    public void StartHintLoop()
    {
        if (voiceActive) return;
        // The old handle is stopped before it is replaced, so a leftover coroutine never runs
        // alongside the new one.
        if (voiceRoutine != null) StopCoroutine(voiceRoutine);
        voiceActive = true;
        voiceRoutine = StartCoroutine(VoiceRoutine());
    }

    public void ResetHintLoop()
    {
        if (voiceRoutine != null)
        {
            StopCoroutine(voiceRoutine);
            voiceRoutine = null;
        }
        voiceActive = false;
    }

    #endregion

    /// <summary>
    /// 제단 음성 출력 부문
    /// </summary>
    void VoicePrint()
    {
        // With an empty list, the index below would be msgList[0] and would throw, so the method
        // returns first.
        if (msgList.Length == 0)
        {
            return;
        }
        // A busy panel drops this cycle's line instead of queuing it. The next try waits a full
        // random interval.
        if (UIController.instance.pnAltarTalk.GetComponent<PnAltarTalk>().isTalking == true)
        {
            return;
        }

        // The int overload of Random.Range excludes its upper bound, so the index stays within 0
        // to Length-1.
        string value = msgList[Random.Range(0, msgList.Length)];
        UIController.instance.pnAltarTalk.GetComponent<PnAltarTalk>().ShowDialogueWithDelay(9, MainController.Instance.i18N_Controller.GetLocalizedValue(value), default(Color), false, false);

        if (TownMng.Instance.altar.GetComponent<AltarController>().AnimatorHelp.anim.GetCurrentAnimatorStateInfo(0).IsName("Hi"))
        {
            TownMng.Instance.altar.GetComponent<AltarController>().AltarLoopAnimation();
        }

        Debug.Log("제단 힌트 실행됨 : " + value);

    }

    void Start()
    {
        // msgList is assigned after the loop starts. The first VoicePrint runs 3 seconds later, so
        // it already sees the filled list.
        StartHintLoop();
        msgList = new[] { "A_Alter_ID_0100", "A_Alter_ID_0101", "A_Alter_ID_0102", "A_Alter_ID_0103", "A_Alter_ID_0104",
        "A_Alter_ID_0105", "A_Alter_ID_0106", "A_Alter_ID_0107", "A_Alter_ID_0108", "A_Alter_ID_D_0100",
        "A_Alter_ID_D_0101", "A_Alter_ID_D_0102", "A_Alter_ID_D_0103", "A_Alter_ID_D_0104", "A_Alter_ID_D_0105",
        "A_Alter_ID_D_0106", "A_Alter_ID_D_0107", "A_Alter_ID_D_0108", "A_Alter_ID_D_0109", "A_Alter_ID_D_0110",
        "A_Alter_ID_D_0111", "A_Alter_ID_D_0112", "A_Alter_ID_D_0113", "A_Alter_ID_D_0114", "A_Alter_ID_D_0115",
        "A_Alter_ID_D_0116", "A_Alter_ID_D_0117", "A_Alter_ID_D_0118", "A_Alter_ID_D_0119", "A_Alter_ID_D_0120",
        "A_Alter_ID_D_0121", "A_Alter_ID_D_0122", "A_Alter_ID_D_0123", "A_Alter_ID_D_0124", "A_Alter_ID_D_0125",
        "A_Alter_ID_D_0126", "A_Alter_ID_D_0127", "A_Alter_ID_D_0128", "A_Alter_ID_D_0129" };
        // Start에서는 음성 관련만 초기화
    }
    void Update()
    {
        // In debug mode, pressing Z skips the random timer and shows one fixed line through the
        // same panel and animation path, without checking isTalking or the tutorial.
        if (MainController.Instance.isDebugMode && Input.GetKeyDown(KeyCode.Z)) // 디버그 모드에서 Z 키를 눌렀을 시
        {
            string value = "A_Alter_ID_D_0128";
            Debug.Log("강제 출력 대사 : " + MainController.Instance.i18N_Controller.GetLocalizedValue(value));
            UIController.instance.pnAltarTalk.GetComponent<PnAltarTalk>().ShowDialogueWithDelay(9, MainController.Instance.i18N_Controller.GetLocalizedValue(value), default(Color), false, false);
            if (TownMng.Instance.altar.GetComponent<AltarController>().AnimatorHelp.anim.GetCurrentAnimatorStateInfo(0).IsName("Hi"))
            {
                TownMng.Instance.altar.GetComponent<AltarController>().AltarLoopAnimation();
            }
        }
        
    }
    public void StartAltarLoop()
    {
        // Same guard as StartHintLoop, so calling this repeatedly leaves a single RiteHintRoutine
        // running.
        if (riteHintActive) return;
        if (riteHintRoutine != null)
        {
            StopCoroutine(riteHintRoutine);
            riteHintRoutine = null;
        }
        riteHintActive = true;
        riteHintRoutine = StartCoroutine(RiteHintRoutine());
    }
    public void StopAltarLoop()
    {
        if (riteHintRoutine != null)
        {
            StopCoroutine(riteHintRoutine);
            riteHintRoutine = null;
        }
        riteHintActive = false;
    }
    IEnumerator RiteHintRoutine()
    {
        yield return new WaitForSeconds(5f);
        while (true) // 30초 단위로 말을 건다.
        {
            // A hint needs four things together: no tutorial, at least one hero, a researched
            // altar, and an altar not in CDphase.
            if (!IsTutorialInProgress() && TownMng.Instance.heros.Count > 0 && TownMng.Instance.altar.GetComponent<AltarController>().altarUnit.isResearched == true
                && TownMng.Instance.altar.GetComponent<AltarController>().altarUnit.CDphase == false) // 튜토리얼이 활성화 상태가 아니라면 (비활성화 상태라면) 음성 출력
            {
                // The hint is shown only when both altar hero slots are empty. One placed hero is
                // enough to silence it.
                if (TownMng.Instance.altar.GetComponent<AltarController>().hero1 == null &&
                    TownMng.Instance.altar.GetComponent<AltarController>().hero2 == null)
                {
                    string value = "I_Altar_ID_Hint_0000";
                    UIController.instance.pnAltarTalk.GetComponent<PnAltarTalk>().ShowDialogueWithDelay(5, MainController.Instance.i18N_Controller.GetLocalizedValue(value), default(Color), false, false);
                    if (TownMng.Instance.altar.GetComponent<AltarController>().AnimatorHelp.anim.GetCurrentAnimatorStateInfo(0).IsName("Hi"))
                    {
                        TownMng.Instance.altar.GetComponent<AltarController>().AltarLoopAnimation();
                    }
                }
            }

            // This wait follows every check, whether or not a hint was shown.
            yield return new WaitForSeconds(30f);
        }
    }


}
