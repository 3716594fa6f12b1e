/*
 * Runs one dispatcher per scene that calls OnUpdate, OnLateUpdate and OnFixedUpdate on registered
 * objects from Unity's own Update, LateUpdate and FixedUpdate. Each phase has its own list and
 * dirty flag. Add methods append an object once. Remove methods take it out and set the flag, so
 * that phase's next tick purges null or destroyed entries before dispatching. Callers reach the
 * manager through the static instance, which stays null until a manager's Awake runs.
 */
using System.Collections.Generic;
using Strings;
using UnityEngine;

public class UpdateManager : MonoBehaviour
{
	/// <summary>
	/// Dispatch follows registration order, and each list holds an object at most once because
	/// every add method checks Contains first.
	/// </summary>
	private List<IUpdatable> iUpdateList = new List<IUpdatable>();

	private List<ILateUpdatable> iLateUpdateList = new List<ILateUpdatable>();

	private List<IFixedUpdatable> iFixedUpdateList = new List<IFixedUpdatable>();

	/// <summary>
	/// A successful removal sets this flag, and the same phase's next tick clears it after its
	/// purge.
	/// </summary>
	private bool isNeedToClearIUpdate;

	private bool isNeedToClearIFixedUpdate;

	private bool isNeedToClearILateUpdate;

	private static UpdateManager _instance;

	public static UpdateManager Instance
	{
		get
		{
			return _instance;
		}
		private set
		{
			_instance = value;
		}
	}

	public static UpdateManager GetSingleton()
	{
		return _instance;
	}

	public static UpdateManager ReadSingleton()
	{
		return _instance;
	}

