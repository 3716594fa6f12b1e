using System.Collections.Generic;
using UnityEngine;

// 对象池管理器（单例模式）
public class ObjectPoolManager : MonoBehaviour {
	#region 单例实现
	/// <summary>
	/// 对象池管理器单例实例
	/// </summary>
	public static ObjectPoolManager Instance
	{
		get;
		private set;
	}

	/// <summary>
	/// 单例初始化
	/// </summary>
	void Awake ()
	{
		// 确保全局只有一个对象池管理器
		if ( Instance == null )
		{
			Instance = this;

			// 如果没有设置对象池父物体，创建并初始化
			if ( poolParent == null )
			{
				GameObject poolContainer = new GameObject ("ObjectPoolContainer");
				poolContainer.transform.SetParent (transform);
				poolParent = poolContainer.transform;
			}
		}
	}
	#endregion

	#region 对象池配置
	/// <summary>
	/// 对象池的父物体，用于组织所有对象池容器
	/// </summary>
	[Header ("对象池设置")]
	public Transform poolParent;
	#endregion

	#region 对象池字典
	/// <summary>
	/// 存储所有对象池的字典
	/// Key: 对象池名称
	/// Value: PrefabPool实例
	/// </summary>
	Dictionary<string, object> objectPools = new Dictionary<string, object>();
	#endregion

	#region 核心方法
	/// <summary>
	/// 获取或创建对象池
	/// </summary>
	/// <typeparam name="T">组件类型</typeparam>
	/// <param name="poolName">对象池名称</param>
	/// <param name="prefab">预制体</param>
	/// <param name="initialSize">初始池大小</param>
	/// <param name="maxSize">最大池大小</param>
	/// <returns>对应的对象池实例</returns>
	public PrefabPool <T> CreatePool <T> (string poolName, GameObject prefab, int initialSize = 5, int maxSize = 50)
		   where T : MonoBehaviour
	{
		// 检查对象池是否已存在
		if ( objectPools.ContainsKey (poolName) )
		{
			return objectPools [ poolName ] as PrefabPool <T>;
		}

		// 创建新的对象池容器
		GameObject poolContainer = new GameObject ($"{poolName}_Pool");
		poolContainer.transform.SetParent (poolParent);

		// 创建新对象池
		PrefabPool <T> newPool = new PrefabPool <T> (prefab, initialSize, maxSize, poolContainer.transform);

		// 将新对象池添加到字典中
		objectPools [ poolName ] = newPool;

		Debug.Log ($"[对象池管理器] 已创建新对象池: {poolName}，初始大小: {initialSize}，最大大小: {maxSize}");

		return newPool;
	}

	/// <summary>
	/// 获取指定名称的对象池，不存在时返回null
	/// </summary>
	/// <typeparam name="T">组件类型</typeparam>
	/// <param name="poolName">对象池名称</param>
	/// <returns>对应的对象池实例</returns>
	public PrefabPool <T> GetPool <T> (string poolName)
		   where T : MonoBehaviour
	{
		if ( objectPools.ContainsKey (poolName) )
		{
			return objectPools [ poolName ] as PrefabPool <T>;
		}
		return null;
	}
	#endregion

	#region 清理方法
	/// <summary>
	/// 清理所有对象池
	/// </summary>
	public void ClearAllPools ()
	{
		foreach ( var pool in objectPools.Values )
		{
			if ( pool != null )
			{
				// 使用反射调用 Clear 方法，因为 pool 是 object 类型
				System.Reflection.MethodInfo clearMethod = pool.GetType ().GetMethod ("Clear");
				clearMethod?.Invoke (pool, null);
			}
		}
		objectPools.Clear ();
		Debug.Log ("[对象池管理器] 已清理所有对象池");
	}

	/// <summary>
	/// 清理指定名称的对象池
	/// </summary>
	/// <param name="poolName">对象池名称</param>
	public void DestroyPool (string poolName)
	{
		if ( objectPools.ContainsKey (poolName) )
		{
			object pool = objectPools [ poolName ];
			if ( pool != null )
			{
				// 使用反射调用 Clear 方法
				System.Reflection.MethodInfo clearMethod = pool.GetType ().GetMethod ("Clear");
				clearMethod?.Invoke (pool, null);
			}
			objectPools.Remove (poolName);
			Debug.Log ($"[对象池管理器] 已清理对象池: {poolName}");
		}
	}
	#endregion

	#region 便捷方法
	/// <summary>
	/// 释放指定名称的对象池
	/// </summary>
	/// <param name="poolName">对象池名称</param>
	public void ReleasePool (string poolName)
	{
		if ( objectPools.ContainsKey (poolName) )
		{
			object pool = objectPools [ poolName ];
			if ( pool != null )
			{
				// 使用反射调用 Clear 方法
				System.Reflection.MethodInfo clearMethod = pool.GetType ().GetMethod ("Clear");
				clearMethod?.Invoke (pool, null);
			}
			objectPools.Remove (poolName);
			Debug.Log ($"[对象池管理器] 已释放对象池: {poolName}");
		}
	}

	/// <summary>
	/// 释放所有对象池
	/// </summary>
	public void DisposeAllPools ()
	{
		foreach ( var pool in objectPools.Values )
		{
			if ( pool != null )
			{
				// 使用反射调用 Clear 方法
				System.Reflection.MethodInfo clearMethod = pool.GetType ().GetMethod ("Clear");
				clearMethod?.Invoke (pool, null);
			}
		}
		objectPools.Clear ();
		Debug.Log ("[对象池管理器] 已释放所有对象池");
	}
	#endregion

	#region Unity 生命周期
	/// <summary>
	/// Unity 对象销毁时自动释放所有对象池
	/// </summary>
	void OnDestroy ()
	{
		DisposeAllPools ();
	}
	#endregion
}
