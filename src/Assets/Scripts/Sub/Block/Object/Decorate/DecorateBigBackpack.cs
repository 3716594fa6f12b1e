using Strings;
using UnityEngine;

public class DecorateBigBackpack : DecorateController
{
    public void UpdateFromBase()
    {
        base.Update();
    }
    public void OnBackpackOpened(DecorateData a, bool b = true)
    {
        base.LoadData(a, b);
        Debug.Log("大背包释放");
    }

    public void OnBackpackClosed(DecorateData a, bool b = true)
    {
        base.LoadData(a, b);
        Debug.Log(StringTable.gaw());
    }

    public bool JoinEggEnabled
    {
        get
        {
            if (data.big_backpack_data == null)
            {
                data.big_backpack_data = new DecorateBigBackpackData();
            }

            return data.big_backpack_data.isJoinEgg;
        }
        set
        {
            if (data.big_backpack_data == null)
            {
                data.big_backpack_data = new DecorateBigBackpackData();
            }

            data.big_backpack_data.isJoinEgg = value;
        }
    }
    
    private string[] HeroIds
    {
        get
        {
            return data.ReadEntryStatsA()[1].Split('|');
        }
    }

    private string[] AbilityIds
    {
        get { return data.ReadEntryStatsA()[2].Split('|'); }
    }

    private string[] AbilityValues
    {
        get { return data.ReadEntryStatsA()[3].Split('|'); }
    }

    public float BackpackMultiplier
    {
        get
        {
            string extentProperty = data.ReadEntryStatsA()[4];
            if (string.IsNullOrEmpty(extentProperty))
            {
                Debug.LogError("属性数值)没有");
                return 1;
            }

            return 1 + float.Parse(extentProperty) / 100;
        }
    }
    public void ActivateJoinEgg()
    {
        JoinEggEnabled = true;
    }

    public void EnableJoinEgg()
    {
        JoinEggEnabled = true;
    }

    public void ActivateJoinEggMode()
    {
        JoinEggEnabled = true;
    }

    public void TurnOnJoinEgg()
    {
        JoinEggEnabled = true;
    }

    public void DisableJoinEgg()
    {
        JoinEggEnabled = false;
    }

    public void DisableJoinEggMode()
    {
        JoinEggEnabled = false;
    }
    
    /// <summary>
    /// 所有英雄小技能增加
    /// </summary>
    public void ApplyBonusAbilities()
    {
        RemoveEffect();
        if (!JoinEggEnabled)
        {
            Debug.Log("装备效果不具备");
            return;
        }

        foreach (GameObject hero in TownMng.Instance.heros)
        {
            for (int i = 0; i < HeroIds.Length; i++)
            {
                if (!string.IsNullOrEmpty(HeroIds[i]) && i < AbilityIds.Length  && i < AbilityValues.Length)
                {
                    if (string.IsNullOrEmpty(AbilityIds[i]) || string.IsNullOrEmpty(AbilityValues[i]))
                    {
                        Debug.LogError("建筑數據配置有誤" + HeroIds[i] + "+" + AbilityIds[i] + "+" + AbilityValues[i] );
                        continue;
                    }
                    if (HeroIds[i] == hero.GetComponent<HeroManager>().heroUnit.id)
                    {
                        hero.GetComponent<HeroManager>().AddAbility(new SpecialAbility(AbilityIds[i],float.Parse(AbilityValues[i]) ,int.Parse(data.lv.ToString()),"",""));
                        Debug.Log("隨機存檔加" + hero.GetComponent<HeroManager>().heroUnit.id + "添加特技" + AbilityIds[i]);
                    }
                }
            }
        }
        // 转换形态
        foreach (GameObject heroicspirit in TownMng.Instance.heroicSpirits)
        {
            for (int i = 0; i < HeroIds.Length; i++)
            {
                if (!string.IsNullOrEmpty(HeroIds[i]) && i < AbilityIds.Length  && i < AbilityValues.Length )
                {
                    if (string.IsNullOrEmpty(AbilityIds[i]) || string.IsNullOrEmpty(AbilityValues[i])) continue;
                    if (HeroIds[i] == heroicspirit.GetComponent<HeroManager>().heroUnit.id)
                    { 
                        heroicspirit.GetComponent<HeroManager>().AddAbility(new SpecialAbility(AbilityIds[i],float.Parse(AbilityValues[i]),int.Parse(data.lv.ToString()),"",""));
                        Debug.Log("对已变形的项圈加" + heroicspirit.GetComponent<HeroManager>().heroUnit.id + "添加特技" + AbilityIds[i]);
                    }
                }
            }
        }
        Debug.Log("给英雄小技能加额外的小技能增长");
        
    }
    
