/*
 * Forwards each trigger entry to every listed sorter, and each sorter decides what it accepts.
 */
using UnityEngine;

public class GarbageSorterTrigger : MonoBehaviour
{
	public GarbageSorter[] SortersToNotify;
	
	void OnTriggerEnter(Collider otherCollider)
	{
		for (int i = 0; i < SortersToNotify.Length; i++)
		{
			SortersToNotify[i].OnSomethingEnteredTrigger(otherCollider);
		}
	}
}
