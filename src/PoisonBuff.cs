/*
 * A poison debuff that damages the hero or monster registered under targetGuid once per interval,
 * with damage scaled by the current stack count. AttachUnit must run first so that the first hit
 * is timed one interval after attachment; TickAndExpire then checks and pushes the shared
 * nextDamageTime forward. OnApply spawns a trail effect parented to the target, and OnExpire
 * destroys it. Each IncreaseStack call shortens the duration, deals an immediate hit and restarts
 * the damage timer.
 */
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;
using Strings;

[System.Serializable]
public class PoisonBuff : Buff
{
    /// <summary>
    /// Game time of the next periodic hit; TickAndExpire, AttachUnit and IncreaseStack all move it
    /// forward.
    /// </summary>
    [JsonProperty] private double nextDamageTime;
    [JsonProperty] private double damageInterval = 1; // Урон каждую 1 секунду
    /// <summary>
    /// Kept apart from duration so that each stack recomputes its shortened duration from the
    /// original value rather than compounding.
    /// </summary>
    [JsonProperty] private float baseDuration; // Базовая длительность яда
    [SerializeField] public GameObject poisonEffectPrefab; // Префаб шлейфа
    private GameObject poisonEffectInstance; // Экземпляр шлейфа

    private float damagePerTick; // Урон за тик

    public PoisonBuff(float duration, float damagePerTick, bool isStackable = false, int maxStacks = 1, GameObject poisonEffectPrefab = null)
    {
        buffId = "poison";
        buffName = "Poison";
        baseDuration = duration; // Сохраняем базовую длительность
        this.duration = duration;
        isPermanent = false;
        isPositive = false; // Яд - отрицательный бафф
        this.isStackable = isStackable;
        this.maxStacks = maxStacks;
        this.damagePerTick = damagePerTick;
        this.poisonEffectPrefab = poisonEffectPrefab;

        // With no prefab passed in, the shared poison effect from FXController is used instead.
        if (poisonEffectPrefab == null) {
            this.poisonEffectPrefab = FXController.Instance.fx_buff_poison;
        }
    }

    public override void TickAndExpire()
    {
        base.TickAndExpire();

        if (GameTime.CurrentTime >= nextDamageTime)
        {
            GameObject member = TownMng.Instance.GetCachedObject(targetGuid);
            if (member != null)
            {
                if (member.GetComponent<HeroManager>() != null)
                {
                    // Each hit deals damagePerTick * stacks * 2; for example, 5 per tick at 3
                    // stacks gives 30.
                    member.GetComponent<HeroManager>().ReceiveDamage(damagePerTick * currentStacks * 2f, 0f, 0f, default(Vector3));
                }
                else if (member.GetComponent<MonsterManager>() != null)
                {
                    member.GetComponent<MonsterManager>().TakeDamage(damagePerTick * currentStacks * 2f, null, 0f, 0f, default(Vector3), StringTable.GetString345(), false);
                }
            }

            // The interval is multiplied by GameTimeScale, so with a scale of 2 the next hit comes
            // 2 time units after this one.
            nextDamageTime = GameTime.CurrentTime + damageInterval * GameTime.GameTimeScale; // Устанавливаем время для следующего урона
        }
    }

    public override void AttachUnit(MemberUnit target)
    {
        base.AttachUnit(target);
        nextDamageTime = GameTime.CurrentTime + damageInterval * GameTime.GameTimeScale; // Устанавливаем время для первого урона
    }

    public override void OnExpire()
    {
        base.OnExpire();

        if (poisonEffectInstance != null)
        {
            // The reference is cleared after destroying the effect so that a later OnApply is
            // allowed to spawn a fresh one.
            Object.Destroy(poisonEffectInstance);
            poisonEffectInstance = null;
        }
    }

    public override void OnApply(MemberUnit target)
    {
        GameObject member = TownMng.Instance.GetCachedObject(targetGuid);
        // Checking for an existing instance stops repeated OnApply calls from stacking several
        // trails on one target.
        if (poisonEffectPrefab != null && poisonEffectInstance == null)
        {
            if (member != null)
            {
                poisonEffectInstance = Object.Instantiate(poisonEffectPrefab, member.transform.position, Quaternion.identity);
                poisonEffectInstance.transform.SetParent(member.transform);

                var gauge = member.GetComponents<MonoBehaviour>().OfType<ISpriteHeight>().FirstOrDefault();
                if (gauge != null)
                {
                    float yOffset = gauge.SpriteHeight;
                    poisonEffectInstance.transform.localPosition = Vector3.zero;
                    // The effect is lifted by a fifth of the sprite height above the member's
                    // origin; a height of 2 gives 0.4.
                    poisonEffectInstance.transform.position += new Vector3(0, yOffset / 5f, 0);
                }
            }
        }
    }

    public override void IncreaseStack()
    {
        if (currentStacks < maxStacks)
        {
            currentStacks++;
            // With a base duration of 10 s, reaching 2 stacks gives 10 * 79 / 80 = 9.875 s; each
            // further stack removes another 1/80 of the base.
            duration = baseDuration * (80 - currentStacks + 1) / 80f; // Уменьшаем длительность
            if (duration < 0.3f) // Минимальная длительность
            {
                duration = 0.3f;
            }
            if (!isPermanent)
            {
                remainingTime = duration; // Обновляем оставшееся время
            }
        }

        // This immediate hit happens even at max stacks, because only the stack increase sits
        // inside the check above.
        GameObject member = TownMng.Instance.GetCachedObject(targetGuid);
        if (member != null)
        {
            if (member.GetComponent<HeroManager>() != null)
            {
                member.GetComponent<HeroManager>().ReceiveDamage(damagePerTick * currentStacks * 2f, 0f, 0f, default(Vector3));
                Debug.Log("чучутттут" + (damagePerTick * currentStacks * 3f).ToString() + "паоаап" + currentStacks.ToString() + "яд овтитвиттв" + duration.ToString("F1") + "джффф");
            }
            else if (member.GetComponent<MonsterManager>() != null)
            {
                member.GetComponent<MonsterManager>().TakeDamage(damagePerTick * currentStacks * 2f, null, 0f, 0f, default(Vector3), StringTable.GetString345(), false);
                Debug.Log("чучутттут" + (damagePerTick * currentStacks * 5f).ToString() + "паоаап" + currentStacks.ToString() + "яд овтитвиттв" + duration.ToString("F1") + "джффф");
            }
        }

        // Restarting the timer here keeps a periodic hit from landing right after the immediate
        // one.
        nextDamageTime = GameTime.CurrentTime + damageInterval * GameTime.GameTimeScale; // Устанавливаем время для следующего урона
    }
}
