using System;
using UnityEngine;

// The animation helper that heroes, monsters, buildings, decorations, the altar and items add to themselves.
// The owner hands it its Animator (under any of the field names below); it plays states by name and calls back
// when a state played once reaches its end.
public class AnimatorUtil : MonoBehaviour
{
    public Animator animator;
    public Animator animator2 { get => animator; set => animator = value; }
    public Animator anim { get => animator; set => animator = value; }
    public Animator _Animator { get => animator; set => animator = value; }

    string currentState = "";
    string onceState;
    Action onceEnd;

    // Play a state; a state already playing goes on.
    public void Play(string state)
    {
        if (animator == null || string.IsNullOrEmpty(state)) return;
        if (currentState != state) onceEnd = null;
        currentState = state;
        animator.Play(state);
    }
    public void play(string state) => Play(state);
    public void ChangeState(string state) => Play(state);
    public void UpdateSpeed(string state) => Play(state);
    public void AnimatorPlay(string state) => Play(state);
    public void ChangeAnimator(string state) => Play(state);
    public void ChangeAni(string state) => Play(state);
    public void PlayAni(string state) => Play(state);
    public void PlayAnimation(string state) => Play(state);
    public void PlayAnimator(string state) => Play(state);
    public void PlaySAnimation(string state) => Play(state);
    public void PlayAnimName(string state) => Play(state);
    public void ExeActionAnimation(string state) => Play(state);
    public void SetAnimation(string state) => Play(state);
    public void PlayBool(string state) => Play(state);
    public void SetAnimatorBool(string state) => Play(state);
    public void SetBool(string state) => Play(state);
    public void setAnimatorRun(string state) => Play(state);

    // Play a state from a given normalized time (restarts it).
    public void Play(string state, int layer, float normalizedTime)
    {
        if (animator == null || string.IsNullOrEmpty(state)) return;
        onceEnd = null;
        currentState = state;
        animator.Play(state, layer, normalizedTime);
    }
    public void playIgnore(string state, int layer, float normalizedTime) => Play(state, layer, normalizedTime);
    public void PlayState(string state, int layer, float normalizedTime) => Play(state, layer, normalizedTime);

    // Play a state once and call onEnd when it reaches its end; restart says whether a state already playing starts over.
    public void Play(string state, Action onEnd, bool restart)
    {
        if (animator == null || string.IsNullOrEmpty(state)) { onEnd?.Invoke(); return; }
        if (restart || currentState != state || animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f) animator.Play(state, -1, 0f);
        currentState = state;
        onceState = state;
        onceEnd = onEnd;
    }
    public void play(string state, Action onEnd, bool restart) => Play(state, onEnd, restart);
    public void PlayOnce(string state, Action onEnd, bool restart) => Play(state, onEnd, restart);
    public void playOnce(string state, Action onEnd, bool restart) => Play(state, onEnd, restart);
    public void PlayAniForce(string state, Action onEnd, bool restart) => Play(state, onEnd, restart);
    public void PlayWithCallback(string state, Action onEnd, bool restart) => Play(state, onEnd, restart);
    public void PlayAnimation(string state, Action onEnd, bool restart) => Play(state, onEnd, restart);

    public void SetAnimTrigger(string trigger) { if (animator != null) animator.SetTrigger(trigger); }
    public void PlayTrigger(string trigger) => SetAnimTrigger(trigger);
    // Items play their pop-up clip from the start.
    public void SetAnimatorTrigger(string state, int layer, float normalizedTime) => Play(state, layer, normalizedTime);

    public string GetCurrentStateName() => currentState;
    public string GetNowState() => GetCurrentStateName();
    public string GetCurStateString() => GetCurrentStateName();
    public string CheckCurrentStateName() => GetCurrentStateName();
    public string CurrentAnimationName() => GetCurrentStateName();

    // Length in seconds of a state's clip (the stand-in's clips last one second at speed 1).
    public float GetFloat(string state) => animator == null ? 0f : animator.GetCurrentAnimatorStateInfo(0).length;

    public void SetSpeed(float speed, bool onlyIfDifferent)
    {
        if (animator == null || (onlyIfDifferent && animator.speed == speed)) return;
        animator.speed = speed;
    }

    void Update()
    {
        if (onceEnd == null || animator == null) return;
        AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
        if (!info.IsName(onceState)) { onceEnd = null; return; }
        if (info.normalizedTime < 1f) return;
        Action end = onceEnd;
        onceEnd = null;
        end();
    }
}
