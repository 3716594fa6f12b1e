/*
 * Serializable list of resident hero guids, starting empty.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

[Serializable]
public class DecorateBarData
{
    public List<string> residents = new List<string>();
}
