/*
 * A serializable stat bonus: its value, the kind of source, and a source id that defaults to an
 * empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class StatModifier
{
    public float value; // 加成值
    public BuffSource source; // 来源类型
    public string sourceId; // 来源ID（供唯一性）

    public StatModifier(float value, BuffSource source, string sourceId = "")
    {
        this.value = value;
        this.source = source;
        this.sourceId = sourceId;
    }
}
