/*
 * Shows floating damage numbers over a target. The static ShowDamageText checks the player's
 * damage-word setting and then hands the call to the singleton Instance. The instance takes a
 * DamageWord from a pool that ObjectPoolManager builds from FXController's fx_damage_word prefab.
 * When no pooled word can be had, it spawns the prefab directly and animates it with a DOTween
 * move. The pool is built by a coroutine that retries from Start, and it is rebuilt on demand if
 * it is still missing at the first spawn.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;

public class DamageTextManager : MonoBehaviour
{
    /// <summary>
    /// Both sizes are read only inside InitializePool, so changing them after the pool exists has
    /// no effect.
    /// </summary>
    [Header("对象池设置")]
    public int initialPoolSize = 30;
    public int maxPoolSize = 200;
    /// <summary>
    /// The three Describe methods differ only in their format string. Each reports the pool's
    /// AvailableCount, or returns its own message while no pool exists.
    /// </summary>
    public string DescribePoolDetails()
    {
        if (damageWordPool != null)
        {
            return string.Format(Strings.StringTable.ujr(), damageWordPool.AvailableCount);
        }
        else
        {
            return Strings.StringTable.ujs();
        }
    }

    public string DescribePoolSummary()
    {
        if (damageWordPool != null)
        {
            return string.Format(Strings.StringTable.ukn(), damageWordPool.AvailableCount);
        }
        else
        {
            return Strings.StringTable.uko();
        }
    }

    public string DescribePool()
    {
        if (damageWordPool != null)
        {
            return string.Format(Strings.StringTable.uik(), damageWordPool.AvailableCount);
        }
        else
        {
            return Strings.StringTable.uil();
        }
    }

    void Awake()
    {
        // The first instance to wake becomes the singleton. Later instances neither replace it nor
        // destroy themselves, so they still run Start and build their own pool.
        if (Instance == null) Instance = this;

    }
    void Start()
    {
        // The singletons the pool depends on may not be set yet when Start runs, so creation is
        // polled from a coroutine rather than done once here.
        StartCoroutine(InitializePoolWithRetry());
    }

    public static DamageTextManager Instance { get; private set; }
    private PrefabPool<DamageWord> damageWordPool;

    /// <summary>
    /// Makes up to five attempts with 0.5 s waits between them and none after the last, so it gives
    /// up after at most 2 s of waiting. A success exits at once through yield break. After the
    /// fifth failure it only logs, and GetDamageFromPool will still try again later.
    /// </summary>
    IEnumerator InitializePoolWithRetry()
    {
        for (int i = 1; i <= 5; i++)
        {
            Debug.Log(string.Format(Strings.StringTable.uie(), i));

            if (ObjectPoolManager.Instance != null &&
                FXController.Instance != null &&
                FXController.Instance.fx_damage_word != null)
            {
                InitializePool();
                if (damageWordPool != null)
                {
                    Debug.Log(Strings.StringTable.uif());
                    yield break;
                }
            }

            // The i < 5 test picks the message variant that says whether another attempt will
            // follow.
            Debug.LogWarning(string.Format(Strings.StringTable.uig(), i, i < 5 ? Strings.StringTable.uih() : Strings.StringTable.uii()));

            if (i < 5)
            {
                yield return new WaitForSeconds(0.5f);
            }
        }
        Debug.LogError(Strings.StringTable.uij());
    }

    /// <summary>
    /// Checks the dependencies in order and returns on the first one missing, leaving
    /// damageWordPool null. The prefab must carry a DamageWord component, because the pool is typed
    /// on DamageWord.
    /// </summary>
    private void InitializePool()
    {
        bool hasObjectPoolManager = ObjectPoolManager.Instance != null;
        bool hasFXController = FXController.Instance != null;
        bool hasPrefab = hasFXController && FXController.Instance.fx_damage_word != null;

        Debug.Log(Strings.StringTable.ujt());
        Debug.Log(string.Format(Strings.StringTable.uju(), hasObjectPoolManager));
        Debug.Log(string.Format(Strings.StringTable.ujv(), hasFXController));
        Debug.Log(string.Format(Strings.StringTable.ujw(), hasPrefab));

        if (!hasObjectPoolManager)
        {
            Debug.LogError(Strings.StringTable.ujx());
            return;
        }

        if (!hasFXController)
        {
            Debug.LogError(Strings.StringTable.ujy());
            return;
        }

        if (!hasPrefab)
        {
            Debug.LogError(Strings.StringTable.ujz());
            return;
        }

        DamageWord prefabComponent = FXController.Instance.fx_damage_word.GetComponent<DamageWord>();
        if (prefabComponent == null)
        {
            Debug.LogError(Strings.StringTable.nvr() + FXController.Instance.fx_damage_word.name + Strings.StringTable.rwj());
            Debug.LogError(Strings.StringTable.uka());
            return;
        }

        Debug.Log(Strings.StringTable.nvr() + FXController.Instance.fx_damage_word.name + Strings.StringTable.ukb());

        // The result can still be null, and every caller checks damageWordPool after this call.
        damageWordPool = ObjectPoolManager.Instance.CreatePool<DamageWord>(
            Strings.StringTable.ukc(),
            FXController.Instance.fx_damage_word,
            initialPoolSize,
            maxPoolSize
        );

        if (damageWordPool != null)
        {
            Debug.Log(string.Format(Strings.StringTable.ukd(), initialPoolSize, maxPoolSize, damageWordPool.AvailableCount));
        }
        else
        {
            Debug.LogError(Strings.StringTable.uke());
        }
    }

    public static void ShowDamageText(float damage, Transform parent, string damageType = "normal", bool isCrit = false)
    {

        // Returns silently when the player has turned damage words off. Any null along this chain
        // of UIController objects throws before the Instance check runs.
        if (!UIController.instance.pnSetting.GetComponent<PnSetting>().settingData.damageWords)
        {
            return;
        }
        if (Instance != null)
        {
            Instance.ShowDamageTextInstance(damage, parent, damageType, isCrit);
        }
        else
        {
            Debug.LogError(Strings.StringTable.ujg());
            return;
        }
    }

    /// <summary>
    /// Spawns at the origin, and the caller repositions the word. Without a pool it tries one
    /// synchronous InitializePool and returns null only if that also fails, which sends the caller
    /// to the direct fallback.
    /// </summary>
    private DamageWord GetDamageFromPool()
    {
        if (damageWordPool != null)
        {
            return damageWordPool.Spawn(default(Vector3), default(Quaternion));
        }
        else
        {
            Debug.LogWarning(Strings.StringTable.uki());

            if (ObjectPoolManager.Instance != null &&
                FXController.Instance != null && FXController.Instance.fx_damage_word != null)
            {
                InitializePool();
                if (damageWordPool != null)
                {
                    Debug.Log(Strings.StringTable.ukj());
                    return damageWordPool.Spawn(default(Vector3), default(Quaternion));
                }
                else
                {
                    Debug.LogError(Strings.StringTable.ukk());
                }
            }
            else
            {
                Debug.LogError(Strings.StringTable.ukl());
            }

            return null;
        }
    }

    private void ShowDamageTextDirect(float damage, Transform parent, string damageType, bool isCrit)
    {
        // 直接实例化方式（备用方案）
        Debug.LogWarning(Strings.StringTable.ukf());
        // The null-conditional covers both a missing FXController and a missing prefab.
        if (FXController.Instance?.fx_damage_word == null)
        {
            Debug.LogError(Strings.StringTable.ukg());
            return;
        }

        GameObject damageObj = FXController.Instance.SpawnBubbleAt(FXController.Instance.fx_damage_word, parent);
        // The start offset lands in x −15..15 and y 10..25 with z fixed at −3. The tween below
        // then moves the word a further x −50..50, y 0..35 and z −2..2 over 0.3 s.
        damageObj.transform.localPosition += new Vector3(
            UnityEngine.Random.Range(-15f, 15f),
            10 + UnityEngine.Random.Range(0, 15f),
            -3f
        );

        // 随机目标位置
        Vector3 targetPos = damageObj.transform.localPosition +
            new Vector3(
                UnityEngine.Random.Range(-50f, 50f),
                UnityEngine.Random.Range(0, 35f),
                UnityEngine.Random.Range(-2f, 2f)
            );
        damageObj.transform.DOLocalMove(targetPos, 0.3f);

        // 设置文本
        TextMeshPro tmp = damageObj.GetComponent<TextMeshPro>();
        if (tmp != null)
        {
            // FloorToInt rounds toward negative infinity, so 12.9 shows "12" and −0.5 shows "-1".
            tmp.text = Mathf.FloorToInt(damage).ToString();

            // 设置颜色
            if (isCrit)
            {
                // A critical hit overrides the per-type colour with orange and shows the crit icon
                // child if the prefab has one.
                tmp.color = new Color(1f, 0.3f, 0f, 1f);
                Transform critIconTransform = damageObj.transform.Find(Strings.StringTable.ukh());
                if (critIconTransform != null) critIconTransform.gameObject.SetActive(true);
            }
            else
            {
                // An unmatched type falls through to white, the same colour as the first branch.
                if (damageType == Strings.StringTable.se())
                {
                    tmp.color = Color.white;
                }
                else if (damageType == Strings.StringTable.GetString154())
                {
                    tmp.color = new Color(0.7044024f, 0.107315f, 0.05094729f);
                }
                else if (damageType == Strings.StringTable.GetString158())
                {
                    tmp.color = Color.green;
                }
                else if (damageType == Strings.StringTable.GetString345())
                {
                    tmp.color = new Color(0.576f, 0.102f, 0.576f, 1.0f);
                }
                else if (damageType == Strings.StringTable.nbc())
                {
                    tmp.color = Color.cyan;
                }
                else
                {
                    tmp.color = Color.white;
                }
            }
        }
    }


    /// <summary>
    /// Only the word's world position is set from parent here. Colour, text and motion are left to
    /// DamageWord.InitDamage, which receives a zero vector as its last argument.
    /// </summary>
    private void ShowDamageTextInstance(float damage, Transform parent, string damageType = "normal", bool isCrit = false)
    {
        if (parent == null)
        {
            Debug.LogError(Strings.StringTable.ujl());
            return;
        }

        DamageWord damageWord = GetDamageFromPool();

        if (damageWord != null)
        {
            Vector3 worldStartPos = parent.position;
            damageWord.transform.position = worldStartPos;
            damageWord.InitDamage(damage, damageType, isCrit, Vector3.zero);
        }
        else
        {
            // Reached only when the pool is still missing after the retry in GetDamageFromPool.
            ShowDamageTextDirect(damage, parent, damageType, isCrit);
        }
    }
}
