// One condition of a ConditionResultEntry: a game variable compared with a value (">", "<", ">=", "<=", "==", "!=").
[System.Serializable]
public class Condition
{
    public string key;
    public string comparison;
    public float value;
}
