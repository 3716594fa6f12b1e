/*
 * Each frame, puts the MonsterFSM on the same GameObject into the grab state while its
 * MonsterManager reports isGrab, and copies the current state into curState.
 */
using UnityEngine;

public class MonsterBrain: MonoBehaviour
{
    private MonsterManager monsterManager;
    private MonsterFSM monsterFSM;
    public bool isWorking;

    //单独在编辑器看怪的状态
    [SerializeField] private string curState;

    public void TryGrab()
    {
        if (GetComponent<MonsterManager>().isGrab)
        {
            monsterFSM.SetState(MonsterState.grab);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Runs before curState is copied, so a grab set this frame shows at once; SetState(grab)
        // is called again every frame while isGrab stays true.
        CheckGrab();
        curState = monsterFSM.currentState.ToString();
    }

    public void CheckGrab()
    {
        if (GetComponent<MonsterManager>().isGrab)
        {
            monsterFSM.SetState(MonsterState.grab);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        monsterManager = GetComponent<MonsterManager>();
        // Start runs before the first Update, so monsterFSM is set before CheckGrab uses it.
        monsterFSM = GetComponent<MonsterFSM>();
    }

    public void GrabWhenHeld()
    {
        if (GetComponent<MonsterManager>().isGrab)
        {
            monsterFSM.SetState(MonsterState.grab);
        }
    }
}
