/*
 * Drives manual monster spawning. A progress timer fills at a rate read from GenMonsterLevelTable
 * for the current level, and each time it reaches total_time one spawn charge is banked, up to a
 * per-level cap. TickSpawnCountdown scales by Time.deltaTime and does nothing while
 * auto-generation is on in MenuDataManager. IncrementLevel moves to the next table row, which can
 * change both the rate and the cap.
 */
using UnityEngine;

[System.Serializable]
public class GenMonsterData
{
    public int level;
    public float current_progress_time;
    public float total_time;
    public int gen_count_remain;

    public float ProgressRate
    {
        get
        {
            return float.Parse(GenMonsterLevelTable.GetLevelData()[level].GenMonsterSpeedPerSec);
        }
    }
    public int MaxGenCount
    {
        get
        {
            return int.Parse(GenMonsterLevelTable.GetLevelData()[level].MaxCount);
        }
    }

    //出怪进度更新
    public void TickSpawnCountdown()
    {
        if (MenuDataManager.Instance.autoGenMonsterData.is_auto_gen_mode == false)
        {
            // For example, with a rate of 2 and a deltaTime of 0.02, each call adds 0.04; filling
            // 120 from 0 takes 3000 calls.
            current_progress_time += Time.deltaTime * ProgressRate;
            //进度条变满且未超过怪物容量上限，开始生成怪物
            if (current_progress_time >= total_time)
            {
                //如果未超过生怪数量上限
                if (gen_count_remain < MaxGenCount)
                {
                    //怪物数量+1
                    gen_count_remain += 1;
                    //重置进度条
                    current_progress_time = 0;
                }
                else
                {
                    //总容量已满
                    gen_count_remain = MaxGenCount;
                    // At the cap the bar is held full, so if gen_count_remain later falls below
                    // the cap, the next tick adds a charge at once.
                    current_progress_time = total_time;
                }
            }
        }
        
    }
    //升级增加MonsterGenSlot的数量
    public void IncrementLevel()
    {

        level += 1;

    }
    
    public void RecalculateTotalTime()
    {
        total_time = 120;
    }

    public void ResetGenerationDefaults()
    {
        // Starting one unit short of 120 makes the first charge arrive quickly; at rate 1 it comes
        // after about one second of ticks, on top of the three charges given here.
        current_progress_time = 119;
        total_time = 120;
        gen_count_remain = 3;
        level = 0;
    }
}
