/*
 * Serializable pairing of Condition checks with the Result entries they produce.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ConditionResultEntry
{
    public Condition[] conditions;
    public Result[] results;
}
