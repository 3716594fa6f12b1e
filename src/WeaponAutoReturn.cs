using UnityEngine;

/// <summary>
/// 武器自动返回池组件，用于管理武器实例的生命周期
/// 当武器达到存活时间时自动返回对象池
/// </summary>
public class WeaponAutoReturn : MonoBehaviour
{
	// 武器存活时间（秒）
	float lifeTime = 10f;

	// 当前计时器
	float currentTimer = 0f;

	// 是否启动了存活倒计时
	bool isCountingDown = false;

	#region 生命周期方法
	/// <summary>
	/// Unity 帧更新方法
	/// 在此方法中检查武器是否达到存活时间，若达到则自动返回池
	/// </summary>
	void Update ()
	{
		if ( !isCountingDown )
		{
			return;
		}

		// 累加时间，当达到存活时间时自动返回池
		currentTimer += Time.deltaTime;
		if ( currentTimer >= lifeTime )
		{
			ReturnToPool ();
		}
	}

	/// <summary>
	/// Unity 启用对象时的回调方法
	/// 启用时重置计时器和倒计时状态
	/// </summary>
	void OnEnable ()
	{
		currentTimer = 0f;
		isCountingDown = false;
	}

	/// <summary>
	/// Unity 对象被销毁时的回调方法
	/// 清除倒计时标记，避免对已销毁对象进行操作
	/// </summary>
	void OnDestroy ()
	{
		isCountingDown = false;
	}
	#endregion

	#region 核心方法
	/// <summary>
	/// 启动存活倒计时，并指定武器的存活时间
	/// </summary>
	/// <param name="lifeTime">武器存活时间（秒）</param>
	public void StartTimerAt (float lifeTime)
	{
		this.lifeTime = lifeTime;
		currentTimer = 0f;
		isCountingDown = true;
	}

	/// <summary>
	/// 将武器返回对象池，停止倒计时
	/// 在此方法中处理武器实例的回收逻辑
	/// </summary>
	public void ReturnToPool ()
	{
		if ( WeaponPool.Instance != null )
		{
			isCountingDown = false;
			WeaponPool.Instance.ReturnToPool (gameObject);
		}
		else
		{
			Destroy (gameObject);
		}
	}

	/// <summary>
	/// 停止存活倒计时，防止武器被自动返回池
	/// 通常在武器需要继续存活或被手动控制时调用
	/// </summary>
	public void ResetTimer ()
	{
		isCountingDown = false;
		currentTimer = 0f;
	}
	#endregion
}
