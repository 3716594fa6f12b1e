/*
 * Shows a floating damage number that is reused through a prefab pool. InitDamage writes the
 * floored value, picks a colour and optional background from the damage type and crit flag,
 * jitters the position, starts a move tween and a delayed fade, then schedules ReturnToPool after
 * displayDuration. ReturnToPool hands the instance to the pool found under Def.UI_伤害数字, or
 * destroys it when no pool is found. OnSpawn and OnDespawn kill the stored tweens, cancel pending
 * invokes and reset the animating flag, colour and background for the next use.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

/// 伤害数字


public class DamageWord : MonoBehaviour, IPoolable
{
    [Header("组件引用")]
    public TextMeshPro textMeshPro;
    public GameObject bgObject;

    [Header("动画设置")]
    public float animationDuration = 0.2f;
    public float displayDuration = 2f;

    /// <summary>
    /// Tween handles are kept so OnSpawn, OnDespawn and OnDestroy can kill them; isAnimating blocks
    /// a second animation until one of those methods or OnFadeComplete clears it.
    /// </summary>
    private Tween moveTween;
    private Tween fadeTween;
    private bool isAnimating = false;

    void Awake()
    {
        if (textMeshPro == null)
        {
            textMeshPro = GetComponent<TextMeshPro>();
        }

        // If no child has the looked-up name, ?. leaves bgObject null, and every later use checks
        // for that.
        if (bgObject == null)
        {
            bgObject = transform.Find(Strings.StringTable.GetBackgroundName())?.gameObject;
        }
    }

    /// <summary>
    /// 初始化伤害数字(敌人小怪)
    /// </summary>
    public void InitDamage(float damageValue, string damageType = "normal", bool isCritical = false, Vector3 worldPos = default)
    {
        // FloorToInt rounds down, so 12.9 shows "12" and -0.5 shows "-1".
        textMeshPro.text = Mathf.FloorToInt(damageValue).ToString();
        SetNumberColor(damageType, isCritical);

        // default(Vector3) is (0,0,0), so a number can't be placed exactly at the world origin; it
        // keeps its current position instead.
        if (worldPos != default(Vector3))
        {
            transform.position = worldPos;
        }

        transform.position += new Vector3(UnityEngine.Random.Range(-1.5f, 1.5f), UnityEngine.Random.Range(1f, 2.5f), UnityEngine.Random.Range(-0.3f, 0.3f));

        // With the defaults, the move lasts 0.2s and the fade ends at 1s delay + 0.3s = 1.3s, both
        // before ReturnToPool runs at 2s.
        PlayUpAndFadeAnimation();

        // 手动触发回收
        Invoke("ReturnToPool", displayDuration);
    }

    /// <summary>
    /// 动画完成时重置状态
    /// </summary>
    public void OnFadeComplete()
    {
        isAnimating = false;
    }

    /// <summary>
    /// 播放向上运动并淡出的动画
    /// </summary>
    void PlayUpAndFadeAnimation()
    {
        // Without a reset, a repeated InitDamage on the same instance changes the text and colour
        // but plays no animation.
        if (isAnimating) return;
        isAnimating = true;

        // 向上运动
        Vector3 upPosition = transform.position + new Vector3(Random.Range(-50f, 50f), Random.Range(25f, 75f), Random.Range(-2f, 2f));
        // The target adds x ±50, y 25–75 and z ±2 to transform.position, and DOLocalMove tweens
        // localPosition toward it over animationDuration.
        moveTween = transform.DOLocalMove(upPosition, animationDuration);

        // 文字淡出
        if (textMeshPro != null)
        {
            // Alpha is forced to 1 first, so the fade starts from opaque even if an earlier fade
            // left it at 0.
            Color color = textMeshPro.color;
            color.a = 1f;
            textMeshPro.color = color;

            fadeTween = textMeshPro.DOFade(0f, 0.3f)
                .SetDelay(1f);
        }
    }

    /// <summary>
    /// 设置颜色
    /// </summary>
    void SetNumberColor(string inputString, bool isCrit)
    {
        // A crit ignores inputString entirely.
        if (isCrit)
        {
            // 暴击：显示背景
            textMeshPro.color = new Color(1f, 0.3f, 0f, 1f); // 亮红色

            if (bgObject != null)
            {
                bgObject.SetActive(true);
            }
        }
        else
        {
            // 普通伤害
            if (bgObject != null)
            {
                bgObject.SetActive(false);
            }

            // Unknown types fall to white, like "一般"; the guarded case compares against a string
            // fetched at runtime, which a constant label can't express.
            switch (inputString)
            {
                case "一般":
                    textMeshPro.color = Color.white;
                    break;
                case "暗影":
                    textMeshPro.color = new Color(0.7044024f, 0.107315f, 0.05094729f);
                    break;
                case var type when type == Strings.StringTable.GetString158():
                    textMeshPro.color = ColorPalette.OliveGreen;
                    break;
                case "治疗":
                    textMeshPro.color = new Color(0.576f, 0.102f, 0.576f, 1f);
                    break;
                case "宇宙":
                    textMeshPro.color = Color.cyan;
                    break;
                case "致死":
                    textMeshPro.color = new Color(74f / 255f, 74f / 255f, 74f / 255f, 1f); // 灰色
                    break;
                default:
                    textMeshPro.color = Color.white;
                    break;
            }
        }
    }

    /// <summary>
    /// 回收到对象池
    /// </summary>
    void ReturnToPool()
    {
        if (this == null || gameObject == null) return;

        // 如果没有池，直接销毁（备用方案）
        PrefabPool<DamageWord> pool = ObjectPoolManager.Instance?.GetPool<DamageWord>(Def.UI_伤害数字);
        // The null-conditional yields null when ObjectPoolManager.Instance is null, which also
        // leads to Destroy.
        if (pool != null)
        {
            pool.Despawn(this);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// 从对象池取出时重置状态
    /// </summary>
    public void OnSpawn()
    {
        isAnimating = false;

        if (moveTween != null)
        {
            moveTween.Kill();
            moveTween = null;
        }

        if (fadeTween != null)
        {
            fadeTween.Kill();
            fadeTween = null;
        }

        // This drops a pending ReturnToPool from the previous use, so an old timer can't return
        // the reused number early.
        CancelInvoke();

        if (textMeshPro != null)
        {
            Color color = Color.white;
            color.a = 1f;
            textMeshPro.color = color;
        }

        if (bgObject != null)
        {
            bgObject.SetActive(false);
        }

        // Position isn't reset here because InitDamage sets it.
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }

    /// <summary>
    /// 清理资源
    /// </summary>
    public void OnDespawn()
    {
        if (this == null || gameObject == null) return;

        // 停止所有动画
        if (moveTween != null)
        {
            moveTween.Kill();
            moveTween = null;
        }

        if (fadeTween != null)
        {
            fadeTween.Kill();
            fadeTween = null;
        }

        TweenHelper.RewindAllTweens(gameObject);

        // 取消所有延迟调用
        CancelInvoke();

        // 重置动画状态
        isAnimating = false;

        // 重置文本
        if (textMeshPro != null)
        {
            // Alpha returns to 1 but the RGB of the last damage colour stays until OnSpawn sets
            // white.
            textMeshPro.text = Strings.StringTable.GetString114();
            Color color = textMeshPro.color;
            color.a = 1f;
            textMeshPro.color = color;
        }
    }

    /// <summary>
    /// 当对象被销毁时清理
    /// </summary>
    void OnDestroy()
    {
        // Killing the tweens here stops them from still targeting the destroyed transform and
        // text.
        if (moveTween != null)
        {
            moveTween.Kill();
            moveTween = null;
        }

        if (fadeTween != null)
        {
            fadeTween.Kill();
            fadeTween = null;
        }
    }
}