	/// <summary>
	/// The first manager to wake keeps the static instance, and any later one destroys its whole
	/// game object, including other scripts on it.
	/// </summary>
	private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
		else
		{
			Object.Destroy(base.gameObject);
		}
	}

	private void Update()
	{
		if (isNeedToClearIUpdate)
		{
			// The MonoBehaviour cast uses Unity's overloaded equality, so components destroyed
			// since registration are dropped as well as plain null references.
			iUpdateList.RemoveAll((IUpdatable temp) => temp == null || (temp is MonoBehaviour behaviour && behaviour == null));
			isNeedToClearIUpdate = false;
		}
		// Count is reread on every pass, so an object added during dispatch is called in this same
		// frame.
		for (int i = 0; i < iUpdateList.Count; i++)
		{
			// This comparison uses the interface type, so it skips only true null references, and
			// a destroyed component is removed only by the purge above.
			if (iUpdateList[i] != null)
			{
				iUpdateList[i].OnUpdate();
			}
		}
	}

	private void LateUpdate()
	{
		if (isNeedToClearILateUpdate)
		{
			iLateUpdateList.RemoveAll((ILateUpdatable temp) => temp == null || (temp is MonoBehaviour behaviour && behaviour == null));
			isNeedToClearILateUpdate = false;
		}
		for (int i = 0; i < iLateUpdateList.Count; i++)
		{
			if (iLateUpdateList[i] != null)
			{
				iLateUpdateList[i].OnLateUpdate();
			}
		}
	}

	private void FixedUpdate()
	{
		if (isNeedToClearIFixedUpdate)
		{
			iFixedUpdateList.RemoveAll((IFixedUpdatable temp) => temp == null || (temp is MonoBehaviour behaviour && behaviour == null));
			isNeedToClearIFixedUpdate = false;
		}
		for (int i = 0; i < iFixedUpdateList.Count; i++)
		{
			if (iFixedUpdateList[i] != null)
			{
				iFixedUpdateList[i].OnFixedUpdate();
			}
		}
	}

	/// <summary>
	/// Null or already-present objects are ignored, so repeated subscription has no effect.
	/// RegisterUpdatable and AddUpdatable follow the same rule.
	/// </summary>
	public void SubscribeUpdatable(IUpdatable updatable)
	{
		if (updatable != null && !iUpdateList.Contains(updatable))
		{
			iUpdateList.Add(updatable);
		}
	}

	public void RegisterUpdatable(IUpdatable updatable)
	{
		if (updatable != null && !iUpdateList.Contains(updatable))
		{
			iUpdateList.Add(updatable);
		}
	}

	public void AddUpdatable(IUpdatable updatable)
	{
		if (updatable != null && !iUpdateList.Contains(updatable))
		{
			iUpdateList.Add(updatable);
		}
	}

	/// <summary>
	/// Removing a null or unlisted object does nothing and leaves the purge flag unset. The
	/// Retract, Remove and Unregister variants behave the same way.
	/// </summary>
	public void DetachUpdatable(IUpdatable updatable)
	{
		if (updatable != null && iUpdateList.Contains(updatable))
		{
			iUpdateList.Remove(updatable);
			isNeedToClearIUpdate = true;
		}
	}

	public void RetractUpdatable(IUpdatable updatable)
	{
		if (updatable != null && iUpdateList.Contains(updatable))
		{
			iUpdateList.Remove(updatable);
			isNeedToClearIUpdate = true;
		}
	}

	public void RemoveUpdatable(IUpdatable updatable)
	{
		if (updatable != null && iUpdateList.Contains(updatable))
		{
			iUpdateList.Remove(updatable);
			isNeedToClearIUpdate = true;
		}
	}

	public void UnregisterUpdatable(IUpdatable updatable)
	{
		if (updatable != null && iUpdateList.Contains(updatable))
		{
			iUpdateList.Remove(updatable);
			isNeedToClearIUpdate = true;
		}
	}

	/// <summary>
	/// The fixed-step list follows the same removal rule, and its purge waits for the next
	/// FixedUpdate, which Unity may call more or less often than once per frame.
	/// </summary>
	public void UnregisterFixedUpdatable(IFixedUpdatable updatable)
	{
		if (updatable != null && iFixedUpdateList.Contains(updatable))
		{
			iFixedUpdateList.Remove(updatable);
			isNeedToClearIFixedUpdate = true;
		}
	}

	public void DetachFixedUpdatable(IFixedUpdatable updatable)
	{
		if (updatable != null && iFixedUpdateList.Contains(updatable))
		{
			iFixedUpdateList.Remove(updatable);
			isNeedToClearIFixedUpdate = true;
		}
	}

	public void AddFixedUpdatable(IFixedUpdatable updatable)
	{
		if (updatable != null && !iFixedUpdateList.Contains(updatable))
		{
			iFixedUpdateList.Add(updatable);
		}
	}

	public void RemoveFixedUpdatable(IFixedUpdatable updatable)
	{
		if (updatable != null && iFixedUpdateList.Contains(updatable))
		{
			iFixedUpdateList.Remove(updatable);
			isNeedToClearIFixedUpdate = true;
		}
	}

	public void SubscribeFixedUpdatable(IFixedUpdatable updatable)
	{
		if (updatable != null && !iFixedUpdateList.Contains(updatable))
		{
			iFixedUpdateList.Add(updatable);
		}
	}

	public void RegisterFixedUpdatable(IFixedUpdatable updatable)
	{
		if (updatable != null && !iFixedUpdateList.Contains(updatable))
		{
			iFixedUpdateList.Add(updatable);
		}
	}

	/// <summary>
	/// Late subscribers run after all Update subscribers of the same frame, because Unity calls
	/// LateUpdate after every Update.
	/// </summary>
	public void AddLateUpdatable(ILateUpdatable updatable)
	{
		if (updatable != null && !iLateUpdateList.Contains(updatable))
		{
			iLateUpdateList.Add(updatable);
		}
	}

	public void SubscribeLateUpdatable(ILateUpdatable updatable)
	{
		if (updatable != null && !iLateUpdateList.Contains(updatable))
		{
			iLateUpdateList.Add(updatable);
		}
	}

	public void RegisterLateUpdatable(ILateUpdatable updatable)
	{
		if (updatable != null && !iLateUpdateList.Contains(updatable))
		{
			iLateUpdateList.Add(updatable);
		}
	}

	public void RemoveLateUpdatable(ILateUpdatable updatable)
	{
		if (updatable != null && iLateUpdateList.Contains(updatable))
		{
			iLateUpdateList.Remove(updatable);
			isNeedToClearILateUpdate = true;
		}
	}

	public void UnregisterLateUpdatable(ILateUpdatable updatable)
	{
		if (updatable != null && iLateUpdateList.Contains(updatable))
		{
			iLateUpdateList.Remove(updatable);
			isNeedToClearILateUpdate = true;
		}
	}

	public void DetachLateUpdatable(ILateUpdatable updatable)
	{
		if (updatable != null && iLateUpdateList.Contains(updatable))
		{
			iLateUpdateList.Remove(updatable);
			isNeedToClearILateUpdate = true;
		}
	}

	/// <summary>
	/// The update, fixed and late counts go to the format as arguments 0, 1 and 2, in that order.
	/// </summary>
	public void LogSubscriberCounts()
	{
		Debug.Log(string.Format(StringTable.mxc(), iUpdateList.Count, iFixedUpdateList.Count, iLateUpdateList.Count));
	}

	/// <summary>
	/// This logs the same three counts in the same order, formatted with a different table entry.
	/// </summary>
	public void LogSubscriberStats()
	{
		Debug.Log(string.Format(StringTable.mxd(), iUpdateList.Count, iFixedUpdateList.Count, iLateUpdateList.Count));
	}
}