    public void ApplyTrainingAbilities()
    {
        foreach (GameObject hero in TownMng.Instance.heros)
        {
            for (int i = 0; i < HeroIds.Length; i++)
            {
                if (!string.IsNullOrEmpty(HeroIds[i]) && i < AbilityIds.Length  && i < AbilityValues.Length )
                {
                    if (string.IsNullOrEmpty(AbilityIds[i]) || string.IsNullOrEmpty(AbilityValues[i])) continue;
                    if (HeroIds[i] == hero.GetComponent<HeroManager>().heroUnit.id)
                    { 
                        hero.GetComponent<HeroManager>().RemoveAbility(new SpecialAbility(AbilityIds[i],float.Parse(AbilityValues[i]),int.Parse(data.lv.ToString()),"一阶级数","不是一阶级数，返回为空"));
                    }
                }
            }
        }

        foreach (GameObject heroicspirit in TownMng.Instance.heroicSpirits)
        {
            for (int i = 0; i < HeroIds.Length; i++)
            {
                if (!string.IsNullOrEmpty(HeroIds[i]) && i < AbilityIds.Length && i < AbilityValues.Length)
                {
                    if (string.IsNullOrEmpty(AbilityIds[i]) || string.IsNullOrEmpty(AbilityValues[i])) continue;
                    if (HeroIds[i] == heroicspirit.GetComponent<HeroManager>().heroUnit.id)
                    { 
                        heroicspirit.GetComponent<HeroManager>().RemoveAbility(new SpecialAbility(AbilityIds[i],float.Parse(AbilityValues[i]),int.Parse(data.lv.ToString()),"项圈一阶","不是一阶级数，返回为空"));
                    }
                }
            }
        }
        Debug.Log("开始");
        
    }
    
    public override void OnBuilt()
    {
        RemoveEffect();
        if (!JoinEggEnabled)
        {
            Debug.Log("装备效果不具备");
            return;
        }

        foreach (GameObject hero in TownMng.Instance.heros)
        {
            for (int i = 0; i < HeroIds.Length; i++)
            {
                if (!string.IsNullOrEmpty(HeroIds[i]) && i < AbilityIds.Length  && i < AbilityValues.Length)
                {
                    if (string.IsNullOrEmpty(AbilityIds[i]) || string.IsNullOrEmpty(AbilityValues[i]))
                    {
                        Debug.LogError("建築數據配置有誤" + HeroIds[i] + " + " + AbilityIds[i] + " + " + AbilityValues[i] );
                        continue;
                    }
                    if (HeroIds[i] == hero.GetComponent<HeroManager>().heroUnit.id)
                    {
                        hero.GetComponent<HeroManager>().AddAbility(new SpecialAbility(AbilityIds[i],float.Parse(AbilityValues[i]),int.Parse(data.lv.ToString()),"",data.id.ToString()));
                        Debug.Log("隨機存檔" + hero.GetComponent<HeroManager>().heroUnit.id + "添加特技" + AbilityIds[i]);
                    }
                }
            }
        }
        // 转换形态
        foreach (GameObject heroicspirit in TownMng.Instance.heroicSpirits)
        {
            for (int i = 0; i < HeroIds.Length; i++)
            {
                if (!string.IsNullOrEmpty(HeroIds[i]) && i < AbilityIds.Length  && i < AbilityValues.Length )
                {
                    if (string.IsNullOrEmpty(AbilityIds[i]) || string.IsNullOrEmpty(AbilityValues[i])) continue;
                    if (HeroIds[i] == heroicspirit.GetComponent<HeroManager>().heroUnit.id)
                    { 
                        heroicspirit.GetComponent<HeroManager>().AddAbility(new SpecialAbility(AbilityIds[i],float.Parse(AbilityValues[i]),int.Parse(data.lv.ToString()),"",data.id.ToString()));
                        Debug.Log("已变形象" + heroicspirit.GetComponent<HeroManager>().heroUnit.id + "添加特技" + AbilityIds[i]);
                    }
                }
            }
        }
        Debug.Log("給已有英雄小技能加額外的小技能增長");
    }

