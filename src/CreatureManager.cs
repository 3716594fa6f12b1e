using UnityEngine;

// The base of HeroManager and MonsterManager: what buffs, magic and the states reach on any creature.
public class CreatureManager : MonoBehaviour
{
    public BuffManager buffManager;
}
