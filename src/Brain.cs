/*
 * Each frame, once a second of frame time builds up, recovers stamina for a hero asleep in a house
 * or drains it for one awake and alive, and copies the FSM state name into a serialized field.
 */
using UnityEngine;

public class Brain : MonoBehaviour {
    HeroManager manager;
    FSM fsm;
    public bool isWorking;
    [SerializeField]
    string curState;
    const float workIntervalSecond = 1f;
    float timer;

    public void UpdateHeroBehaviour()
    {
        if (manager.heroUnit.isChild) { return; }
        if (fsm.currentState == null) { return; }

        timer += Time.deltaTime;
        bool clampTime = timer >= workIntervalSecond;

        // While asleep the timer still resets every second, even outside a house where nothing is
        // recovered.
        if (fsm.currentState == fsm.states[NpcBehavior.sleep])
        {
            if (manager.heroUnit.isInHouse)
            {
                if (clampTime) manager.RecoverStamina();
                if (manager.emoji != null) Destroy(manager.emoji);
            }
            if (clampTime) timer = 0;
            return;
        }
        if (fsm.currentState != fsm.states[NpcBehavior.sleep] && !manager.heroUnit.isDead)
        {
            // For example, frames of 0.6 s and 0.5 s reach 1.1 s, give one drain, and the extra
            // 0.1 s is dropped.
            if (clampTime)
            {
                manager.UpdateStaminaDrain();
                timer = 0f;
            }
        }
    }

    /* Update is called once per frame*/
    private void Update()
    {
        UpdateHeroBehaviour();

        if (fsm.currentState == null) { return; }
        curState = fsm.currentState.ToString();

    }

    private void Start()
    {
        manager = GetComponent<HeroManager>();
        fsm = GetComponent<FSM>();
    }
}