    public void ApplyBuffAbilities()
    {
        RemoveEffect();
        if (!JoinEggEnabled)
        {
            Debug.Log(StringTable.gbm());
            return;
        }

        foreach (GameObject hero in TownMng.Instance.heros)
        {
            for (int i = 0; i < HeroIds.Length; i++)
            {
                if (!string.IsNullOrEmpty(HeroIds[i]) && i < AbilityIds.Length  && i < AbilityValues.Length)
                {
                    if (string.IsNullOrEmpty(AbilityIds[i]) || string.IsNullOrEmpty(AbilityValues[i]))
                    {
                        Debug.LogError(StringTable.gbn() + HeroIds[i] + StringTable.gbo() + AbilityIds[i] + StringTable.gbp() + AbilityValues[i]);
                        continue;
                    }
                    if (HeroIds[i] == hero.GetComponent<HeroManager>().heroUnit.id)
                    {
                        hero.GetComponent<HeroManager>().AddAbility(new SpecialAbility(AbilityIds[i],float.Parse(AbilityValues[i]),int.Parse(data.lv.ToString()),StringTable.gbq(),StringTable.gbr()));
                        Debug.Log(StringTable.gbs() + hero.GetComponent<HeroManager>().heroUnit.id + StringTable.gbt() + AbilityIds[i]);
                    }
                }
            }
        }

        foreach (GameObject heroicspirit in TownMng.Instance.heroicSpirits)
        {
            for (int i = 0; i < HeroIds.Length; i++)
            {
                if (!string.IsNullOrEmpty(HeroIds[i]) && i < AbilityIds.Length  && i < AbilityValues.Length )
                {
                    if (string.IsNullOrEmpty(AbilityIds[i]) || string.IsNullOrEmpty(AbilityValues[i])) continue;
                    if (HeroIds[i] == heroicspirit.GetComponent<HeroManager>().heroUnit.id)
                    { 
                        heroicspirit.GetComponent<HeroManager>().AddAbility(new SpecialAbility(AbilityIds[i],float.Parse(AbilityValues[i]),int.Parse(data.lv.ToString()),StringTable.gbu(),StringTable.gbv()));
                        Debug.Log(StringTable.gbw() + heroicspirit.GetComponent<HeroManager>().heroUnit.id + StringTable.gbx() + AbilityIds[i]);
                    }
                }
            }
        }
        Debug.Log(StringTable.gby());
    }

    public void ApplyDebuffAbilities()
    {
        RemoveEffect();
        if (!JoinEggEnabled)
        {
            Debug.Log(StringTable.gbz());
            return;
        }

        foreach (GameObject hero in TownMng.Instance.heros)
        {
            for (int i = 0; i < HeroIds.Length; i++)
            {
                if (!string.IsNullOrEmpty(HeroIds[i]) && i < AbilityIds.Length  && i < AbilityValues.Length)
                {
                    if (string.IsNullOrEmpty(AbilityIds[i]) || string.IsNullOrEmpty(AbilityValues[i]))
                    {
                        Debug.LogError(StringTable.gca() + HeroIds[i] + StringTable.gcb() + AbilityIds[i] + StringTable.gcc() + AbilityValues[i]);
                        continue;
                    }
                    if (HeroIds[i] == hero.GetComponent<HeroManager>().heroUnit.id)
                    {
                        hero.GetComponent<HeroManager>().AddAbility(new SpecialAbility(AbilityIds[i],float.Parse(AbilityValues[i]),int.Parse(data.lv.ToString()),StringTable.gcd(),StringTable.gce()));
                        Debug.Log(StringTable.gcf() + hero.GetComponent<HeroManager>().heroUnit.id + StringTable.gcg() + AbilityIds[i]);
                    }
                }
            }
        }

        foreach (GameObject heroicspirit in TownMng.Instance.heroicSpirits)
        {
            for (int i = 0; i < HeroIds.Length; i++)
            {
                if (!string.IsNullOrEmpty(HeroIds[i]) && i < AbilityIds.Length  && i < AbilityValues.Length )
                {
                    if (string.IsNullOrEmpty(AbilityIds[i]) || string.IsNullOrEmpty(AbilityValues[i])) continue;
                    if (HeroIds[i] == heroicspirit.GetComponent<HeroManager>().heroUnit.id)
                    { 
                        heroicspirit.GetComponent<HeroManager>().AddAbility(new SpecialAbility(AbilityIds[i],float.Parse(AbilityValues[i]),int.Parse(data.lv.ToString()),StringTable.gch(),StringTable.gci()));
                        Debug.Log(StringTable.gcj() + heroicspirit.GetComponent<HeroManager>().heroUnit.id + StringTable.gck() + AbilityIds[i]);
                    }
                }
            }
        }
        Debug.Log(StringTable.gcl());
    }

