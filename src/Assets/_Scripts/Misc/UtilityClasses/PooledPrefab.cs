using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

// A pool of instances of a prefab. An inactive instance is free: it is reused before a new one is made.
[Serializable]
public class PooledPrefab
{
	public Transform Prefab;
	
	// How many instances the pool is meant to hold (SeveredVolumeGenerator makes that many up front).
	public int MaxCount;
	
	private List<Transform> _instances = new List<Transform>();
	
	// Returns an active instance: a free one, or a new one (always a new one when forceNewInstance is set).
	public Transform InstantiateNewObject(bool forceNewInstance = false)
	{
		_instances.RemoveAll(instance => instance == null);
		
		Transform result = forceNewInstance ? null : _instances.Find(instance => !instance.gameObject.activeSelf);
		if (result == null)
		{
			result = Object.Instantiate(Prefab);
			PooledPrefabReference reference = result.GetComponent<PooledPrefabReference>();
			if (reference == null)
			{
				reference = result.gameObject.AddComponent<PooledPrefabReference>();
			}
			reference.OwnerPool = this;
			_instances.Add(result);
		}
		
		result.gameObject.SetActive(true);
		return result;
	}
	
	// Gives the instance back to the pool: it is deactivated at the end of the frame, as Destroy would remove it,
	// or at once.
	public void DestroyObject(GameObject obj, bool immediately = false)
	{
		if (immediately)
		{
			obj.SetActive(false);
		}
		else
		{
			obj.GetComponent<PooledPrefabReference>().DeactivateAtEndOfFrame();
		}
	}
	
	public void DestroyAllObjects()
	{
		_instances.RemoveAll(instance => instance == null);
		foreach (Transform instance in _instances)
		{
			if (instance.gameObject.activeSelf)
			{
				DestroyObject(instance.gameObject);
			}
		}
	}
	
	public int GetNumActiveObjects()
	{
		_instances.RemoveAll(instance => instance == null);
		return _instances.FindAll(instance => instance.gameObject.activeSelf).Count;
	}
}
