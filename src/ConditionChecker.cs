/*
 * At Start, fills a table of named float variables, then walks each loader entry and, when every
 * condition of that entry holds against the table, passes the entry's results on. A condition
 * names a variable, an operator string and a number, and a missing variable or unknown operator
 * counts as false. A reflection helper finds a class by name and calls a named method on an object
 * of that type, converting string arguments to the method's parameter types.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConditionChecker : MonoBehaviour
{
    public ConditionResultLoader conditionResultLoader;
    /// <summary>
    /// Keyed by variable name and filled in Start, so conditions can be checked only after that.
    /// </summary>
    private Dictionary<string, float> gameVariables;

    private void Start()
    {
        // 示例游戏变量
        gameVariables = new Dictionary<string, float>
        {
            { "gold", 50.0f },
            { "pronghorn", 5.0f }
        };
        // Runs once, right after the table exists; with gold at 50, a condition "gold >= 40"
        // passes.
        CheckAndTriggerConditions();
    }

    void CheckAndTriggerConditions()
    {
        foreach (var entry in conditionResultLoader.conditionResultEntries)
        {
            // An entry with no conditions keeps this true, so its results fire.
            bool allConditionsMet = true;

            foreach (var condition in entry.conditions)
            {
                if (!CompareCondition(condition))
                {
                    allConditionsMet = false;
                    // Stops at the first failing condition, so later ones in the entry are not
                    // evaluated.
                    break;
                }
            }

            if (allConditionsMet)
            {
                TriggerResults(entry.results);
            }
        }
    }

    bool CompareCondition(Condition condition)
    {
        // Example: key "wood" is absent, so this condition fails and a warning is logged.
        if (!gameVariables.TryGetValue(condition.key, out float value))
        {
            Debug.LogWarning("Missing variable: " + condition.key);
            return false;
        }

        switch (condition.comparison)
        {
            case ">":
                return value > condition.value;
            case "<":
                return value < condition.value;
            case ">=":
                return value >= condition.value;
            case "<=":
                return value <= condition.value;
            case "==":
                // Exact float equality: a condition "pronghorn == 5" matches the stored 5.0.
                return value == condition.value;
            case "!=":
                return value != condition.value;
            default:
                Debug.LogWarning("Unknown comparison operator: " + condition.comparison);
                return false;
        }
    }

    void TriggerResults(Result[] results)
    {
        foreach (var result in results)
        {
        }
    }



    void InvokePrefabMethod(GameObject prefab, string className, string methodName, string[] parameters)
    {
        // Without an assembly-qualified name, only the calling assembly and the core library are
        // searched.
        System.Type type = System.Type.GetType(className);
        if (type == null)
        {
            Debug.LogWarning($"Can't find this class: {className}.");
            return;
        }

        // The method is looked up by name on the runtime type of the prefab's first component of
        // that type.
        System.Reflection.MethodInfo method = prefab.GetComponents(type)[0].GetType().GetMethod(methodName);
        if (method == null)
        {
            Debug.LogWarning($"Can't find methodName: {methodName} in class: {className}.");
            return;
        }

        // The call target is the first active loaded object of that type, not the prefab's
        // component.
        Object instance = FindObjectOfType(type);
        if (instance == null)
        {
            Debug.LogWarning($"Can't not find this prefab {className} that this method in.");
            return;
        }

        System.Reflection.ParameterInfo[] methodParameters = method.GetParameters();
        // Null or empty parameters work only for a parameterless method.
        if (parameters == null || parameters.Length == 0)
        {
            if (methodParameters.Length == 0)
            {
                method.Invoke(instance, null);
            }
            else
            {
                Debug.LogWarning($"Method {methodName} require parameters but there is no params for this method {className}. ");
            }
        }
        else
        {
            object[] convertedParameters = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                // Converts by position, for example "3" to int 3 for an int parameter.
                convertedParameters[i] = System.Convert.ChangeType(parameters[i], methodParameters[i].ParameterType);
            }
            method.Invoke(instance, convertedParameters);
        }
    }
}
