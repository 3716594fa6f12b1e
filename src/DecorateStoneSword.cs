/*
 * Binds this decoration to tombs within 50 units horizontally and releases them once they leave
 * that range. Update adds up frame time and scans the town's tomb list every half second. A tomb
 * takes this sword only if it has none, and it is cleared only if it points at this sword, so a
 * tomb held by another sword keeps it. Recycling kills every heroic spirit before the base
 * teardown.
 */
using UnityEngine;
using Strings;

public class DecorateStoneSword : DecorateController
{
    public override void OnBuilt()
    {
        
    }

    float scanTimer;
    const float ScanInterval = 0.5f;

    public override void Update()
    {
        base.Update();
        scanTimer += Time.deltaTime;
        if (scanTimer >= ScanInterval)
        {
            // The timer resets to zero rather than subtracting the interval, so any overshoot is
            // dropped. A frame reaching 0.52 s scans, and the next scan waits another full 0.5 s.
            scanTimer = 0f;
            BindNearbyTombs();
        }
    }

    void BindNearbyTombs()
    {
        {
            if (TownMng.Instance == null || TownMng.Instance.tombs == null)
                return;
            Vector3 pos = transform.position;
            foreach (GameObject item in TownMng.Instance.tombs)
            {
                if (item == null)
                    continue;
                {
                    Tomb ctl = item.GetComponent<Tomb>();
                    if (ctl == null)
                        continue;
                    {
                        // Only the x distance counts. A sword at x=100 binds a tomb at x=130 (30 ≤
                        // 50) whatever its height.
                        if (Mathf.Abs(ctl.transform.position.x - pos.x) <= 50)
                        {
                            if (ctl.decorateStoneSword == null)
                            {
                                ctl.decorateStoneSword = this;
                                Debug.Log(StringTable.TombLogPrefix() + ctl.name + StringTable.TombBoundSuffix());
                            }
                        }
                        else
                        {
                            if (ctl.decorateStoneSword == this)
                            {
                                ctl.decorateStoneSword = null;
                                Debug.Log(StringTable.TombLogPrefix() + ctl.name + StringTable.TombUnboundSuffix());
                            }
                        }
                    }
                }
            }
        }
    }

    public override void RebuildState()
    {
    }

    public override void OnChildRemoved(GameObject target)
    {
    }

    public override void RecycleBuilding()
    {
        // Iterates over a snapshot so the loop is unaffected if Die changes the list.
        foreach (GameObject spirit in TownMng.Instance.heroicSpirits.ToArray())
        {
            spirit.GetComponent<HeroManager>().Die();
        }
        base.RecycleBuilding();
    }

    public override void LoadData(DecorateData decorateData, bool isNew = true)
    {
        base.LoadData(decorateData, isNew);
        Debug.Log(StringTable.LoadedLog());
    }

    public DecorateStoneSword()
    {
    }

    public string FirstDataField
    {
        get
        {
            // Returns the raw, unsplit entry 1. SecondDataField does the same for entry 2.
            return data.ReadEntryStatsA()[1];
        }
    }

    public string SecondDataField
    {
        get
        {
            return data.ReadEntryStatsA()[2];
        }
    }
}
