/*
 * Serializable record of one red-dot notice: an id, a category and two flags, hasTriggered and
 * isViewed. A dot counts as unread only while it is triggered and not yet viewed.
 */
using System.Collections.Generic;
using UnityEngine;
using OPS.Obfuscator.Attribute;

[System.Serializable, DoNotObfuscateClass, NotObfuscated]
public class RedDotData
{
    [DoNotRename] public string id;
    [DoNotRename] public bool hasTriggered; // 是否已被触发（红点事件）
    [DoNotRename] public bool isViewed; // 是否已查看
    [DoNotRename] public string category; // 分类

    public RedDotData(string id, string category)
    {
        this.id = id;
        this.category = category;
        this.hasTriggered = false;
        this.isViewed = false;
    }

    /// <summary>
    /// 标记为已查看
    /// </summary>
    public void MarkAsRead()
    {
        // Only isViewed changes here. Before any trigger the dot stays not unread, and a later
        // Trigger clears the flag again. MarkViewed and MarkSeen do the same.
        this.isViewed = true;
    }

    /// <summary>
    /// 触发红点事件
    /// </summary>
    public void Trigger() 
    {
        // Triggering always clears isViewed, so a dot that was read earlier becomes unread again.
        // Retrigger, Activate, Notify and Raise have the same effect.
        this.hasTriggered = true;
        this.isViewed = false; // 标记为未查看
    }
    public void Reset()
    {
        // Clears both flags, leaving the dot as it was when constructed. Clear, Restore and
        // ClearState do the same.
        this.hasTriggered = false;
        this.isViewed = false; // 清除时也重置查看状态
    }

    public void Retrigger()
    {
        this.hasTriggered = true;
        this.isViewed = false; // 重置查看状态，以便再次提醒
    }
    public bool IsUnread()
    {
        // HasPendingView and NeedsAttention return this same condition.
        return hasTriggered && !isViewed;
    }
    public bool HasPendingView()
    {
        return hasTriggered && !isViewed;
    }
    public void MarkViewed()
    {
        this.isViewed = true;
    }

    public void Activate()
    {
        this.hasTriggered = true;
        this.isViewed = false;
    }
    public void Clear()
    {
        this.hasTriggered = false;
        this.isViewed = false;
    }
    public void MarkSeen()
    {
        this.isViewed = true;
    }
    public void Restore()
    {
        this.hasTriggered = false;
        this.isViewed = false;
    }

    public bool NeedsAttention()
    {
        return hasTriggered && !isViewed;
    }
    public void Notify()
    {
        this.hasTriggered = true;
        this.isViewed = false;
    }
    public void ClearState()
    {
        this.hasTriggered = false;
        this.isViewed = false;
    }
    public void Raise()
    {
        this.hasTriggered = true;
        this.isViewed = false;
    }
}
