using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 通用对象池类 - 简洁版
/// 
/// 功能说明：
/// - 预初始化对象池，在游戏开始阶段提前创建对象
/// - 支持从对象池获取对象，减少运行时创建开销
/// - 支持释放对象回对象池，重用已创建的对象
/// - 当池中对象不足时自动创建新对象，回收时超过最大限制的对象会被销毁
/// 
/// 使用示例：
/// // 在游戏初始化时创建对象池
/// PrefabPool<WeaponBase> weaponPool = new PrefabPool<WeaponBase>(weaponPrefab, 10, 50, poolContainer.transform);
/// 
/// // 从池中获取对象
/// WeaponBase weapon = weaponPool.Spawn(position, rotation);
/// 
/// // 释放对象回池
/// weaponPool.Despawn(weapon);
/// </summary>
/// <typeparam name="T">池中存储的对象类型，必须是 MonoBehaviour 的子类</typeparam>
public class PrefabPool <T>
   where T : MonoBehaviour
{
	#region 字段定义
	// 对象池预制体，用于实例化新对象
	GameObject prefab;

	// 对象池队列，存储未使用的可复用对象
	Queue <T> pool = new Queue <T> ();

	// 对象池最大容量，防止无限制创建对象导致内存泄漏
	int maxPoolSize;

	// 对象池父变换，用于组织Hierarchy视图
	Transform parentTransform;

	// 当前可用对象数量（属性）
	public int AvailableCount => pool.Count;
	#endregion

	#region 构造方法
	/// <summary>
	/// 对象池构造方法
	/// </summary>
	/// <param name="prefab">预制体 - 对象池的模板，所有池中的对象都基于此预制体实例化</param>
	/// <param name="initialSize">初始对象数量 - 对象池创建时预先生成的对象数量，用于减少运行时创建开销</param>
	/// <param name="maxSize">最大对象数量 - 对象池能够容纳的最大对象数量，防止无限制创建导致内存问题</param>
	/// <param name="parent">父变换 - 池中对象的父物体，用于组织Hierarchy视图结构</param>
	public PrefabPool (GameObject prefab, int initialSize = 5, int maxSize = 50, Transform parent = null)
	{
		this.prefab = prefab;
		this.maxPoolSize = maxSize;
		this.parentTransform = parent;

		// 预实例化对象，提前创建对象池中的对象
		for ( int i = 0 ; i < initialSize ; i++ )
		{
			T obj = CreateNewObject ();
			if ( obj != null )
			{
				pool.Enqueue (obj);
			}
		}
	}
	#endregion

	#region 核心方法
	/// <summary>
	/// 创建新的对象实例
	/// </summary>
	/// <returns>创建的对象，如果失败则返回null</returns>
	T CreateNewObject ()
	{
		GameObject newObj = GameObject.Instantiate(prefab, parentTransform);
		newObj.SetActive(false);

		T component = newObj.GetComponent <T> ();
		if ( component == null )
		{
			Debug.LogError ($"[对象池] 预制体 {prefab.name} 上没有找到组件 {typeof (T).Name}");
			Object.Destroy (newObj);
			return null;
		}

		return component;
	}

	/// <summary>
	/// 从对象池获取一个可用的对象
	/// 如果池中有可用对象则直接返回，否则创建新对象
	/// </summary>
	/// <param name="position">对象位置</param>
	/// <param name="rotation">对象旋转</param>
	/// <returns>获取的对象</returns>
	public T Spawn (Vector3 position = default,Quaternion rotation = default)
	{
		T obj = null;

		// 从队列中获取可用对象
		while ( pool.Count > 0 )
		{
			obj = pool.Dequeue ();
			if ( obj != null && obj.gameObject != null )
			{
				break;
			}
			obj = null;
		}

		// 如果没有可用对象，尝试创建新对象
		if ( obj == null )
		{
			obj = CreateNewObject ();
		}

		if ( obj == null )
		{
			Debug.LogError ("[对象池] 无法获取对象，预制体创建失败");
			return null;
		}

		// 设置对象位置和旋转
		obj.transform.position = position;
		obj.transform.rotation = rotation == default ? Quaternion.identity : rotation;

		// 激活对象
		obj.gameObject.SetActive (true);

		// 调用IPoolable接口的OnSpawn方法重置对象状态
		if ( obj is IPoolable poolableObj )
		{
			poolableObj.OnSpawn ();
		}

		return obj;
	}

	/// <summary>
	/// 将对象释放回对象池
	/// 如果池未满则释放回池中，否则销毁对象
	/// </summary>
	/// <param name="obj">要释放的对象</param>
	public void Despawn (T obj)
	{
		if ( obj == null || obj.gameObject == null )
		{
			Debug.LogWarning ("[对象池] 尝试释放空对象或已销毁的对象");
			return;
		}

		// 如果池已满，销毁对象
		if ( pool.Count >= maxPoolSize )
		{
			Object.Destroy (obj.gameObject);
			return;
		}

		// 调用IPoolable接口的OnDespawn方法清理对象状态
		if ( obj is IPoolable poolableObj )
		{
			poolableObj.OnDespawn ();
		}

		// 隐藏对象以减少渲染开销
		obj.gameObject.SetActive (false);

		// 将对象加入对象池队列
		pool.Enqueue (obj);
	}
	#endregion

	#region 清理方法
	/// <summary>
	/// 清理对象池中的所有对象
	/// </summary>
	public void Clear ()
	{
		while ( pool.Count > 0 )
		{
			T obj = pool.Dequeue ();
			if ( obj != null && obj.gameObject != null )
			{
				Object.Destroy (obj.gameObject);
			}
		}
	}
	#endregion
}
