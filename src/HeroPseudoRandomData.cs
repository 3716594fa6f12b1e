/*
 * Serializable record holding one hero's base weight, current weight and recruit count.
 */
using System;

[Serializable]
public class HeroPseudoRandomData
{
	public string heroId;
	public int baseWeight;
	public int currentWeight;
	public int recruitCount;
}
