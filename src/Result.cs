// One result of a ConditionResultEntry, triggered when all its conditions hold (ConditionChecker reads no field of it).
[System.Serializable]
public class Result
{
}