    public void ApplyDefenseAbilities()
    {
        RemoveEffect();
        if (!JoinEggEnabled)
        {
            Debug.Log(StringTable.gcn());
            return;
        }

        foreach (GameObject hero in TownMng.Instance.heros)
        {
            for (int i = 0; i < HeroIds.Length; i++)
            {
                if (!string.IsNullOrEmpty(HeroIds[i]) && i < AbilityIds.Length  && i < AbilityValues.Length)
                {
                    if (string.IsNullOrEmpty(AbilityIds[i]) || string.IsNullOrEmpty(AbilityValues[i]))
                    {
                        Debug.LogError(StringTable.gco() + HeroIds[i] + StringTable.gcp() + AbilityIds[i] + StringTable.gcq() + AbilityValues[i]);
                        continue;
                    }
                    if (HeroIds[i] == hero.GetComponent<HeroManager>().heroUnit.id)
                    {
                        hero.GetComponent<HeroManager>().AddAbility(new SpecialAbility(AbilityIds[i],float.Parse(AbilityValues[i]),int.Parse(data.lv.ToString()),StringTable.gcr(),StringTable.gcs()));
                        Debug.Log(StringTable.gct() + hero.GetComponent<HeroManager>().heroUnit.id + StringTable.gcu() + AbilityIds[i]);
                    }
                }
            }
        }

        foreach (GameObject heroicspirit in TownMng.Instance.heroicSpirits)
        {
            for (int i = 0; i < HeroIds.Length; i++)
            {
                if (!string.IsNullOrEmpty(HeroIds[i]) && i < AbilityIds.Length  && i < AbilityValues.Length )
                {
                    if (string.IsNullOrEmpty(AbilityIds[i]) || string.IsNullOrEmpty(AbilityValues[i])) continue;
                    if (HeroIds[i] == heroicspirit.GetComponent<HeroManager>().heroUnit.id)
                    { 
                        heroicspirit.GetComponent<HeroManager>().AddAbility(new SpecialAbility(AbilityIds[i],float.Parse(AbilityValues[i]),int.Parse(data.lv.ToString()),StringTable.gcv(),StringTable.gcw()));
                        Debug.Log(StringTable.gcx() + heroicspirit.GetComponent<HeroManager>().heroUnit.id + StringTable.gcy() + AbilityIds[i]);
                    }
                }
            }
        }
        Debug.Log(StringTable.gcz());
    }

    public void UpdateBase()
    {
        base.Update();
    }
    public void ResetBaseStateFinal()
    {
        base.OnClickDecorate();
    }

    #region 移除
    
    public void ApplyPassiveBonuses()
    {
        foreach (GameObject hero in TownMng.Instance.heros)
        {
            for (int i = 0; i < HeroIds.Length; i++)
            {
                if (!string.IsNullOrEmpty(HeroIds[i]) && i < AbilityIds.Length  && i < AbilityValues.Length )
                {
                    if (string.IsNullOrEmpty(AbilityIds[i]) || string.IsNullOrEmpty(AbilityValues[i])) continue;
                    if (HeroIds[i] == hero.GetComponent<HeroManager>().heroUnit.id)
                    { 
                        hero.GetComponent<HeroManager>().RemoveAbility(new SpecialAbility(AbilityIds[i],float.Parse(AbilityValues[i]),int.Parse(data.lv.ToString()),"去除一阶段","不是一阶级数，返回为空"));
                    }
                }
            }
        }

        foreach (GameObject heroicspirit in TownMng.Instance.heroicSpirits)
        {
            for (int i = 0; i < HeroIds.Length; i++)
            {
                if (!string.IsNullOrEmpty(HeroIds[i]) && i < AbilityIds.Length  && i < AbilityValues.Length )
                {
                    if (string.IsNullOrEmpty(AbilityIds[i]) || string.IsNullOrEmpty(AbilityValues[i])) continue;
                    if (HeroIds[i] == heroicspirit.GetComponent<HeroManager>().heroUnit.id)
                    { 
                        heroicspirit.GetComponent<HeroManager>().RemoveAbility(new SpecialAbility(AbilityIds[i],float.Parse(AbilityValues[i]),int.Parse(data.lv.ToString()),"除去項鍊一階段","不是一階級數，返回為空"));
                    }
                }
            }
        }
        Debug.Log("不再解释结束");
        
    }
    
