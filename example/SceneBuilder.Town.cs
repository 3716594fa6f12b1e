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
        }
    }
}
