/*
 * Sets up and damages a defended egg unit built on HeroManager. Initialize must run first: it
 * creates the animator helper and a HeroUnit whose hp comes from the defense data row matching the
 * given id, sets the normal sprite and spawns an hp bar. ReceiveDamage then lowers that hp, plays
 * a damage reaction, or on the first drop to zero marks the egg dead and clears the dungeon. The
 * empty overrides replace the base behavior with nothing.
 */
using System;
using UnityEngine;
using DG.Tweening;
using CSVTool;
using Strings;

public class DefenseEgg : HeroManager
{
    /// <summary>
    /// 正常蛋sprite
    /// </summary>
    public Sprite egg_texture;
    /// <summary>
    /// 破坏蛋sprite
    /// </summary>
    public Sprite egg_texture_damage;
    /// <summary>
    /// 蛋sprite父物体
    /// </summary>
    public GameObject egg_sprite;

    public void OnCollisionEnter2(GameObject target)
    {
    }

    public void OnEnable()
    {
    }

    public void OnDisable()
    {
    }

    public override void Update()
    {
    }

    public override void GainExperience(int amount)
    {
    }

    public override void RegenerateOverTime()
    {
    }

    public override void HealAlly(GameObject target)
    {
    }

    public void OnQualityChanged(int quality)
    {
    }

    /// <summary>
    /// 受到伤害
    /// </summary>
    public override void ReceiveDamage(

    float damage,
    float knockX = 0f,
    float knockY = 0f,
    Vector3 contactPos = default

   )
    {
        heroUnit.hp -= damage;
        // The isDead check makes destruction and DungeonClear happen once. With hp 5 and damage 8,
        // hp becomes -3 and the egg dies; a later hit of 8 gives -11 and neither branch runs.
        if (heroUnit.hp <= 0 && !heroUnit.isDead)
        {
            heroUnit.isDead = true;
            AnimatorHelp.ChangeAnimator(StringTable.EggDestroyState());
            TownMng.Instance.DungeonClear();
        }
        else if (heroUnit.hp > 0)
        {
            TweenHelper.RewindAndPlayTween(this.gameObject, StringTable.EggDamageTween());
            AnimatorHelp.ChangeAnimator(StringTable.EggDamageState());
            // The recover method is called by name after 0.1 seconds.
            Invoke(StringTable.EggRecoverMethod(), 0.1f);
        }
    }

    public void OnSpawned(GameObject target)
    {
    }

    public override void RemoveHero()
    {
        base.RemoveHero();
    }

    public void OnStatusChanged(int status)
    {
    }

    public void Initialize(string id)
    {
        // ReceiveDamage relies on AnimatorHelp, so it must be set before any damage arrives.
        AnimatorHelp = ComponentExtensions.GetOrAddComponent<AnimatorUtil>(gameObject);
        AnimatorHelp.animator = GetComponent<Animator>();
        heroUnit = new HeroUnit();
        heroUnit.id = StringTable.EggHeroId();
        heroUnit.level = 1;
        heroUnit.quality = StringTable.StringAt1019();
        heroUnit.guid = Guid.NewGuid().ToString();
        heroUnit.heroName = (StringTable.EggHeroName());
        // Only hp comes from the data row; the other unit fields are fixed values.
        var gameRow = TownMng.Instance.defenseData.FindItemById(id);
        float hp = gameRow.crystal_hp;
        heroUnit.hp = hp;
        heroUnit.isCrystal = true;
        egg_sprite.GetComponent<SpriteRenderer>().sprite = egg_texture;
        SpawnCrystalHpBar();
    }
    public void SpawnCrystalHpBar()
    {
        // Each call clones the bar template under SceneUI and binds the new bar to this egg.
        GameObject bar = Instantiate(UIController.Instance.barCrystalHp.gameObject, UIController.Instance.SceneUI.transform);
        bar.GetComponent<pnCrystalHp>().SetCrystal(this.gameObject);
    }

    public void OnTargetFound(GameObject target)
    {
    }

    public void OnRevive()
    {
        // Calls the base RemoveHero directly.
        base.RemoveHero();
    }

    public void OnDeathAnimationEnd()
    {
        base.RemoveHero();
    }

    public void OnAttackStart()
    {
    }

    public void OnTargetLost(GameObject target)
    {
    }
}
