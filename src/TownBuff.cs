/*
 * Represents a timed town buff identified by TBuffId, whose display text and '|'-separated
 * parameter and weight lists are looked up in BuffRepository on every access. Construction sets
 * the timer: the id-only constructor rolls max_duration from a fixed weighted table, and the other
 * constructor takes a duration in seconds. Both constructors then start current_duration at
 * max_duration and pick one parameter by weight. The pick uses ParseParamValues and
 * ParseWeightValues, which must keep their entries at the same index positions. The static
 * RollDurationSeconds applies the same duration table without creating a buff.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using OPS.Obfuscator.Attribute;

[Serializable]
[NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
[NotObfuscatedCause("Namespace: Because of compatibility component: .Net Framework - Compatibility : Because of the 'Do not obfuscate serializable classes' settings.")]
[NotObfuscatedCause("Class: Because of compatibility component: .Net Framework - Compatibility : Because of the 'Do not obfuscate serializable classes' settings.")]
public class TownBuff
{
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public string TBuffId;
    
    // Buff持续时间（秒）
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public float current_duration;
    
    /// <summary>
    /// max_duration is the full length in seconds, and current_duration starts equal to it in both
    /// non-default constructors.
    /// </summary>
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public float max_duration;
    
    // 默认持续时间选项：5分钟(300s)、15分钟(900s)、20分钟(1200s)、30分钟(1800s)
    [JsonIgnore]
    private static readonly float[] defaultDurationOptions = new float[] { 5f, 15f, 20f, 30f }; // 单位：分钟
    
    // 权重分布：5分钟(10)、15分钟(30)、20分钟(10)、30分钟(5)
    [JsonIgnore]
    private static readonly float[] durationProbabilities = new float[] { 10f, 30f, 10f, 5f };
    
    /// <summary>
    /// 选中的参数值
    /// </summary>
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public float param;
    
    /// <summary>
    /// 选中参数对应的权重
    /// </summary>
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public float weight;
    
    /// <summary>
    /// Runs once, before the type's first use, so AppBootstrap.Bootstrapper.Initialize is called
    /// before any constructor or static method here.
    /// </summary>
    static TownBuff()
    {
        AppBootstrap.Bootstrapper.Initialize();
    }
    
    /// <summary>
    /// 获取参数数组（使用|分隔）
    /// </summary>
    public float[] ParseParamValues()
    {
        // Each call looks up the entry again rather than caching it, so a missing id or an empty
        // params string gives an empty array.
        BuffDefinition entry = BuffRepository.Get(TBuffId);
        if (entry == null || string.IsNullOrEmpty(entry.GetParams()))
        {
            return new float[0];
        }
        
        // An entry that fails float.TryParse is left at 0 instead of being dropped, which keeps
        // indexes aligned with the weight list; "1.5|x|3" becomes [1.5, 0, 3].
        string[] paramStrings = entry.GetParams().Split('|');
        float[] paramsArray = new float[paramStrings.Length];
        
        for (int i = 0; i < paramStrings.Length; i++)
        {
            float paramValue;
            if (float.TryParse(paramStrings[i], out paramValue))
            {
                paramsArray[i] = paramValue;
            }
        }
        
        return paramsArray;
    }
    
    /// <summary>
    /// 获取buff名称
    /// </summary>
    public string Name => BuffRepository.Get(TBuffId).GetName();
    
    /// <summary>
    /// 获取buff描述
    /// </summary>
    public string Description => BuffRepository.Get(TBuffId).GetDescription();
    
    /// <summary>
    /// 获取buff提示
    /// </summary>
    public string Tooltip => BuffRepository.Get(TBuffId).GetTooltip();
    
    /// <summary>
    /// 获取buff图标
    /// </summary>
    public string Icon => BuffRepository.Get(TBuffId).GetIcon();
    
    /// <summary>
    /// 默认构造函数
    /// </summary>
    public TownBuff() { }
    
    /// <summary>
    /// 用于JSON反序列化的构造函数
    /// </summary>
    [JsonConstructor]
    public TownBuff(string TBuffId)
    {
        // Json.NET calls this constructor with the TBuffId value and then assigns any remaining
        // fields found in the JSON, so saved durations, param and weight replace the rolled ones
        // when present.
        this.TBuffId = TBuffId;
        
        // 生成默认持续时间
        GenerateDefaultDuration();
        // The duration must be rolled before this copy, or current_duration would stay 0.
        current_duration = max_duration;
        
        // 按权重随机选择参数
        InferParametersFromStaticData();
    }
    
    /// <summary>
    /// 获取权重数组（使用|分隔）
    /// </summary>
    public float[] ParseWeightValues()
    {
        // Same parsing rules as ParseParamValues: a missing entry or empty weight string gives an
        // empty array, and bad entries become 0 at their position.
        BuffDefinition entry = BuffRepository.Get(TBuffId);
        if (entry == null || string.IsNullOrEmpty(entry.GetWeight()))
        {
            return new float[0];
        }
        
        string[] weightStrings = entry.GetWeight().Split('|');
        float[] weightsArray = new float[weightStrings.Length];
        
        for (int i = 0; i < weightStrings.Length; i++)
        {
            float weightValue;
            if (float.TryParse(weightStrings[i], out weightValue))
            {
                weightsArray[i] = weightValue;
            }
        }
        
        return weightsArray;
    }
    
    /// <summary>
    /// 使用固定持续时间的构造函数
    /// </summary>
    public TownBuff(string TBuffId, float fixedDurationSeconds)
    {
        this.TBuffId = TBuffId;
        // No roll happens here; the caller's seconds are used as given, and the log divides by 60
        // to show minutes, so 600 is logged as 10.
        max_duration = fixedDurationSeconds;
        current_duration = max_duration;
        
        // 按权重随机选择参数
        InferParametersFromStaticData();
        
        Debug.Log(string.Format(Strings.StringTable.lhx(), fixedDurationSeconds / 60f, Name));
    }
    
    /// <summary>
    /// 根据概率分布随机生成持续时间（秒）
    /// </summary>
    private void GenerateDefaultDuration()
    {
        // The weights 10+30+10+5 give a total of 55, so the "no weight" branch below is only
        // reached if the table is edited to non-positive sums.
        float totalProbability = 0f;
        for (int i = 0; i < durationProbabilities.Length; i++)
        {
            totalProbability += durationProbabilities[i];
        }
        
        if (totalProbability <= 0)
        {
            max_duration = 900f; // 默认15分钟
            Debug.LogWarning(Strings.StringTable.lhq());
            return;
        }
        
        // 根据概率分布随机选择
        float randomValue = UnityEngine.Random.Range(0f, totalProbability);
        float currentProb = 0f;
        
        // Cumulative pick over the weights: a roll of 37.2 passes 10, then falls within 40,
        // selecting index 1, so 15 minutes gives 900 seconds. Ranges are [0,10] for 5 min, (10,40]
        // for 15, (40,50] for 20 and (50,55] for 30.
        for (int i = 0; i < defaultDurationOptions.Length && i < durationProbabilities.Length; i++)
        {
            currentProb += durationProbabilities[i];
            if (randomValue <= currentProb)
            {
                max_duration = defaultDurationOptions[i] * 60f; // 转换为秒
                Debug.Log(string.Format(Strings.StringTable.lhr(), defaultDurationOptions[i], durationProbabilities[i], Name));
                return;
            }
        }
        
        // 如果循环结束还没返回，选择最后一个有效选项
        int lastValidIndex = Mathf.Min(defaultDurationOptions.Length, durationProbabilities.Length) - 1;
        if (lastValidIndex >= 0)
        {
            max_duration = defaultDurationOptions[lastValidIndex] * 60f;
            Debug.Log(string.Format(Strings.StringTable.lhs(), defaultDurationOptions[lastValidIndex]));
        }
        else
        {
            max_duration = 900f; // 默认15分钟
        }
    }
    
    /// <summary>
    /// 静态方法：根据概率分布计算持续时间（秒）
    /// </summary>
    public static float RollDurationSeconds()
    {
        // Same weighted table and steps as GenerateDefaultDuration, but it returns the seconds
        // instead of writing max_duration and does not touch any instance.
        float totalProbability = 0f;
        for (int i = 0; i < durationProbabilities.Length; i++)
        {
            totalProbability += durationProbabilities[i];
        }
        
        if (totalProbability <= 0)
        {
            Debug.LogWarning(Strings.StringTable.lhq());
            return 900f; // 默认15分钟
        }
        
        // 根据概率分布随机选择
        float randomValue = UnityEngine.Random.Range(0f, totalProbability);
        float currentProb = 0f;
        
        for (int i = 0; i < defaultDurationOptions.Length && i < durationProbabilities.Length; i++)
        {
            currentProb += durationProbabilities[i];
            if (randomValue <= currentProb)
            {
                float durationSeconds = defaultDurationOptions[i] * 60f; // 转换为秒
                Debug.Log(string.Format(Strings.StringTable.lht(), defaultDurationOptions[i], durationProbabilities[i]));
                return durationSeconds;
            }
        }
        
        // 如果循环结束还没返回，选择最后一个有效选项
        int lastValidIndex = Mathf.Min(defaultDurationOptions.Length, durationProbabilities.Length) - 1;
        if (lastValidIndex >= 0)
        {
            float durationSeconds = defaultDurationOptions[lastValidIndex] * 60f;
            Debug.Log(string.Format(Strings.StringTable.lhs(), defaultDurationOptions[lastValidIndex]));
            return durationSeconds;
        }
        
        return 900f; // 默认15分钟
    }
    
    /// <summary>
    /// 按权重随机选择参数与权重
    /// </summary>
    private void InferParametersFromStaticData()
    {
        // Params and weights are paired by index, so the pick below is only meaningful if both
        // strings list entries in the same order.
        float[] paramValues = ParseParamValues();
        float[] weightValues = ParseWeightValues();
        
        if (paramValues.Length == 0 || weightValues.Length == 0)
        {
            param = 0f;
            weight = 0f;
            return;
        }
        
        // Extra entries in the longer list are ignored; three params with two weights only
        // consider the first two params.
        int count = Mathf.Min(paramValues.Length, weightValues.Length);
        if (count == 0)
        {
            param = 0f;
            weight = 0f;
            return;
        }
        
        float totalWeight = 0f;
        for (int i = 0; i < count; i++)
        {
            totalWeight += weightValues[i];
        }
        
        // With all weights zero or negative, the integer Random.Range excludes its upper bound, so
        // the index is uniformly 0 to count-1.
        if (totalWeight <= 0)
        {
            // 权重和无效时，随机选择
            int randomIndex = UnityEngine.Random.Range(0, count);
            param = paramValues[randomIndex];
            weight = weightValues[randomIndex];
            return;
        }
        
        // 根据权重随机选择
        float random = UnityEngine.Random.Range(0f, totalWeight);
        float currentWeightSum = 0f;
        
        for (int i = 0; i < count; i++)
        {
            currentWeightSum += weightValues[i];
            if (random <= currentWeightSum)
            {
                param = paramValues[i];
                weight = weightValues[i];
                return;
            }
        }
        
        // 兜底：选择最后一个
        param = paramValues[count - 1];
        weight = weightValues[count - 1];
    }
}
