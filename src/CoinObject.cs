/*
 * Turns a pooled pickup that touches the player into coin and glory items. Awake ensures a trigger
 * collider, and either contact callback, on an object whose lowercased name contains "eeplayer",
 * spawns the items through TownMng, then returns the pickup to the "Coin" pool or destroys it when
 * no pool is found.
 */
using UnityEngine;

public class CoinObject : MonoBehaviour, IPoolable
{
    [Header("金币设置")]
    public int coinValue;
    public int gloryValue;
    public Rigidbody rb;

    [Header("物理设置")]
    bool isAttracting = false;
    public void OnSpawn()
    {
        isAttracting = false;
    }
    void Update()
    {
    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name.ToLower().Contains("eeplayer"))
        {
            OnCollectCoin();
            DestroySelf();
        }
    }
    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.name.ToLower().Contains("eeplayer"))
        {
            OnCollectCoin();
            DestroySelf();
        }
    }
    void OnCollectCoin()
    {
        try
        {
            Vector3 vector3 = this.transform.position;
            if (TownMng.Instance != null)
            {
                // A zero or negative value spawns nothing, so a pickup can give glory alone.
                if (coinValue > 0)
                {
                    TownMng.Instance.SpawnItem(GlobalConfig.stringCoin, this.coinValue, vector3, "coinBox", GlobalConfig.stringNull);
                }
                if (gloryValue > 0)
                {
                    // Glory is shifted by up to half a unit in x and y so it does not spawn on top
                    // of the coin item.
                    TownMng.Instance.SpawnItem(GlobalConfig.stringGlory, this.gloryValue, vector3 + new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(-0.5f, 0.5f), 0), "coinBox", GlobalConfig.stringNull);
                }
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError("[CoinObject] OnTriggerEnter: " + ex.Message);
        }
    }
    void DestroySelf()
    {
        var poolComponent = ObjectPoolManager.Instance?.GetPool<CoinObject>("Coin");
        if (poolComponent != null)
        {
            poolComponent.Despawn(this);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Awake()
    {
        if (GetComponent<Collider>() == null)
        {
            gameObject.AddComponent<SphereCollider>();
        }
        rb = GetComponent<Rigidbody>();

        // This runs after the add, so an added SphereCollider becomes a trigger too.
        GetComponent<Collider>().isTrigger = true;
    }

    public void ResetPickup()
    {
        isAttracting = false;
    }

    public void OnDespawn()
    {
        isAttracting = false;

        // A reused coin starts at value 1 unless its spawner sets it again, while gloryValue keeps
        // its last value.
        coinValue = 1;

        rb.velocity = Vector3.zero;
    }
}
