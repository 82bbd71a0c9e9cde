/*
 * At start, turns on sword cutting for each of its blade cut areas.
 */
using UnityEngine;

public class ShredderBlade : MonoBehaviour
{
	public BladeCutArea[] BladeCutAreas;
	
	void Start() 
	{
		for (int i = 0; i < BladeCutAreas.Length; i++)
		{
			BladeCutAreas[i].SetSwordCuttingEnabled(true);
		}
	}
}
