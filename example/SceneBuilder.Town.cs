// The town's part of the scene: what TownMng, the boot chain and the stages need beyond the core scene.
using UnityEngine;
using UnityEngine.Host;

namespace Example
{
    public static partial class SceneBuilder
    {
        static partial void BuildTown()
        {
            // UnlockConditionMng keeps its monster unlock list in the UnlockCondition beside it (saved with the slot).
            var unlock = Object.FindObjectOfType<UnlockConditionMng>();
            if (unlock.GetComponent<UnlockCondition>() == null) unlock.gameObject.AddComponent<UnlockCondition>();

            // The defense waves come in at the town's two edges, inside the walls (not under genMonsterPos, which
            // scales with the building count); they are switched on for a defense stage.
            var townMng = main.GetComponent<TownMng>();
            townMng.defenseGenMonsterPos_l = Obj("defenseGenMonsterPos_l", town, -850f, 0f).transform;
            townMng.defenseGenMonsterPos_r = Obj("defenseGenMonsterPos_r", town, 850f, 0f).transform;
            townMng.defenseGenMonsterPos_l.gameObject.SetActive(false);
            townMng.defenseGenMonsterPos_r.gameObject.SetActive(false);
        }
    }
}
