/*
 * On start, sums TieredFormulaLibrary.TieredDecayFactor level by level and compares that sum with
 * TieredGeometricSum for each of several level counts. Each result is logged with its absolute and
 * percentage difference, and an error is logged when the two differ by 0.01 or more.
 */
using Strings;
using System;
using UnityEngine;

[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class BlessFormulaTest : MonoBehaviour
{
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
	private void Start()
	{
		RunFormulaCheck();
	}

	private void RunFormulaCheck()
	{
		float baseValue = 10f;
		float decayRate = 0.1f;
		Debug.Log(StringTable.GetTestStartMessage());
		// The pairs 20/21, 200/201 and 500/501 check the values on both sides of those counts.
		int[] counts = new int[14]
		{
			1, 5, 10, 20, 21, 50, 100, 200, 201, 300,
			500, 501, 600, 1000
		};
		foreach (int count in counts)
		{
			float loopSum = 0f;
			// Levels run from 0 to count-1, so count terms are summed, matching the count passed
			// to the closed form.
			for (int level = 0; level < count; level++)
			{
				loopSum += TieredFormulaLibrary.TieredDecayFactor(baseValue, decayRate, level);
			}
			float closedSum = TieredFormulaLibrary.TieredGeometricSum(baseValue, decayRate, count);
			float difference = Mathf.Abs(loopSum - closedSum);
			// A zero closed sum reports 0 percent rather than dividing by zero.
			float percent = ((closedSum != 0f) ? (difference / closedSum * 100f) : 0f);
			// The 0.01 threshold is absolute, so a loop sum of 100.004 against 100.0 passes.
			string verdict = ((difference < 0.01f) ? StringTable.GetPassLabel() : StringTable.GetFailLabel());
			Debug.Log(string.Format(StringTable.GetResultHeaderFormat(), count, verdict) + string.Format(StringTable.GetLoopSumFormat(), loopSum) + string.Format(StringTable.GetClosedFormFormat(), closedSum) + string.Format(StringTable.GetDifferenceFormat(), difference, percent));
			if (difference >= 0.01f)
			{
				Debug.LogError(string.Format(StringTable.GetMismatchErrorFormat(), count, difference));
			}
		}
		Debug.Log(StringTable.GetTestEndMessage());
	}
}
