using System;

/// <summary>
/// 蛋的数据（存档）：父母的基因、品质、年龄，所在建筑和孵化进度。
/// id is the egg kind (its prefab catalog name, e.g. "BaseMonsterEgg" or "I-Egg-G").
/// </summary>
[Serializable]
public class EggUnit : MemberUnit
{
    public string egg_gene;
    public string parent1_gene;
    public string parent2_gene;
    public string parent1_quality;
    public string parent2_quality;
    public float parent1_age;
    public float parent2_age;
    public bool is_parent1_rare;
    public bool is_parent2_rare;

    public string hero_id;
    public string portrait_img_path;
    public string building_guid;
    public int hatch_index = -1;
    public float hatch_time;
    public bool isHatchFinished;
}
