/*
 * Switches the training building's business on and off through TownMng.isTrainningChild: OnBuilt
 * sets it to true, and RemoveEffect sets it to false. TrainingDuration reads entry 1 of the stats
 * row and falls back to 1 when that entry is empty.
 */
using DG.Tweening;
using OPS.Obfuscator.Attribute;
using UnityEngine;

public class DecorateTrainningChild : DecorateController
{
    public override void LoadData(DecorateData _d, bool createFX = true)
    {
        base.LoadData(_d, createFX);
        Debug.Log("添加培训保育区配好建筑之后会发生");
    }

    [NotObfuscatedCause("Because the method might be a method called through reflection.")]
    public override void RecycleBuilding()
    {
        // The flag is cleared before the base recycle, so it does not stay set after the building
        // is removed.
        RemoveEffect();
        base.RecycleBuilding();
    }

    public override void OnBuilt()
    {
        TownMng.Instance.isTrainningChild = true;
        Debug.Log("培训保育区开始业务");
    }

    /// <summary>
    /// 培训时长
    /// </summary>
    public float TrainingDuration
    {
        get
        {
            string value = data.ReadEntryStatsA()[1];
            if (string.IsNullOrEmpty(value))
            {
                Debug.LogError("培训保育区培训时长配置为空");
                return 1f;
            }
            // A non-numeric entry makes float.Parse throw.
            return float.Parse(value);
        }
    }

    public override void RemoveEffect()
    {
        TownMng.Instance.isTrainningChild = false;
        Debug.Log("培训保育区结束业务");
    }

    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    public override void Update()
    {
        base.Update();
    }
}
