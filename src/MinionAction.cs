/*
 * Slides the minion horizontally toward its MinionManager target over 0.2 seconds, stopping 30
 * units short on the side it started from.
 */
using UnityEngine;
using DG.Tweening;
public class MinionAction : MonoBehaviour
{
    public void TweenToTargetX(float time, Vector3 targetPosition)//移动！包含时间执行
    {
        transform.DOMove(new Vector3(targetPosition.x, transform.position.y, transform.position.z), time).SetEase(Ease.InOutSine);
    }

    public void JumpToMonster()
    {
        if (GetComponent<MinionManager>().target != null)
        {
            // Minion at x 150, target at 100: it ends at 130; equal x counts as the left side,
            // ending at 70.
            if (transform.position.x > GetComponent<MinionManager>().target.transform.position.x)
            {
                TweenToTargetX(0.2f, GetComponent<MinionManager>().target.transform.position + new Vector3(30, 0, 0));
            }
            else
            {
                TweenToTargetX(0.2f, GetComponent<MinionManager>().target.transform.position - new Vector3(30, 0, 0));
            }
        }
    }
}