    public void ApplyPassiveAbilities()
    {
        foreach (GameObject hero in TownMng.Instance.heros)
        {
            for (int i = 0; i < HeroIds.Length; i++)
            {
                if (!string.IsNullOrEmpty(HeroIds[i]) && i < AbilityIds.Length  && i < AbilityValues.Length )
                {
                    if (string.IsNullOrEmpty(AbilityIds[i]) || string.IsNullOrEmpty(AbilityValues[i])) continue;
                    if (HeroIds[i] == hero.GetComponent<HeroManager>().heroUnit.id)
                    { 
                        hero.GetComponent<HeroManager>().RemoveAbility(new SpecialAbility(AbilityIds[i],float.Parse(AbilityValues[i]),int.Parse(data.lv.ToString()),"降低颜色","因为去除新品级数量，返回为空"));
                    }
                }
            }
        }

        foreach (GameObject heroicspirit in TownMng.Instance.heroicSpirits)
        {
            for (int i = 0; i < HeroIds.Length; i++)
            {
                if (!string.IsNullOrEmpty(HeroIds[i]) && i < AbilityIds.Length  && i < AbilityValues.Length )
                {
                    if (string.IsNullOrEmpty(AbilityIds[i]) || string.IsNullOrEmpty(AbilityValues[i])) continue;
                    if (HeroIds[i] == heroicspirit.GetComponent<HeroManager>().heroUnit.id)
                    { 
                        heroicspirit.GetComponent<HeroManager>().RemoveAbility(new SpecialAbility(AbilityIds[i],float.Parse(AbilityValues[i]),int.Parse(data.lv.ToString()),"颜色降低项链级数","因为去除了新的级数，所以返回是空的"));
                    }
                }
            }
        }
        Debug.Log("新的一个新解释结束");
        
    }
    
    public void ReapplyAndRecycle()
    {
        RemoveEffect();
        base.RecycleBuilding();
    }
    
    public void ResetBaseAgain()
    {
        base.OnClickDecorate();
    }
    
    public void RecycleWithAbilities()
    {
        RemoveEffect();
        base.RecycleBuilding();
    }
    
    public void ApplyAndRecycle()
    {
        RemoveEffect();
        base.RecycleBuilding();
    }
    
    
    public void ResetBaseLast()
    {
        base.OnClickDecorate();
    }
    
    public void RefreshFromUpdate()
    {
        base.Update();
    }
    
    public void ResetBaseState()
    {
        base.OnClickDecorate();
    }
    public void OnDataRefreshed(DecorateData a, bool b = true)
    {
        base.LoadData(a, b);
        Debug.Log("大背包禁用");
    }
    #endregion

    #region Other calculation methods
    public override void LoadData(DecorateData a, bool b = true)
    {
        base.LoadData(a, b);
        Debug.Log("重置");
    }
    
    public override void Update()
    {
        base.Update();
    }

    public override void OnClickDecorate()
    {
        base.OnClickDecorate();
    }
    
    public override void RecycleBuilding()
    {
        RemoveEffect();
        base.RecycleBuilding();
    }

    public override void RemoveEffect()
    {
        foreach (GameObject hero in TownMng.Instance.heros)
        {
            for (int i = 0; i < HeroIds.Length; i++)
            {
                if (!string.IsNullOrEmpty(HeroIds[i]) && i < AbilityIds.Length  && i < AbilityValues.Length )
                {
                    if (string.IsNullOrEmpty(AbilityIds[i]) || string.IsNullOrEmpty(AbilityValues[i])) continue;
                    if (HeroIds[i] == hero.GetComponent<HeroManager>().heroUnit.id)
                    { 
                        hero.GetComponent<HeroManager>().RemoveAbility(new SpecialAbility(AbilityIds[i],float.Parse(AbilityValues[i]),int.Parse(data.lv.ToString()),"",data.id.ToString()));
                    }
                }
            }
        }

        foreach (GameObject heroicspirit in TownMng.Instance.heroicSpirits)
        {
            for (int i = 0; i < HeroIds.Length; i++)
            {
                if (!string.IsNullOrEmpty(HeroIds[i]) && i < AbilityIds.Length && i < AbilityValues.Length)
                {
                    if (string.IsNullOrEmpty(AbilityIds[i]) || string.IsNullOrEmpty(AbilityValues[i])) continue;
                    if (HeroIds[i] == heroicspirit.GetComponent<HeroManager>().heroUnit.id)
                    { 
                        heroicspirit.GetComponent<HeroManager>().RemoveAbility(new SpecialAbility(AbilityIds[i],float.Parse(AbilityValues[i]),int.Parse(data.lv.ToString()),"",data.id.ToString()));
                    }
                }
            }
        }
        Debug.Log("一阶级小赛季结束");
        
    }
    
    #endregion
}
