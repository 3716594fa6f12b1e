using UnityEngine;

// A marker for the background strollers that DecisionMaker spawns.
public class StrollingObject : MonoBehaviour
{
}
