/*
 * A deactivation request is carried out in LateUpdate, and re-enabling the object clears it, so a
 * reused instance starts clean.
 */
using UnityEngine;

// Put on each instance by its PooledPrefab.
public class PooledPrefabReference : MonoBehaviour
{
	public PooledPrefab OwnerPool;
	
	private bool _deactivateAtEndOfFrame;
	
	public void DeactivateAtEndOfFrame()
	{
		_deactivateAtEndOfFrame = true;
	}
	
	void LateUpdate()
	{
		if (_deactivateAtEndOfFrame)
		{
			gameObject.SetActive(false);
		}
	}
	
	void OnEnable()
	{
		_deactivateAtEndOfFrame = false;
	}
}
