using UnityEngine;

// Gives its pooled object back to the pool when the countdown ends.
public class DestroyPooledAfterWait : MonoBehaviour
{
	private float _timeToDestroy = -1f;
	
	public void StartCountdown(float seconds)
	{
		_timeToDestroy = Time.time + seconds;
	}
	
	void Update()
	{
		if (_timeToDestroy >= 0f && Time.time >= _timeToDestroy)
		{
			_timeToDestroy = -1f;
			GetComponent<PooledPrefabReference>().OwnerPool.DestroyObject(gameObject);
		}
	}
}
