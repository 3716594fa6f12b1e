using System.Collections.Generic;
using Strings;
using UnityEngine;

public class UpdateManager : MonoBehaviour
{
	private List<IPausable> iUpdateList = new List<IPausable>();

	private List<IResettable> iLateUpdateList = new List<IResettable>();

	private List<IRefreshable> iFixedUpdateList = new List<IRefreshable>();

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
			iUpdateList.RemoveAll((IPausable temp) => temp == null || (temp is MonoBehaviour behaviour && behaviour == null));
			isNeedToClearIUpdate = false;
		}
		for (int i = 0; i < iUpdateList.Count; i++)
		{
			if (iUpdateList[i] != null)
			{
				iUpdateList[i].Pause();
			}
		}
	}

	private void LateUpdate()
	{
		if (isNeedToClearILateUpdate)
		{
			iLateUpdateList.RemoveAll((IResettable temp) => temp == null || (temp is MonoBehaviour behaviour && behaviour == null));
			isNeedToClearILateUpdate = false;
		}
		for (int i = 0; i < iLateUpdateList.Count; i++)
		{
			if (iLateUpdateList[i] != null)
			{
				iLateUpdateList[i].Reset();
			}
		}
	}

	private void FixedUpdate()
	{
		if (isNeedToClearIFixedUpdate)
		{
			iFixedUpdateList.RemoveAll((IRefreshable temp) => temp == null || (temp is MonoBehaviour behaviour && behaviour == null));
			isNeedToClearIFixedUpdate = false;
		}
		for (int i = 0; i < iFixedUpdateList.Count; i++)
		{
			if (iFixedUpdateList[i] != null)
			{
				iFixedUpdateList[i].Refresh();
			}
		}
	}

	public void SubscribeUpdatable(IPausable updatable)
	{
		if (updatable != null && !iUpdateList.Contains(updatable))
		{
			iUpdateList.Add(updatable);
		}
	}

	public void RegisterUpdatable(IPausable updatable)
	{
		if (updatable != null && !iUpdateList.Contains(updatable))
		{
			iUpdateList.Add(updatable);
		}
	}

	public void AddUpdatable(IPausable updatable)
	{
		if (updatable != null && !iUpdateList.Contains(updatable))
		{
			iUpdateList.Add(updatable);
		}
	}

	public void DetachUpdatable(IPausable updatable)
	{
		if (updatable != null && iUpdateList.Contains(updatable))
		{
			iUpdateList.Remove(updatable);
			isNeedToClearIUpdate = true;
		}
	}

	public void RetractUpdatable(IPausable updatable)
	{
		if (updatable != null && iUpdateList.Contains(updatable))
		{
			iUpdateList.Remove(updatable);
			isNeedToClearIUpdate = true;
		}
	}

	public void RemoveUpdatable(IPausable updatable)
	{
		if (updatable != null && iUpdateList.Contains(updatable))
		{
			iUpdateList.Remove(updatable);
			isNeedToClearIUpdate = true;
		}
	}

	public void UnregisterUpdatable(IPausable updatable)
	{
		if (updatable != null && iUpdateList.Contains(updatable))
		{
			iUpdateList.Remove(updatable);
			isNeedToClearIUpdate = true;
		}
	}

	public void UnregisterFixedUpdatable(IRefreshable updatable)
	{
		if (updatable != null && iFixedUpdateList.Contains(updatable))
		{
			iFixedUpdateList.Remove(updatable);
			isNeedToClearIFixedUpdate = true;
		}
	}

	public void DetachFixedUpdatable(IRefreshable updatable)
	{
		if (updatable != null && iFixedUpdateList.Contains(updatable))
		{
			iFixedUpdateList.Remove(updatable);
			isNeedToClearIFixedUpdate = true;
		}
	}

	public void AddFixedUpdatable(IRefreshable updatable)
	{
		if (updatable != null && !iFixedUpdateList.Contains(updatable))
		{
			iFixedUpdateList.Add(updatable);
		}
	}

	public void RemoveFixedUpdatable(IRefreshable updatable)
	{
		if (updatable != null && iFixedUpdateList.Contains(updatable))
		{
			iFixedUpdateList.Remove(updatable);
			isNeedToClearIFixedUpdate = true;
		}
	}

	public void SubscribeFixedUpdatable(IRefreshable updatable)
	{
		if (updatable != null && !iFixedUpdateList.Contains(updatable))
		{
			iFixedUpdateList.Add(updatable);
		}
	}

	public void RegisterFixedUpdatable(IRefreshable updatable)
	{
		if (updatable != null && !iFixedUpdateList.Contains(updatable))
		{
			iFixedUpdateList.Add(updatable);
		}
	}

	public void AddLateUpdatable(IResettable updatable)
	{
		if (updatable != null && !iLateUpdateList.Contains(updatable))
		{
			iLateUpdateList.Add(updatable);
		}
	}

	public void SubscribeLateUpdatable(IResettable updatable)
	{
		if (updatable != null && !iLateUpdateList.Contains(updatable))
		{
			iLateUpdateList.Add(updatable);
		}
	}

	public void RegisterLateUpdatable(IResettable updatable)
	{
		if (updatable != null && !iLateUpdateList.Contains(updatable))
		{
			iLateUpdateList.Add(updatable);
		}
	}

	public void RemoveLateUpdatable(IResettable updatable)
	{
		if (updatable != null && iLateUpdateList.Contains(updatable))
		{
			iLateUpdateList.Remove(updatable);
			isNeedToClearILateUpdate = true;
		}
	}

	public void UnregisterLateUpdatable(IResettable updatable)
	{
		if (updatable != null && iLateUpdateList.Contains(updatable))
		{
			iLateUpdateList.Remove(updatable);
			isNeedToClearILateUpdate = true;
		}
	}

	public void DetachLateUpdatable(IResettable updatable)
	{
		if (updatable != null && iLateUpdateList.Contains(updatable))
		{
			iLateUpdateList.Remove(updatable);
			isNeedToClearILateUpdate = true;
		}
	}

	public void LogSubscriberCounts()
	{
		Debug.Log(string.Format(StringTable.mxc(), iUpdateList.Count, iFixedUpdateList.Count, iLateUpdateList.Count));
	}

	public void LogSubscriberStats()
	{
		Debug.Log(string.Format(StringTable.mxd(), iUpdateList.Count, iFixedUpdateList.Count, iLateUpdateList.Count));
	}
}
