/*
 * Drives DOTweenAnimation components on a GameObject by their string id. Each helper fetches the
 * object's components, matches on id and usually skips components whose tween is null. It then
 * plays, reverses, rewinds, completes, restarts, delays or attaches a completion callback to the
 * matching tweens. Some helpers stop at the first match and log success or a warning, while others
 * act on every match and log only when nothing matched. The animator-swap helpers share the static
 * suspendedAnimators map: they disable an Animator, park it under the holder object, play the
 * tween through RewindAndPlayTween, and re-enable the animator from that tween's OnComplete
 * callback.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using OPS.Obfuscator.Attribute;
using UnityEngine;

[NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
public static class TweenHelper
{
	/// <summary>
	/// Acts on the first component whose id matches and whose tween exists: it completes that
	/// tween, logs success and returns, so later matching components stay untouched. With no match,
	/// a warning naming the object is logged instead.
	/// </summary>
	public static void CompleteTweenById(GameObject mb, string animaionName)
	{
		// GetComponents returns the DOTweenAnimation components on this object only, not on its
		// children, so "first match" means the first in component order.
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animaionName && dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.Complete();
				Debug.Log("成功：" + animaionName + "，跳转到动画末尾！");
				return;
			}
		}
		// Reached only when the loop found no usable match; mb.name identifies which object was
		// searched.
		Debug.LogWarning("警告：没有找到" + animaionName + "，请检查您的动画主体" + mb.name + "！");
	}

	/// <summary>
	/// Hands control of the holder from an Animator to a tween. The steps run in this order:
	/// release any earlier parked animator, disable and park the new one, restart the tween, then
	/// attach the callback that re-enables the parked animator when the tween completes.
	/// </summary>
	public static void SwapAnimatorForTween(Animator toDoAnimator, GameObject animationHander, string animaionName)
	{
		// Re-enables and forgets any animator parked by an earlier call for this holder. Without
		// this, a second call before the first tween finishes would leave that animator disabled
		// with no entry pointing to it.
		if (TweenHelper.suspendedAnimators.ContainsKey(animationHander))
		{
			Animator previous = TweenHelper.suspendedAnimators[animationHander];
			// Unity's overloaded equality makes a destroyed Animator compare equal to null, so an
			// animator destroyed meanwhile is skipped rather than touched.
			if (previous != null)
			{
				previous.enabled = true;
			}
			TweenHelper.suspendedAnimators.Remove(animationHander);
		}
		if (toDoAnimator != null)
		{
			toDoAnimator.enabled = false;
			// The indexer adds the entry, or overwrites it if one exists; after the removal above
			// it always adds.
			TweenHelper.suspendedAnimators[animationHander] = toDoAnimator;
		}
		// Completes tweens tied to the holder's transform, then rewinds and plays every tween with
		// this id from its start.
		TweenHelper.RewindAndPlayTween(animationHander, animaionName);
		// Only the first matching tween gets the restore callback. OnComplete replaces any
		// callback already set on that tween, including one from SetTweenCompleteAction.
		foreach (DOTweenAnimation dotweenAnimation in animationHander.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animaionName && dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.OnComplete(delegate
				{
					// The callback looks up the entry stored for the holder when the tween
					// completes, not the animator passed to this call. If a later swap replaced
					// the entry, that later animator is the one re-enabled and removed.
					if (TweenHelper.suspendedAnimators.ContainsKey(animationHander))
					{
						Animator stored = TweenHelper.suspendedAnimators[animationHander];
						if (stored != null)
						{
							stored.enabled = true;
						}
						TweenHelper.suspendedAnimators.Remove(animationHander);
					}
				});
				return;
			}
		}
	}

	/// <summary>
	/// Adds delayTime to the current delay of every matching tween, not just the first. For
	/// example, a delay of 0.5 with delayTime 0.25 becomes 0.75. Nothing is logged when no id
	/// matches.
	/// </summary>
	public static void AddTweenDelay(GameObject go, string animationId, float delayTime)
	{
		foreach (DOTweenAnimation dotweenAnimation in go.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animationId && dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.SetDelay(dotweenAnimation.tween.Delay() + delayTime);
			}
		}
	}

	/// <summary>
	/// Plays every matching tween backwards from its current position, then writes a plain log
	/// line, not a warning, if nothing matched.
	/// </summary>
	public static void ReverseTweenById(GameObject mb, string animaionName)
	{
		// Completes tweens tied to this transform first, so a matching tween that targets the
		// transform and was mid-way jumps to its end and then runs fully back.
		mb.transform.DOComplete(true);
		// Only records whether any match was found; the last match wins, but the value is used
		// just for the null check.
		Tween tween = null;
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animaionName && dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.PlayBackwards();
				tween = dotweenAnimation.tween;
			}
		}
		if (tween == null)
		{
			Debug.Log("警告：没有找到" + mb.name + "身上带有ID为" + animaionName + "的DOTween动画！");
		}
	}

	/// <summary>
	/// Rewinds every tween on the object regardless of id, including its delay, leaving each at its
	/// start state and not playing.
	/// </summary>
	public static void RewindAllTweens(GameObject mb)
	{
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.Rewind(true);
			}
		}
	}

	/// <summary>
	/// Calls Play on every matching tween after completing tweens tied to the transform. Play
	/// resumes from the current position, so a tween already at its end is not restarted;
	/// RewindAndPlayTween gives a fresh run. A missing id is reported with LogError.
	/// </summary>
	public static void PlayTweenById(GameObject mb, string animaionName)
	{
		mb.transform.DOComplete(true);
		Tween tween = null;
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animaionName && dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.Play<Tween>();
				tween = dotweenAnimation.tween;
			}
		}
		if (tween == null)
		{
			Debug.LogError("警告：没有找到" + mb.name + "身上带有ID为" + animaionName + "的DOTween动画！");
		}
	}

	/// <summary>
	/// Same steps and log level as ReverseTweenById.
	/// </summary>
	public static void ReverseTweenWithLog(GameObject mb, string animaionName)
	{
		mb.transform.DOComplete(true);
		Tween tween = null;
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animaionName && dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.PlayBackwards();
				tween = dotweenAnimation.tween;
			}
		}
		if (tween == null)
		{
			Debug.Log("警告：没有找到" + mb.name + "身上带有ID为" + animaionName + "的DOTween动画！");
		}
	}

	/// <summary>
	/// Sets callBack as the completion callback of every matching tween, so with two matching
	/// components it runs twice. OnComplete replaces the tween's existing callback, including the
	/// animator-restore callback set by the swap helpers, and a later swap call in turn replaces
	/// this one.
	/// </summary>
	public static void SetTweenCompleteAction(GameObject go, string animationId, Action callBack)
	{
		foreach (DOTweenAnimation dotweenAnimation in go.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animationId && dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.OnComplete(delegate
				{
					callBack();
				});
			}
		}
	}

	/// <summary>
	/// Matches on id alone, so a component whose tween is null still counts. DORestart is called on
	/// the component for the first match only, which then logs success and returns.
	/// </summary>
	public static void RestartTweenById(GameObject mb, string animaionName)
	{
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animaionName)
			{
				dotweenAnimation.DORestart(false);
				Debug.Log("成功：" + animaionName + "，重新开始播放动画！");
				return;
			}
		}
		Debug.LogWarning("警告：没有找到" + animaionName + "，请检查您的动画主体" + mb.name + "！");
	}

	/// <summary>
	/// Same flow as SwapAnimatorForTween, but the search is written as a while loop.
	/// </summary>
	public static void ResumeAnimatorAfterTween(Animator toDoAnimator, GameObject animationHander, string animaionName)
	{
		if (TweenHelper.suspendedAnimators.ContainsKey(animationHander))
		{
			Animator animator = TweenHelper.suspendedAnimators[animationHander];
			if (animator != null)
			{
				animator.enabled = true;
			}
			TweenHelper.suspendedAnimators.Remove(animationHander);
		}
		if (toDoAnimator != null)
		{
			toDoAnimator.enabled = false;
			TweenHelper.suspendedAnimators[animationHander] = toDoAnimator;
		}
		TweenHelper.RewindAndPlayTween(animationHander, animaionName);
		DOTweenAnimation[] components = animationHander.GetComponents<DOTweenAnimation>();
		int i = 0;
		while (i < components.Length)
		{
			DOTweenAnimation dotweenAnimation = components[i];
			// Non-matching or tweenless components advance i. A match falls through without
			// incrementing i, and the return below ends the loop after that single callback.
			if (!(dotweenAnimation.id == animaionName) || dotweenAnimation.tween == null)
			{
				i++;
				continue;
			}
			dotweenAnimation.tween.OnComplete(delegate
			{
				if (TweenHelper.suspendedAnimators.ContainsKey(animationHander))
				{
					Animator animator3 = TweenHelper.suspendedAnimators[animationHander];
					if (animator3 != null)
					{
						animator3.enabled = true;
					}
					TweenHelper.suspendedAnimators.Remove(animationHander);
				}
			});
			return;
		}
	}

	/// <summary>
	/// Completes every tween on the object regardless of id, skipping components that have no
	/// tween.
	/// </summary>
	public static void CompleteAllTweens(GameObject mb)
	{
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.Complete();
			}
		}
	}

	/// <summary>
	/// Same release, park, restart and restore flow as ResumeAnimatorAfterTween.
	/// </summary>
	public static void RestoreAnimatorTween(Animator toDoAnimator, GameObject animationHander, string animaionName)
	{
		if (TweenHelper.suspendedAnimators.ContainsKey(animationHander))
		{
			Animator animator = TweenHelper.suspendedAnimators[animationHander];
			if (animator != null)
			{
				animator.enabled = true;
			}
			TweenHelper.suspendedAnimators.Remove(animationHander);
		}
		if (toDoAnimator != null)
		{
			toDoAnimator.enabled = false;
			TweenHelper.suspendedAnimators[animationHander] = toDoAnimator;
		}
		TweenHelper.RewindAndPlayTween(animationHander, animaionName);
		DOTweenAnimation[] components = animationHander.GetComponents<DOTweenAnimation>();
		int i = 0;
		while (i < components.Length)
		{
			DOTweenAnimation dotweenAnimation = components[i];
			if (!(dotweenAnimation.id == animaionName) || dotweenAnimation.tween == null)
			{
				i++;
				continue;
			}
			dotweenAnimation.tween.OnComplete(delegate
			{
				if (TweenHelper.suspendedAnimators.ContainsKey(animationHander))
				{
					Animator animator3 = TweenHelper.suspendedAnimators[animationHander];
					if (animator3 != null)
					{
						animator3.enabled = true;
					}
					TweenHelper.suspendedAnimators.Remove(animationHander);
				}
			});
			return;
		}
	}

	/// <summary>
	/// The callback uses the arguments as passed now; reassigning the caller's variables afterwards
	/// has no effect on it. Each matching tween logs a line and gets its own callback, so call runs
	/// once per matching tween that completes. OnComplete replaces any earlier callback on those
	/// tweens.
	/// </summary>
	public static void InvokeWithArgumentsOnComplete<T, Q>(GameObject mb, string animaionName, Action<T, Q> call, T param1, Q param2)
	{
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animaionName && dotweenAnimation.tween != null)
			{
				Debug.Log(mb.gameObject.name + animaionName + " 成功添加动画回调!");
				dotweenAnimation.tween.OnComplete(delegate
				{
					call(param1, param2);
				});
			}
		}
	}

	/// <summary>
	/// Same as RewindAllTweens.
	/// </summary>
	public static void ResetAllTweens(GameObject mb)
	{
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.Rewind(true);
			}
		}
	}

	/// <summary>
	/// Used by every animator-swap helper. After completing tweens tied to the transform, each
	/// matching tween is rewound, including its delay, and then played. The tween therefore runs
	/// from its start even if it had finished; without the rewind, Play on a finished tween would
	/// leave it at its end.
	/// </summary>
	public static void RewindAndPlayTween(GameObject mb, string animaionName)
	{
		mb.transform.DOComplete(true);
		Tween tween = null;
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animaionName && dotweenAnimation.tween != null)
			{
				// Rewind must come before Play, because Play alone would only resume from wherever
				// the tween stopped.
				dotweenAnimation.tween.Rewind(true);
				dotweenAnimation.tween.Play<Tween>();
				tween = dotweenAnimation.tween;
			}
		}
		if (tween == null)
		{
			Debug.Log("警告：没有找到" + mb.name + "身上带有ID为" + animaionName + "的DOTween动画！");
		}
	}

	/// <summary>
	/// Same as RestartTweenById.
	/// </summary>
	public static void RestartTweenWithLog(GameObject mb, string animaionName)
	{
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animaionName)
			{
				dotweenAnimation.DORestart(false);
				Debug.Log("成功：" + animaionName + "，重新开始播放动画！");
				return;
			}
		}
		Debug.LogWarning("警告：没有找到" + animaionName + "，请检查您的动画主体" + mb.name + "！");
	}

	/// <summary>
	/// Same as CompleteAllTweens.
	/// </summary>
	public static void FinishAllTweens(GameObject mb)
	{
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.Complete();
			}
		}
	}

	/// <summary>
	/// Rewinds only the first matching tween to its start, including its delay, and leaves it
	/// paused. It then logs success and returns; with no match it warns instead.
	/// </summary>
	public static void RewindTweenById(GameObject mb, string animaionName)
	{
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animaionName && dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.Rewind(true);
				Debug.Log("成功：" + animaionName + "，动画已返回开始状态！");
				return;
			}
		}
		Debug.LogWarning("警告：没有找到" + animaionName + "，请检查您的动画主体" + mb.name + "！");
	}

	/// <summary>
	/// Same as RewindTweenById.
	/// </summary>
	public static void RewindTweenWithWarning(GameObject mb, string animaionName)
	{
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animaionName && dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.Rewind(true);
				Debug.Log("成功：" + animaionName + "，动画已返回开始状态！");
				return;
			}
		}
		Debug.LogWarning("警告：没有找到" + animaionName + "，请检查您的动画主体" + mb.name + "！");
	}

	/// <summary>
	/// PlayForward sets the direction forward and plays from where each matching tween is, so after
	/// PlayBackwards it runs back towards its end. A missing id gets a plain log line.
	/// </summary>
	public static void PlayForwardTweenById(GameObject mb, string animaionName)
	{
		mb.transform.DOComplete(true);
		Tween tween = null;
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animaionName && dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.PlayForward();
				tween = dotweenAnimation.tween;
			}
		}
		if (tween == null)
		{
			Debug.Log("警告：没有找到" + mb.name + "身上带有ID为" + animaionName + "的DOTween动画！");
		}
	}

	/// <summary>
	/// Same as AddTweenDelay.
	/// </summary>
	public static void ShiftTweenDelay(GameObject go, string animationId, float delayTime)
	{
		foreach (DOTweenAnimation dotweenAnimation in go.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animationId && dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.SetDelay(dotweenAnimation.tween.Delay() + delayTime);
			}
		}
	}

	/// <summary>
	/// Same as RewindTweenById.
	/// </summary>
	public static void RewindTweenLogged(GameObject mb, string animaionName)
	{
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animaionName && dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.Rewind(true);
				Debug.Log("成功：" + animaionName + "，动画已返回开始状态！");
				return;
			}
		}
		Debug.LogWarning("警告：没有找到" + animaionName + "，请检查您的动画主体" + mb.name + "！");
	}

	/// <summary>
	/// Same as ReverseTweenById.
	/// </summary>
	public static void ReverseTweenWithStatus(GameObject mb, string animaionName)
	{
		mb.transform.DOComplete(true);
		Tween tween = null;
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animaionName && dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.PlayBackwards();
				tween = dotweenAnimation.tween;
			}
		}
		if (tween == null)
		{
			Debug.Log("警告：没有找到" + mb.name + "身上带有ID为" + animaionName + "的DOTween动画！");
		}
	}

	/// <summary>
	/// Same as ReverseTweenById.
	/// </summary>
	public static void ReverseTweenWithMessage(GameObject mb, string animaionName)
	{
		mb.transform.DOComplete(true);
		Tween tween = null;
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animaionName && dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.PlayBackwards();
				tween = dotweenAnimation.tween;
			}
		}
		if (tween == null)
		{
			Debug.Log("警告：没有找到" + mb.name + "身上带有ID为" + animaionName + "的DOTween动画！");
		}
	}

	/// <summary>
	/// Same as AddTweenDelay; applies to every matching tween.
	/// </summary>
	public static void ExtendTweenDelay(GameObject go, string animationId, float delayTime)
	{
		foreach (DOTweenAnimation dotweenAnimation in go.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animationId && dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.SetDelay(dotweenAnimation.tween.Delay() + delayTime);
			}
		}
	}

	/// <summary>
	/// Acts on the first matching tween only: it kills the tween without jumping to its end, calls
	/// Rewind on the same handle, logs and returns.
	/// </summary>
	public static void KillAndRewindTween(GameObject mb, string animaionName)
	{
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animaionName && dotweenAnimation.tween != null)
			{
				// The false argument stops Kill from completing the tween first, so it is stopped
				// wherever it was.
				dotweenAnimation.tween.Kill(false);
				dotweenAnimation.tween.Rewind(true);
				Debug.Log("成功：" + animaionName + "，停止播放动画！");
				return;
			}
		}
		Debug.LogWarning("警告：没有找到" + animaionName + "，请检查您的动画主体" + mb.name + "！");
	}

	/// <summary>
	/// Same as PlayForwardTweenById.
	/// </summary>
	public static void PlayForwardWithLog(GameObject mb, string animaionName)
	{
		mb.transform.DOComplete(true);
		Tween tween = null;
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animaionName && dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.PlayForward();
				tween = dotweenAnimation.tween;
			}
		}
		if (tween == null)
		{
			Debug.Log("警告：没有找到" + mb.name + "身上带有ID为" + animaionName + "的DOTween动画！");
		}
	}

	/// <summary>
	/// Same as CompleteTweenById.
	/// </summary>
	public static void CompleteTweenWithLog(GameObject mb, string animaionName)
	{
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animaionName && dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.Complete();
				Debug.Log("成功：" + animaionName + "，跳转到动画末尾！");
				return;
			}
		}
		Debug.LogWarning("警告：没有找到" + animaionName + "，请检查您的动画主体" + mb.name + "！");
	}

	/// <summary>
	/// Same steps as RewindAndPlayTween, but the swap helpers do not call it.
	/// </summary>
	public static void RewindAndPlayTweenLogged(GameObject mb, string animaionName)
	{
		mb.transform.DOComplete(true);
		Tween tween = null;
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animaionName && dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.Rewind(true);
				dotweenAnimation.tween.Play<Tween>();
				tween = dotweenAnimation.tween;
			}
		}
		if (tween == null)
		{
			Debug.Log("警告：没有找到" + mb.name + "身上带有ID为" + animaionName + "的DOTween动画！");
		}
	}

	/// <summary>
	/// Same as RestartTweenById.
	/// </summary>
	public static void RestartTweenLogged(GameObject mb, string animaionName)
	{
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animaionName)
			{
				dotweenAnimation.DORestart(false);
				Debug.Log("成功：" + animaionName + "，重新开始播放动画！");
				return;
			}
		}
		Debug.LogWarning("警告：没有找到" + animaionName + "，请检查您的动画主体" + mb.name + "！");
	}

	/// <summary>
	/// Same as PlayTweenById, including LogError on a missing id.
	/// </summary>
	public static void PlayTweenWithError(GameObject mb, string animaionName)
	{
		mb.transform.DOComplete(true);
		Tween tween = null;
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animaionName && dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.Play<Tween>();
				tween = dotweenAnimation.tween;
			}
		}
		if (tween == null)
		{
			Debug.LogError("警告：没有找到" + mb.name + "身上带有ID为" + animaionName + "的DOTween动画！");
		}
	}

	/// <summary>
	/// Same as CompleteTweenById.
	/// </summary>
	public static void CompleteTweenLogged(GameObject mb, string animaionName)
	{
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animaionName && dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.Complete();
				Debug.Log("成功：" + animaionName + "，跳转到动画末尾！");
				return;
			}
		}
		Debug.LogWarning("警告：没有找到" + animaionName + "，请检查您的动画主体" + mb.name + "！");
	}

	/// <summary>
	/// Same as RewindAllTweens.
	/// </summary>
	public static void RewindAllTweenHandles(GameObject mb)
	{
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.Rewind(true);
			}
		}
	}

	/// <summary>
	/// Same as CompleteAllTweens.
	/// </summary>
	public static void CompleteAllTweenHandles(GameObject mb)
	{
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.Complete();
			}
		}
	}

	/// <summary>
	/// Same as RewindTweenById.
	/// </summary>
	public static void RewindTweenNotify(GameObject mb, string animaionName)
	{
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animaionName && dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.Rewind(true);
				Debug.Log("成功：" + animaionName + "，动画已返回开始状态！");
				return;
			}
		}
		Debug.LogWarning("警告：没有找到" + animaionName + "，请检查您的动画主体" + mb.name + "！");
	}

	/// <summary>
	/// Same as CompleteTweenById.
	/// </summary>
	public static void CompleteTweenNotify(GameObject mb, string animaionName)
	{
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animaionName && dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.Complete();
				Debug.Log("成功：" + animaionName + "，跳转到动画末尾！");
				return;
			}
		}
		Debug.LogWarning("警告：没有找到" + animaionName + "，请检查您的动画主体" + mb.name + "！");
	}

	/// <summary>
	/// Same as PlayTweenById.
	/// </summary>
	public static void PlayTweenWithErrorLog(GameObject mb, string animaionName)
	{
		mb.transform.DOComplete(true);
		Tween tween = null;
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animaionName && dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.Play<Tween>();
				tween = dotweenAnimation.tween;
			}
		}
		if (tween == null)
		{
			Debug.LogError("警告：没有找到" + mb.name + "身上带有ID为" + animaionName + "的DOTween动画！");
		}
	}

	/// <summary>
	/// Same as PlayTweenById.
	/// </summary>
	public static void PlayTweenWithErrorMessage(GameObject mb, string animaionName)
	{
		mb.transform.DOComplete(true);
		Tween tween = null;
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animaionName && dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.Play<Tween>();
				tween = dotweenAnimation.tween;
			}
		}
		if (tween == null)
		{
			Debug.LogError("警告：没有找到" + mb.name + "身上带有ID为" + animaionName + "的DOTween动画！");
		}
	}

	/// <summary>
	/// Same as ReverseTweenById.
	/// </summary>
	public static void ReverseTweenMessaged(GameObject mb, string animaionName)
	{
		mb.transform.DOComplete(true);
		Tween tween = null;
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animaionName && dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.PlayBackwards();
				tween = dotweenAnimation.tween;
			}
		}
		if (tween == null)
		{
			Debug.Log("警告：没有找到" + mb.name + "身上带有ID为" + animaionName + "的DOTween动画！");
		}
	}

	/// <summary>
	/// Same as RewindTweenById.
	/// </summary>
	public static void RewindTweenWithLogStatus(GameObject mb, string animaionName)
	{
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animaionName && dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.Rewind(true);
				Debug.Log("成功：" + animaionName + "，动画已返回开始状态！");
				return;
			}
		}
		Debug.LogWarning("警告：没有找到" + animaionName + "，请检查您的动画主体" + mb.name + "！");
	}

	/// <summary>
	/// Same as SetTweenCompleteAction: every matching tween's completion callback is replaced.
	/// </summary>
	public static void SetTweenCompleteCallback(GameObject go, string animationId, Action callBack)
	{
		foreach (DOTweenAnimation dotweenAnimation in go.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animationId && dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.OnComplete(delegate
				{
					callBack();
				});
			}
		}
	}

	/// <summary>
	/// Same flow as SwapAnimatorForTween; break after the first match ends the method just as
	/// return does there.
	/// </summary>
	public static void ResumeAnimatorTween(Animator toDoAnimator, GameObject animationHander, string animaionName)
	{
		if (TweenHelper.suspendedAnimators.ContainsKey(animationHander))
		{
			Animator animator = TweenHelper.suspendedAnimators[animationHander];
			if (animator != null)
			{
				animator.enabled = true;
			}
			TweenHelper.suspendedAnimators.Remove(animationHander);
		}
		if (toDoAnimator != null)
		{
			toDoAnimator.enabled = false;
			TweenHelper.suspendedAnimators[animationHander] = toDoAnimator;
		}
		TweenHelper.RewindAndPlayTween(animationHander, animaionName);
		foreach (DOTweenAnimation dotweenAnimation in animationHander.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animaionName && dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.OnComplete(delegate
				{
					if (TweenHelper.suspendedAnimators.ContainsKey(animationHander))
					{
						Animator animator3 = TweenHelper.suspendedAnimators[animationHander];
						if (animator3 != null)
						{
							animator3.enabled = true;
						}
						TweenHelper.suspendedAnimators.Remove(animationHander);
					}
				});
				break;
			}
		}
	}

	/// <summary>
	/// Same as PlayForwardTweenById.
	/// </summary>
	public static void PlayForwardTweenLogged(GameObject mb, string animaionName)
	{
		mb.transform.DOComplete(true);
		Tween tween = null;
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animaionName && dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.PlayForward();
				tween = dotweenAnimation.tween;
			}
		}
		if (tween == null)
		{
			Debug.Log("警告：没有找到" + mb.name + "身上带有ID为" + animaionName + "的DOTween动画！");
		}
	}

	/// <summary>
	/// Same as CompleteTweenById.
	/// </summary>
	public static void CompleteTweenWithWarning(GameObject mb, string animaionName)
	{
		foreach (DOTweenAnimation dotweenAnimation in mb.GetComponents<DOTweenAnimation>())
		{
			if (dotweenAnimation.id == animaionName && dotweenAnimation.tween != null)
			{
				dotweenAnimation.tween.Complete();
				Debug.Log("成功：" + animaionName + "，跳转到动画末尾！");
				return;
			}
		}
		Debug.LogWarning("警告：没有找到" + animaionName + "，请检查您的动画主体" + mb.name + "！");
	}

	/// <summary>
	/// Same release, park, restart and restore flow as ResumeAnimatorAfterTween.
	/// </summary>
	public static void ApplyAnimatorTween(Animator toDoAnimator, GameObject animationHander, string animaionName)
	{
		if (TweenHelper.suspendedAnimators.ContainsKey(animationHander))
		{
			Animator animator = TweenHelper.suspendedAnimators[animationHander];
			if (animator != null)
			{
				animator.enabled = true;
			}
			TweenHelper.suspendedAnimators.Remove(animationHander);
		}
		if (toDoAnimator != null)
		{
			toDoAnimator.enabled = false;
			TweenHelper.suspendedAnimators[animationHander] = toDoAnimator;
		}
		TweenHelper.RewindAndPlayTween(animationHander, animaionName);
		DOTweenAnimation[] components = animationHander.GetComponents<DOTweenAnimation>();
		int i = 0;
		while (i < components.Length)
		{
			DOTweenAnimation dotweenAnimation = components[i];
			if (!(dotweenAnimation.id == animaionName) || dotweenAnimation.tween == null)
			{
				i++;
				continue;
			}
			dotweenAnimation.tween.OnComplete(delegate
			{
				if (TweenHelper.suspendedAnimators.ContainsKey(animationHander))
				{
					Animator animator3 = TweenHelper.suspendedAnimators[animationHander];
					if (animator3 != null)
					{
						animator3.enabled = true;
					}
					TweenHelper.suspendedAnimators.Remove(animationHander);
				}
			});
			return;
		}
	}

	/// <summary>
	/// Runs once before any member of the class is first used. AppBootstrap.Bootstrapper.Initialize
	/// is called before the map is created, so the map exists whenever a helper reads it.
	/// </summary>
	static TweenHelper()
	{
		AppBootstrap.Bootstrapper.Initialize();
		TweenHelper.suspendedAnimators = new Dictionary<GameObject, Animator>();
	}

	/// <summary>
	/// Maps each holder object passed to the swap helpers to the Animator they disabled. An entry
	/// lives until the tween's completion callback or the next swap for the same holder re-enables
	/// the animator and removes it.
	/// </summary>
	private static Dictionary<GameObject, Animator> suspendedAnimators;
}
