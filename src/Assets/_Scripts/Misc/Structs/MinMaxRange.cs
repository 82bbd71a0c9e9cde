/*
 * A float range; GetRandomValue picks between Min and Max, both inclusive.
 */
using System;
using UnityEngine;

[Serializable]
public struct MinMaxRange
{
	public float Min;
	public float Max;
	
	public float GetRandomValue()
	{
		return UnityEngine.Random.Range(Min, Max);
	}
}
