/*
 * Spawns skill effects by name and level. CastMagicAt asks GetMagic for an instance. GetMagic
 * picks one of six prefabs by comparing the name with StringTable entries, builds a MagicUnit from
 * BuffDataTable rows, passes it to the prefab's component and moves the object under a named child
 * of the game scene. Start must run before any cast because it fills the prefab fields. The magic
 * and magic_unit fields keep the values from the last matching cast.
 */
using UnityEngine;

public class MagicManager : MonoBehaviour
{
    public static MagicManager instance;

    public MagicUnit magic_unit;

    // 技能
    public GameObject ice_storm_magic_feild;
    public GameObject stone_magic;
    public GameObject shield_magic;
    public GameObject rage_magic;
    public GameObject fire_wall_magic;
    public GameObject wind_magic;
    
    GameObject magic;
    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Returns null, creating nothing, when name matches none of the six entries. In each branch
    /// the component receives its MagicUnit while the object is still a child of this manager, and
    /// only then is it reparented and repositioned.
    /// </summary>
    GameObject GetMagic(string name, string level)
    {
        Debug.Log(Strings.StringTable.hqf() + name);

        if (Strings.StringTable.hqg() == name)
        {
            magic_unit = GetMagicUnit(name, level);
            magic = Instantiate(ice_storm_magic_feild, this.transform);
            magic.GetComponent<IceStormMagicFeild>().SetMagicUnitAndRun(magic_unit);

            // Setting parent keeps the world position, so the next line has to snap y to the
            // parent's y and z to 0.
            magic.transform.parent = MainController.Instance.GameScene.transform.Find(Strings.StringTable.hqj());
            magic.transform.position = new Vector3(magic.transform.position.x, magic.transform.parent.position.y, 0);

            return magic;
        }
        else if (Strings.StringTable.hqd() == name)
        {
            magic_unit = GetMagicUnit(name, level);
            magic = Instantiate(stone_magic, this.transform);
            magic.GetComponent<StoneMagic>().Setup(magic_unit);

            magic.transform.parent = MainController.Instance.GameScene.transform.Find(Strings.StringTable.hqj());
            // Only the stone effect is raised: a parent at y = 20 puts it at y = 120.
            magic.transform.position = new Vector3(magic.transform.position.x, magic.transform.parent.position.y + 100, 0);
            return magic;
        }
        else if (Strings.StringTable.GetString204() == name)
        {
            magic_unit = GetMagicUnit(name, level);
            magic = Instantiate(shield_magic, this.transform);
            magic.GetComponent<ShieldMagic>().Setup(magic_unit);

            magic.transform.parent = MainController.Instance.GameScene.transform.Find(Strings.StringTable.hqj());
            magic.transform.position = new Vector3(magic.transform.position.x, magic.transform.parent.position.y, 0);
            Debug.Log(Strings.StringTable.hqk()  + magic);
            return magic;

        }
        else if (Strings.StringTable.GetString205()  == name)
        {
            magic_unit = GetMagicUnit(name, level);
            magic = Instantiate(rage_magic, this.transform);
            magic.GetComponent<RageMagic>().Initialize(magic_unit);

            magic.transform.parent = MainController.Instance.GameScene.transform.Find(Strings.StringTable.hqj());
            magic.transform.position = new Vector3(magic.transform.position.x, magic.transform.parent.position.y, 0);
            return magic;
        }
        else if (Strings.StringTable.hqh() == name)
        {
            magic_unit = GetMagicUnit(name, level);
            magic = Instantiate(fire_wall_magic, this.transform);
            magic.GetComponent<FireWallMagic>().InitializeStandard(magic_unit);

            magic.transform.parent = MainController.Instance.GameScene.transform.Find(Strings.StringTable.hqj());
            magic.transform.position = new Vector3(magic.transform.position.x, magic.transform.parent.position.y, 0);
            return magic;
        }
        else if (Strings.StringTable.hqi() == name)
        {
            magic_unit = GetMagicUnit(name, level);
            magic = Instantiate(wind_magic, this.transform);
            magic.GetComponent<WindMagic>().Initialize(magic_unit);

            magic.transform.parent = MainController.Instance.GameScene.transform.Find(Strings.StringTable.hqj());
            magic.transform.position = new Vector3(magic.transform.position.x, magic.transform.parent.position.y, 0);
            return magic;
        }

        return null;
    }
    void Start()
    {
        // These loads replace anything assigned in the inspector, so a missing resource leaves its
        // field null and that branch of GetMagic fails at Instantiate.
        ice_storm_magic_feild = Resources.Load<GameObject>(Strings.StringTable.hql());
        stone_magic = Resources.Load<GameObject>(Strings.StringTable.hqm());
        shield_magic = Resources.Load<GameObject>(Strings.StringTable.hqn());
        rage_magic = Resources.Load<GameObject>(Strings.StringTable.hqo());
        fire_wall_magic = Resources.Load<GameObject>(Strings.StringTable.hqp());
        wind_magic = Resources.Load<GameObject>(Strings.StringTable.hqq());
    }
    /// <summary>
    /// Only pos.x is used, and y and z stay as GetMagic set them. For example, pos (300, 5, 9) with
    /// a parent at y = 40 gives (300, 40, 0).
    /// </summary>
    public void CastMagicAt(string name, string level, Vector3 pos)
    {
        GameObject magic = GetMagic(name, level);
        Debug.Log(Strings.StringTable.hrf() + magic);
        if (magic == null) return;
        magic.transform.position = new Vector3(pos.x, magic.transform.position.y, magic.transform.position.z);
    }

  /// <summary>
  /// Every row matching both name and level is applied in table order, so a later duplicate
  /// overwrites an earlier one. With no match, only name and level are set. float.Parse throws on
  /// any non-numeric cell, which aborts the cast.
  /// </summary>
  MagicUnit GetMagicUnit(string name, string level) {
        MagicUnit unit = new MagicUnit();
        unit.name = name;
        unit.level = level;

        foreach (BuffDataRow item in BuffDataTable.GetAll())
        {
            if (item.GetSkillName() == name && item.GetLevel() == level)
            {
                // The generic slots map as param1 = duration, param2 = attack multiplier and
                // param3 = attack speed multiplier.
                unit.param2 = float.Parse(item.GetAttackMultiplier());
                unit.cooldown = float.Parse(item.GetCooldown());
                unit.base_damage = float.Parse(item.GetDamage());
                unit.base_hor_force = float.Parse(item.GetHorForce());
                unit.base_ver_force = float.Parse(item.GetVerForce());
                unit.cast_radius_mul = float.Parse(item.GetRadius());
                unit.param1 = float.Parse(item.GetDuration());
                unit.param3 = float.Parse(item.GetAttackSpeedMultiplier());

            }
        }

        return unit;

    }
}
