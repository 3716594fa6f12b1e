/*
 * Runs a windmill decoration that uses up a stock of one inventory item on a timer and, while
 * running, grants an ability to every hero and heroic spirit. Each frame Update compares the stock
 * with a cost read from the entry stats. When the cooldown has run out it deducts the cost and
 * restarts a countdown of consume_time seconds. It also switches the wheat_consume children and
 * the animator state. Each change of IsHarvesting calls noConsumeCheck, which grants the ability
 * through OnBuilt or strips it through RemoveEffect.
 */
using UnityEngine;

public class DecorateWindmill : DecorateController
{
    #region add

    private bool _noWheatCost;
    
    public bool IsHarvesting
    {
        get => _noWheatCost;
        // Acts only when the value changes, so the ability is granted or removed once per switch
        // rather than every frame.
        private set
        {
            if (_noWheatCost != value)
            {
                _noWheatCost = value;
                noConsumeCheck();
            }
        }
    }
    
    public float consume_time = 1200;

    public bool IsCooldown;

    public GameObject wheat_consume;

    public Sprite sprite_Windmill;

    public Sprite sprite_Windmill_empty;


    void noConsumeCheck()
    {
        if (IsHarvesting)
        {
            OnBuilt();
            Debug.Log("No Cost");
        }
        else
        {
            RemoveEffect();
            Debug.Log("Has Cost");
        }
    }

    /// <summary>
    /// Each of these three properties rereads the entry stats and returns a raw string, so every
    /// use parses it again.
    /// </summary>
    string costNumStr => data.ReadEntryStatsA()[1];

    string AbilityAttr => data.ReadEntryStatsA()[2];

    string AbilityAttrValue => data.ReadEntryStatsA()[3];

    #region public

    public override void Update()
    {
        base.Update();

        int costNumInt = int.Parse(costNumStr);

        // The cost is paid only when the cooldown is over and the stock covers it. For example,
        // with 5 in stock and a cost of 3, the stock drops to 2 and the cooldown resets to 1200.
        if (data.cd_current <= 0 && cost_check() >= costNumInt)
        {
            // When the rate for this item is above zero, the cooldown restarts without any
            // deduction.
            if (TownMng.Instance.GetParamRate("Metadata_windmill") == 0)
            {
                cost();
            }

            data.cd_current = consume_time;
        }


        // The windmill keeps working while the cooldown remains, even after the stock falls below
        // the cost. The countdown happens only in this branch.
        if (cost_check() >= costNumInt || data.cd_current > 0)
        {
            IsHarvesting = true;
            wheat_consume.transform.Find("Windmill_empty").gameObject.SetActive(true);
            wheat_consume.transform.Find("Bar").gameObject.SetActive(true);
            wheat_consume.transform.Find("BarStart").gameObject.SetActive(false);
            data.cd_current -= Time.deltaTime;
            cd_look();
            animatorHelp.ChangeState("isWork");
        }

        // This condition is the exact negation of the one above, so exactly one of the two
        // branches runs each frame.
        if (cost_check() < costNumInt && data.cd_current <= 0)
        {
            IsHarvesting = false;
            wheat_consume.transform.Find("Windmill_empty").gameObject.SetActive(false);
            wheat_consume.transform.Find("Bar").gameObject.SetActive(false);
            wheat_consume.transform.Find("BarStart").gameObject.SetActive(true);
            animatorHelp.ChangeState("isNotWork");
        }
    }

    /// <summary>
    /// Teams deduct the capacity
    /// </summary>
    public override void RemoveEffect()
    {
        foreach (GameObject hero1 in TownMng.Instance.heros)
        {
            // Builds the ability with the same attribute, value, level, label and id that OnBuilt
            // uses to add it.
            hero1.GetComponent<HeroManager>().RemoveAbility(new SpecialAbility(AbilityAttr, float.Parse(AbilityAttrValue),
                data.lv, Strings.StringTable.GetString114(), data.id.ToString()));
        }

        foreach (GameObject hero2 in TownMng.Instance.heroicSpirits)
        {
            hero2.GetComponent<HeroManager>().RemoveAbility(new SpecialAbility(AbilityAttr, float.Parse(AbilityAttrValue),
                data.lv, Strings.StringTable.GetString114(), data.id.ToString()));
        }
    }

    public override void OnBuilt()
    {
        // Strips this building's grant before adding it again, so calling it repeatedly through
        // RebuildState or noConsumeCheck re-adds the ability rather than piling it up.
        RemoveEffect();
        if (IsHarvesting)
        {
            foreach (GameObject hero in TownMng.Instance.heros)
            {
                hero.GetComponent<HeroManager>().AddAbility(new SpecialAbility(AbilityAttr, float.Parse(AbilityAttrValue),
                    data.lv, Strings.StringTable.GetString114(), data.id.ToString()));
                Debug.Log("Windmill ability added to hero " + hero.GetComponent<HeroManager>().heroUnit.id + " : " + AbilityAttr);
            }

            foreach (GameObject spirit in TownMng.Instance.heroicSpirits)
            {
                spirit.GetComponent<HeroManager>().AddAbility(new SpecialAbility(AbilityAttr, float.Parse(AbilityAttrValue),
                    data.lv, Strings.StringTable.GetString114(), data.id.ToString()));
                Debug.Log("Windmill ability added to heroic spirit " + spirit.GetComponent<HeroManager>().heroUnit.id + " : " + AbilityAttr);
            }
        }
    }

    public override void RebuildState()
    {
        RemoveEffect();
        OnBuilt();
    }

    public override void RecycleBuilding()
    {
        base.RecycleBuilding();
    }

    #endregion



    #region private

    void cost()
    {
        MenuDataManager.Instance.RemoveInventoryItem("Metadata_windmill", int.Parse(costNumStr));
    }

    /// <summary>
    /// costNum Numerical judgment
    /// </summary>
    /// <returns></returns>
    int cost_check()
    {
        // If the item is missing from the inventory, TryGetValue leaves num at 0, which counts as
        // not enough stock.
        MenuDataManager.Instance.inventoryDataDict.TryGetValue("Metadata_windmill", out int num);
        if (TownMng.Instance.GetParamRate("Metadata_windmill") > 0f)
        {
            num = int.Parse(costNumStr);
        }

        return num;
    }

    void cd_look()
    {
        // Sets the bar height to the fraction of the cooldown left, so 600 of 1200 seconds gives
        // 0.5.
        wheat_consume.transform.Find("Bar").GetComponent<SpriteHeightController>().height =
            data.cd_current / consume_time;
    }

    #endregion

    #region DecorateController interface

    public override void LoadData(DecorateData decorateData, bool init = true)
    {
        base.LoadData(decorateData, init);
        Debug.Log("DecorateWindmill DecorateLoadInit:");
        // A value of -1 becomes 0, so the first Update treats the cooldown as finished and can pay
        // the cost at once.
        if (decorateData.cd_current == -1f)
        {
            decorateData.cd_current = 0f;
        }
    }

    #endregion

    #endregion
}
