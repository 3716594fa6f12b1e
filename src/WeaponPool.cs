/*
 * Keeps reusable weapon objects in a two-level pool, keyed first by a type string and then by
 * prefab, behind one scene-wide instance set in Awake. Spawning takes an object from the matching
 * queue or instantiates a new one. It records in activeObjects which prefab and type the object
 * came from. Returning looks up that record to find the queue, so an object that was not handed
 * out here is destroyed instead of being pooled. Both directions run ResetObjectState. Clearing
 * one type or all types destroys the queued objects, and OnDestroy clears everything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeaponPool : MonoBehaviour
{
    public static WeaponPool Instance { get; private set; }
    
    [Header("对象池设置")]
    public int defaultPoolSize = 10;
    /// <summary>
    /// Cap for each type-and-prefab queue. Once a queue holds this many objects (30 by default),
    /// ReturnToPool destroys further returns instead of queueing them, so the 31st return is
    /// destroyed.
    /// </summary>
    public int maxPoolSize = 30;
    
    // 对象池字典：资源类型 -> (预制体 -> 对象队列)
    private Dictionary<string, Dictionary<GameObject, Queue<GameObject>>> objectPools = 
        new Dictionary<string, Dictionary<GameObject, Queue<GameObject>>>();
    
    // 活跃对象跟踪
    private Dictionary<GameObject, (GameObject prefab, string type)> activeObjects = 
        new Dictionary<GameObject, (GameObject, string)>();
    
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            // The first instance to wake keeps Instance. A later one destroys its whole
            // GameObject, not just this component.
            Destroy(gameObject);
        }
    }
    
    /// <summary>
    /// 从池中获取对象
    /// </summary>
    public GameObject SpawnPooled(string type, GameObject prefab, Transform parent = null)
    {
        // 初始化类型池子
        if (!objectPools.ContainsKey(type))
        {
            // Both levels are created lazily, so a type and prefab pair seen for the first time
            // starts with an empty queue and goes straight to CreateNewObject.
            objectPools[type] = new Dictionary<GameObject, Queue<GameObject>>();
        }
        
        // 初始化预制体池子
        if (!objectPools[type].ContainsKey(prefab))
        {
            objectPools[type][prefab] = new Queue<GameObject>();
        }
        
        Queue<GameObject> pool = objectPools[type][prefab];
        GameObject obj;
        
        // 从池中获取或创建新对象
        if (pool.Count > 0)
        {
            // The queue is first-in first-out, so the object that has waited longest is reused
            // first.
            obj = pool.Dequeue();
            
            // 如果池中对象被销毁了，创建新的
            if (obj == null)
            {
                obj = CreateNewObject(type, prefab, parent);
            }
            else
            {
                // 重置对象状态
                ResetObjectState(obj);
                obj.SetActive(true);
                
                // With no parent given, a reused object stays under the pool's transform, while a
                // new one is created at the scene root.
                if (parent != null)
                {
                    obj.transform.SetParent(parent);
                }
            }
        }
        else
        {
            // 池为空，创建新对象
            obj = CreateNewObject(type, prefab, parent);
        }
        
        // 记录活跃对象
        activeObjects[obj] = (prefab, type);
        
        // ReturnToPool needs the activeObjects record written just above to find the right queue.
        // The record is overwritten on every spawn and is not removed when the object is pooled.
        return obj;
    }
    
    /// <summary>
    /// 归还对象到池中
    /// </summary>
    public void ReturnToPool(GameObject obj)
    {
        // Also catches objects Unity has already destroyed.
        if (obj == null) return;
        
        // 获取对象信息
        if (!activeObjects.TryGetValue(obj, out var info))
        {
            // The object has no spawn record, either because it never came from here or because
            // ClearAllPools wiped the records, so there is no queue to return it to.
            Destroy(obj);
            return;
        }
        
        GameObject prefab = info.prefab;
        string type = info.type;
        
        // 确保池存在
        if (!objectPools.ContainsKey(type))
        {
            // The queue is rebuilt when DestroyPoolByKey removed this type while the object was
            // still out.
            objectPools[type] = new Dictionary<GameObject, Queue<GameObject>>();
        }
        
        if (!objectPools[type].ContainsKey(prefab))
        {
            objectPools[type][prefab] = new Queue<GameObject>();
        }
        
        Queue<GameObject> pool = objectPools[type][prefab];
        
        // 检查池是否已满
        if (pool.Count >= maxPoolSize)
        {
            activeObjects.Remove(obj);
            Destroy(obj);
            return;
        }
        
        // 重置对象状态并加入池
        ResetObjectState(obj);
        obj.SetActive(false);
        // Parking inactive objects under the pool keeps them together and alive as long as the
        // pool object lives.
        obj.transform.SetParent(transform);
        
        pool.Enqueue(obj);
    }
    
    /// <summary>
    /// 清空特定类型的对象池
    /// </summary>
    public void DestroyPoolByKey(string type)
    {
        if (!objectPools.ContainsKey(type)) return;
        
        foreach (var pool in objectPools[type].Values)
        {
            while (pool.Count > 0)
            {
                GameObject obj = pool.Dequeue();
                if (obj != null)
                {
                    // Only queued objects are destroyed here. Objects still out keep their records
                    // and recreate the queue when they are returned.
                    activeObjects.Remove(obj);
                    Destroy(obj);
                }
            }
        }
        
        objectPools.Remove(type);
    }

    /// <summary>
    /// 清空特定类型的对象池
    /// </summary>
    public void RemovePoolByKey(string type)
    {
        DestroyPoolByKey(type);
    }
    
    /// <summary>
    /// 清空所有对象池
    /// </summary>
    public void ClearAllPools()
    {
        foreach (var typePools in objectPools.Values)
        {
            foreach (var pool in typePools.Values)
            {
                while (pool.Count > 0)
                {
                    GameObject obj = pool.Dequeue();
                    if (obj != null)
                    {
                        activeObjects.Remove(obj);
                        Destroy(obj);
                    }
                }
            }
        }
        
        objectPools.Clear();
        // After this call, any object still out has no record, so ReturnToPool destroys it instead
        // of pooling it.
        activeObjects.Clear();
    }

    /// <summary>
    /// 清空所有对象池
    /// </summary>
    public void ReleaseAllPools()
    {
        ClearAllPools();
    }
    
    #region 私有工具方法
    
    private GameObject CreateNewObject(string type, GameObject prefab, Transform parent)
    {
        GameObject obj = Instantiate(prefab, parent);
        
        // 添加自动归还组件
        if (obj.GetComponent<WeaponAutoReturn>() == null)
        {
            // Every object created here carries a WeaponAutoReturn component, added when the
            // prefab lacks one.
            obj.AddComponent<WeaponAutoReturn>();
        }
        
        return obj;
    }

    /// <summary>
    /// Runs the same steps as SpawnPooled, so a change to either method needs the same change in
    /// the other.
    /// </summary>
    public GameObject SpawnFromPool(string type, GameObject prefab, Transform parent = null)
    {
        // 初始化类型池子
        if (!objectPools.ContainsKey(type))
        {
            objectPools[type] = new Dictionary<GameObject, Queue<GameObject>>();
        }

        // 初始化预制体池子
        if (!objectPools[type].ContainsKey(prefab))
        {
            objectPools[type][prefab] = new Queue<GameObject>();
        }

        Queue<GameObject> pool = objectPools[type][prefab];
        GameObject obj;

        // 从池中获取或创建新对象
        if (pool.Count > 0)
        {
            obj = pool.Dequeue();

            // 如果池中对象被销毁了，创建新的
            if (obj == null)
            {
                obj = CreateNewObject(type, prefab, parent);
            }
            else
            {
                // 重置对象状态
                ResetObjectState(obj);
                obj.SetActive(true);

                if (parent != null)
                {
                    obj.transform.SetParent(parent);
                }
            }
        }
        else
        {
            // 池为空，创建新对象
            obj = CreateNewObject(type, prefab, parent);
        }   
        // 记录活跃对象
        activeObjects[obj] = (prefab, type);

        return obj;
    }

    public GameObject RentFromPool(string type, GameObject prefab, Transform parent = null)
    {
        return SpawnPooled(type, prefab, parent);
    }

    public GameObject TakeFromPool(string type, GameObject prefab, Transform parent = null)
    {
        return SpawnPooled(type, prefab, parent);
    }
    
    /// <summary>
    /// 重置对象状态
    /// </summary>
    private void ResetObjectState(GameObject obj)
    {
        // 重置武器碰撞脚本
        WeaponCol weaponCol = obj.GetComponent<WeaponCol>();
        if (weaponCol != null)
        {
            weaponCol.ResetToDefaults();
        }
        
        // 重置物理状态
        Rigidbody rb = obj.GetComponent<Rigidbody>();
        if (rb != null)
        {
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
            // Kinematic with gravity off, so a parked or freshly reused weapon neither falls nor
            // reacts to forces.
            rb.isKinematic = true;
            rb.useGravity = false;
        }
        
        // 禁用碰撞器
        BoxCollider collider = obj.GetComponent<BoxCollider>();
        if (collider != null)
        {
            // Only a BoxCollider is disabled. Other collider types keep their state.
            collider.enabled = false;
        }
        
        // 重置变换
        obj.transform.localRotation = Quaternion.identity;
        obj.transform.localScale = Vector3.one;
        
        // 停止所有协程
        foreach (var script in obj.GetComponents<MonoBehaviour>())
        {
            if (script != null)
            {
                // GetComponents covers every script on the root object but none on its children.
                script.StopAllCoroutines();
            }
        }
        
        // 取消延迟调用
        var monoBehaviour = obj.GetComponent<MonoBehaviour>();
        // GetComponent returns only the first MonoBehaviour, so only that script's pending Invoke
        // calls are cancelled.
        if (monoBehaviour != null)
        {
            monoBehaviour.CancelInvoke();
        }
    }
    
    private void OnDestroy()
    {
        // Destroys the pooled objects along with the pool. Objects still out are left in the
        // scene.
        ClearAllPools();
    }
    
    #endregion
}
