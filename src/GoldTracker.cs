/*
 * Keeps a running total of coins earned in the last 60 seconds of game time and copies it into the
 * town data. RecordCoinIncome queues each gain with its timestamp and adds it to Coins. Update
 * removes expired gains from the front and subtracts them, then writes Coins to coin_per_min on
 * every 300th frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoldTracker : MonoBehaviour
{
    private struct CoinGain
    {
        public float time;
        public int amount;

        public CoinGain(float time, int amount)
        {
            this.time = time;
            this.amount = amount;
        }
    }

    private Queue<CoinGain> recentGains = new Queue<CoinGain>();  // 队列，用来存储最近一分钟的金币收益；队列先进先出，非常适合处理时间窗口内的金币收益
    public int Coins { get; private set; }        // 记录最近一分钟的金币收益总数

    // 在每帧更新时检查时间戳，并处理过期的数据
    void Update()
    {
        // 获取当前时间
        float currentTime = Time.time;

        // 从队列中移除超过 60 秒的金币收益
        while (recentGains.Count > 0 && currentTime - recentGains.Peek().time > 60f)
        {
            // Stopping at the first fresh head is enough because gains are queued in
            // non-decreasing Time.time order, so no older entry can sit behind it.
            Coins -= recentGains.Dequeue().amount;
        }

        // 每300帧同步一次
        if (Time.frameCount % 300 == 0)
        {
            SyncCoinsToTown();
        }
    }

    // 新增金币收益时，记录收益数据
    public void RecordCoinIncome(int amount)
    {
        float currentTime = Time.time;
        
        // 将新收益添加到队列
        recentGains.Enqueue(new CoinGain(currentTime, amount));

        // 增加当前每分钟金币总数
        Coins += amount;
    }

    //将 当前每分钟金币 赋值给 townMng 
    public void SyncCoinsToTown() 
    {
        var townMng =  TownMng.Instance;

        townMng.townData.coin_per_min = Coins;

    }
}
