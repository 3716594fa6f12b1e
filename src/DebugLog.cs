/*
 * Logging wrappers over UnityEngine.Debug with two gates: the Conditional attributes drop every
 * call site unless UNITY_EDITOR or DEVELOPMENT_BUILD is defined, and LoggingEnabled, false until
 * set, must be true at run time.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public static class DebugLog
{
	public static bool LoggingEnabled;

	/// <summary>
	/// When a call is dropped its argument is not evaluated either, so side effects inside the
	/// argument vanish in other builds.
	/// </summary>
	[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
	public static void LogMessage(object a)
	{
		if (LoggingEnabled)
		{
			Debug.Log(a);
		}
	}

	[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
	public static void LogErrorMessage(object a)
	{
		if (LoggingEnabled)
		{
			Debug.LogError(a);
		}
	}

	[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
	public static void LogErrorDetailed(object a)
	{
		if (LoggingEnabled)
		{
			Debug.LogError(a);
		}
	}

	[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
	public static void LogWarningMessage(object a)
	{
		if (LoggingEnabled)
		{
			UnityEngine.Debug.LogWarning(a);
		}
	}

	[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
	public static void LogInfoMessage(object a)
	{
		if (LoggingEnabled)
		{
			Debug.Log(a);
		}
	}

	[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
	public static void LogWarningDetailed(object a)
	{
		if (LoggingEnabled)
		{
			UnityEngine.Debug.LogWarning(a);
		}
	}

	[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
	public static void LogTrace(object a)
	{
		if (LoggingEnabled)
		{
			Debug.Log(a);
		}
	}

	[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
	public static void LogErrorTrace(object a)
	{
		if (LoggingEnabled)
		{
			Debug.LogError(a);
		}
	}

	/// <summary>
	/// LogFailure, LogCritical and LogErrorTrace all end in Debug.LogError as well.
	/// </summary>
	[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
	public static void LogFailure(object a)
	{
		if (LoggingEnabled)
		{
			Debug.LogError(a);
		}
	}

	[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
	public static void LogCritical(object a)
	{
		if (LoggingEnabled)
		{
			Debug.LogError(a);
		}
	}
}
