/*
 * Lets a tax station shackle a defeated thief monster and keeps it across loads by guid. A target
 * passed to OnChildRemoved is considered only if it is a thief-type monster. BindThiefCore accepts
 * just one thief, which must be dead, moves it above the station, counts the catch and stores its
 * guid in the data. On load, a stored guid schedules a by-name method call after 0.1 s to resolve
 * the cached object, and destroying the station also destroys the bound thief.
 */
using UnityEngine;
using Strings;

public class DecorateTaxStation : DecorateController
{
    public MonsterManager theif;

    public override void RecycleBuilding()
    {
        // Zeroes the stolen-coin total before the station and its thief are destroyed.
        data.stealTotalCoin = 0;
        DestroySelf();
        base.RecycleBuilding();
    }

    public override void DestroySelf()
    {
        if (theif != null)
        {
            theif.DestroySelf();
        }
        base.DestroySelf();
    }

    public override void LoadData(DecorateData decorateData, bool isNew = true)
    {
        base.LoadData(decorateData, isNew);
        if (decorateData.monster_bind_guid != null)
        {
            // Unity's Invoke calls the named method on this component after the delay.
            Invoke(StringTable.SetThiefMethodName(), 0.1f);
        }
    }

    public DecorateTaxStation()
    {
    }

    public override void OnChildRemoved(GameObject target)
    {
        // The ?. gives null when the component is missing, so the comparison fails and the message
        // is shown.
        if (target.GetComponent<MonsterManager>()?.monsterType == MonsterKind.theif)
        {
            BindThiefCore(target);
            PlayShake();
        }
        else
        {
            UIController.Instance.ShowMessage(MainController.Instance.i18N_Controller.GetText(StringTable.NotThiefKey(), null), StringTable.GetString154(), null, 0f);
        }
    }

    public void SetTheif()
    {
        // If the guid is not in the cache, theif stays null and a new thief can be bound later.
        GameObject target = TownMng.Instance.GetCachedObject(data.monster_bind_guid);
        if (target != null)
        {
            theif = target.GetComponent<MonsterManager>();
        }
    }

    public void BindThiefCore(GameObject target)
    {
        if (theif != null)
        {
            UIController.Instance.ShowMessage(MainController.Instance.i18N_Controller.GetText(StringTable.ThiefAlreadyBoundKey(), null), StringTable.GetString154(), null, 0f);
            return;
        }
        // A null target passes this check and then nothing is bound.
        if (target != null && !target.GetComponent<MonsterManager>().monsterUnit.isDead)
        {
            UIController.Instance.ShowMessage(MainController.Instance.i18N_Controller.GetText(StringTable.ThiefNotDefeatedKey(), null), StringTable.GetString154(), null, 0f);
            return;
        }
        if (target != null)
        {
            theif = target.GetComponent<MonsterManager>();
            if (theif != null)
            {
                // Places the thief 10 units above the station while keeping its own z.
                theif.transform.position = new Vector3(transform.position.x, transform.position.y + 10, theif.transform.position.z);
                UIController.Instance.ShowMessage(MainController.Instance.i18N_Controller.GetText(StringTable.ThiefBoundKey(),
                    null), StringTable.GetString158(), null, 0f);
                theif.GetComponent<MonsterTheif>().ShackleAtTaxStation(this);
                TownMng.Instance.townData.IncrementGoblinCatch();
                SteamAchievementMng.Instance.CheckCatchGoblin();
                data.monster_bind_guid = theif.GetComponent<MonsterManager>().monsterUnit.guid;
                // Logs entry 3 as a percentage bonus factor. For example, "20" gives 1 + 20/100 =
                // 1.2.
                Debug.Log(StringTable.TaxBonusLogPrefix() + (1 + float.Parse(data.ReadEntryStatsA()[3]) / 100f).ToString());
                Debug.Log(StringTable.ThiefBoundLog());
            }
        }
    }
}
