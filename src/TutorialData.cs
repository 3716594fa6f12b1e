/*
 * Holds per-step tutorial content in an editor-created asset and answers lookups by step with
 * linear scans over the steps array. Each lookup takes the first StepData whose step matches, so
 * later entries with the same step are never reached.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "TutorialData", menuName = "Tutorial/Tutorial Data", order = 1)]
public class TutorialData : ScriptableObject
{
	public TutorialData.DialogueEntry[] GetDialogues(TutorialStep step)
	{
		// Returns null when no step matches, and the loop throws if steps itself is null.
		foreach(TutorialData.StepData st in this.steps){
			if(st.step == step)return st.dialogues;
		}
		return null;
	}

	public string FindWaitEventName(TutorialStep step)
	{
		foreach(TutorialData.StepData st in this.steps){
			if(st.step == step)return st.waitEventName;
		}
		// Reached only when no step matches; a matching step returns its waitEventName even when
		// that is empty.
		return Strings.StringTable.DefaultWaitEventName();
	}

	public string FindWaitEventLabel(TutorialStep step)
	{
		foreach(TutorialData.StepData st in this.steps){
			if(st.step == step)return st.waitEventName;
		}
		// All four Find methods return the same waitEventName field on a match and differ only in
		// this fallback.
		return Strings.StringTable.GetString114();
	}

	public string FindWaitEventKey(TutorialStep step)
	{
		foreach(TutorialData.StepData st in this.steps){
			if(st.step == step)return st.waitEventName;
		}
		return Strings.StringTable.DefaultWaitEventKey();
	}

	public string FindWaitEventTag(TutorialStep step)
	{
		foreach(TutorialData.StepData st in this.steps){
			if(st.step == step)return st.waitEventName;
		}
		return Strings.StringTable.DefaultWaitEventTag();
	}

	public TutorialData.StepData[] steps;

	[Serializable]
	public class DialogueEntry
	{
		[TextArea(3, 10)]
		public string text;

		public float displayTime = 5f;

		public float delayToNextDialogue = 0.1f;

		/// <summary>
		/// Defaults to an empty string rather than null.
		/// </summary>
		public string altarAnimation = "";

		public string effectName = "";
	}

	[Serializable]
	public class StepData
	{
		public TutorialStep step;

		public TutorialData.DialogueEntry[] dialogues;

		public string waitEventName;
	}
}
