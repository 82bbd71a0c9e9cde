/*
 * Destroys its object WaitTime seconds after Start, checked each frame against game time.
 */
using UnityEngine;

public class DestroyAfterWait : MonoBehaviour
{
	public float WaitTime;
	
	private float _timeToDestroy;
	
	void Start()
	{
		_timeToDestroy = Time.time + WaitTime;
	}
	
	void Update()
	{
		if (Time.time >= _timeToDestroy)
		{
			Destroy(gameObject);
		}
	}
}
