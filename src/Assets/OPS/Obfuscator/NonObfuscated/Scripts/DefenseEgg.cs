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

    public override void OnCollisionEnter2(GameObject target)
    {
    }

    public override void OnEnable()
    {
        base.RemoveHeroB();
    }

    public override void OnDisable()
    {
        base.RemoveHeroB();
    }

    public override void OnUpdate()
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

    public override void OnQualityChanged(int quality)
    {
    }

    /// <summary>
    /// 受到伤害
    /// </summary>
    public override void ReceiveDamage(

    float damage,
    float critP = 0f,
    float critD = 0f,
    Vector3 contactPos = default

   )
    {
        heroUnit.hp -= damage;
        if (heroUnit.hp <= 0 && !heroUnit.isDead)
        {
            heroUnit.isDead = true;
            AnimatorHelp.ChangeAnimator(StringTable.EggDestroyState());
            TownMng.Instance.GameOver();
        }
        else if (heroUnit.hp > 0)
        {
            TweenHelper.RewindAndPlayTween(this.gameObject, StringTable.EggDamageTween());
            AnimatorHelp.ChangeAnimator(StringTable.EggDamageState());
            Invoke(StringTable.EggRecoverMethod(), 0.1f);
        }
    }

    public override void OnSpawned(GameObject target)
    {
    }

    public override void RemoveHeroB()
    {
        base.RemoveHeroB();
    }

    public override void OnStatusChanged(int status)
    {
    }

    public void Initialize(string id)
    {
        AnimatorHelp = ComponentExtensions.GetComp<AnimatorUtil>(gameObject);
        AnimatorHelp.animator = GetComponent<Animator>();
        heroUnit = new HeroUnit();
        heroUnit.id = StringTable.EggHeroId();
        heroUnit.level = 1;
        heroUnit.quality = StringTable.StringAt1019();
        heroUnit.guid = Guid.NewGuid().ToString();
        heroUnit.heroName = (StringTable.EggHeroName());
        var gameRow = TownMng.Instance.defenseData.GetRowByKey(id);
        float hp = gameRow.crystal_hp;
        heroUnit.hp = hp;
        heroUnit.isCrystal = true;
        egg_sprite.GetComponent<SpriteRenderer>().sprite = egg_texture;
        SpawnCrystalHpBar();
    }
    public void SpawnCrystalHpBar()
    {
        GameObject bar = Instantiate(UIController.Instance.barCrystalHp.gameObject, UIController.Instance.SceneUI.transform);
        bar.GetComponent<pnCrystalHp>().SetCrystalSecondary(this.gameObject);
    }

    public override void OnTargetFound(GameObject target)
    {
    }

    public override void OnRevive()
    {
        base.RemoveHeroB();
    }

    public override void OnDeathAnimationEnd()
    {
        base.RemoveHeroB();
    }

    public override void OnAttackStart()
    {
    }

    public override void OnTargetLost(GameObject target)
    {
    }
}
