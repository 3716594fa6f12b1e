/*
 * Gives a pooled bubble-text effect a timed fallback return to its pool, plus ways to stop it and
 * restore its state. ScheduleAutoReturn stores the pool key and arms a delayed call to
 * HandleReturnToPool. That call hands the object to FXController.Instance.ReturnToPool with the
 * key, or destroys it when there is no key or no controller. The other public methods each cancel
 * every pending invoke, kill the stored tween and call TweenHelper.RewindAllTweens on the object.
 * ResetAndRecycle, RecycleImmediately and RecycleAndReset also restore identity rotation and unit
 * scale.
 */
using UnityEngine;
using DG.Tweening;
using OPS.Obfuscator.Attribute;

/// <summary>
/// 冒泡文本组件 - 现在只作为FXController的引用存在
/// 所有效果逻辑已统一到FXController中
/// </summary>
[NotObfuscatedCause("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
[NotObfuscatedCause("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class BubbleText : MonoBehaviour
{
    /// <summary>
    /// Delay in seconds passed to Invoke; with the default 2, the object goes back 2 seconds after
    /// the last ScheduleAutoReturn call.
    /// </summary>
    [Header("动画设置")]
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public float autoReturnDelay = 2f; // 自动回收延迟时间
    
    /// <summary>
    /// When this is null at return time, the object is destroyed instead of pooled.
    /// </summary>
    private GameObject poolKey; // 用于回收到正确的对象池
    private Tween detachedTween;

    /// <summary>
    /// Reached only through Invoke by name from ScheduleAutoReturn, so renaming it breaks the
    /// timer.
    /// </summary>
    void HandleReturnToPool()
    {
        // Unity's overloaded equality treats a destroyed object as null, so a late call on a
        // destroyed component returns here.
        if (this == null || gameObject == null) return;
        
        // 停止动画
        if (detachedTween != null)
        {
            detachedTween.Kill();
            detachedTween = null;
        }
        
        // 回收到对象池
        if (poolKey != null && FXController.Instance != null)
        {
            // The object is handed to the controller rather than destroyed, so it can be reused.
            FXController.Instance.ReturnToPool(poolKey, gameObject);
        }
        else
        {
            // 如果没有池键，直接销毁
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// 回收到对象池（可能通过反射调用）
    /// </summary>
    [NotObfuscatedCause("Because the method might be a method called through reflection.")]
    private void ReturnToPool()
    {
        // Same guard, tween kill and pool-or-destroy choice as HandleReturnToPool.
        if (this == null || gameObject == null) return;

        if (detachedTween != null)
        {
            detachedTween.Kill();
            detachedTween = null;
        }

        if (poolKey != null && FXController.Instance != null)
        {
            FXController.Instance.ReturnToPool(poolKey, gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
    
    /// <summary>
    /// 当对象销毁时清理动画
    /// </summary>
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    void OnDestroy()
    {
        if (detachedTween != null)
        {
            detachedTween.Kill();
            detachedTween = null;
        }
    }

    public void ScheduleAutoReturn(GameObject key)
    {
        // The key is stored before the timer is armed so the delayed call reads it. Calling again
        // replaces the key and restarts the countdown: with a delay of 2, calls at 0s and 1.5s
        // give one return at 3.5s.
        poolKey = key;
        // 设置自动回收计时器（备用机制）
        CancelInvoke(nameof(HandleReturnToPool));
        Invoke(nameof(HandleReturnToPool), autoReturnDelay);
    }

    
    /// <summary>
    /// 取消自动返回池并清理动画
    /// </summary>
    public void CancelAndRecycle()
    {
        if (this == null || gameObject == null) return;
        if (detachedTween != null)
        {
            detachedTween.Kill();
            detachedTween = null;
        }
        // Without a method name this cancels every pending invoke on the component, including the
        // auto-return, so the object is not handed back later.
        CancelInvoke();
        TweenHelper.RewindAllTweens(gameObject);
    }
    
    /// <summary>
    /// 重置状态（准备回收到对象池时调用）
    /// 统一的重置逻辑，避免在多个地方重复
    /// </summary>
    public void ResetAndRecycle()
    {
        // 停止所有延迟调用
        CancelInvoke();
        
        // 杀死所有DOTween动画
        if (detachedTween != null)
        {
            detachedTween.Kill();
            detachedTween = null;
        }
        // Runs after the stored tween is killed, before the transform is reset.
        TweenHelper.RewindAllTweens(gameObject);
        
        // 重置变换
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }

    /// <summary>
    /// 重置状态
    /// </summary>
    public void RecycleImmediately()
    {
        // This variant has no destroyed-object check, so it expects a live component.
        CancelInvoke();

        if (detachedTween != null)
        {
            detachedTween.Kill();
            detachedTween = null;
        }
        TweenHelper.RewindAllTweens(gameObject);

        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }

    /// <summary>
    /// 重置状态
    /// </summary>
    public void RecycleAndReset()
    {
        CancelInvoke();

        if (detachedTween != null)
        {
            detachedTween.Kill();
            detachedTween = null;
        }
        TweenHelper.RewindAllTweens(gameObject);

        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Same steps as CancelAndRecycle, which leave the transform as it is.
    /// </summary>
    public void StopAndRecycle()
    {
        if (this == null || gameObject == null) return;
        if (detachedTween != null)
        {
            detachedTween.Kill();
            detachedTween = null;
        }
        CancelInvoke();
        TweenHelper.RewindAllTweens(gameObject);
    }

    public void HaltAndRecycle()
    {
        if (this == null || gameObject == null) return;
        if (detachedTween != null)
        {
            detachedTween.Kill();
            detachedTween = null;
        }
        CancelInvoke();
        TweenHelper.RewindAllTweens(gameObject);
    }

    public void AbortAndRecycle()
    {
        if (this == null || gameObject == null) return;
        if (detachedTween != null)
        {
            detachedTween.Kill();
            detachedTween = null;
        }
        CancelInvoke();
        TweenHelper.RewindAllTweens(gameObject);
    }
}
