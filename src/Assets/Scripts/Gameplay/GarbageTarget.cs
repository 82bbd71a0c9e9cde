/*
 * Garbage object that registers with GarbageManager while enabled and unregisters when disabled or
 * destroyed, with a flag keeping those calls balanced. A carrying robot pulls it along with
 * MoveTowards until it touches that robot, after which it is held in place.
 */
using UnityEngine;

public class GarbageTarget : MonoBehaviour
{
	public GarbageState State;
	
	bool _hasCollidedWithCarrier;
	Vector3 _localPositionLastFrame;
	GarbageRobot _carrier;
	bool _hasBeenAddedToManager;
	
	public WeaponType SortingWeaponType { get; set; }
	public MechBodyPartType SortingBodyPartType { get; set; }
	
	void Start()
	{
		tryAddingToManager();
	}
	
	void OnEnable()
	{
		tryAddingToManager();
	}
	
	void OnDisable()
	{
		tryRemovingFromManager();
	}
	
	void OnDestroy()
	{
		tryRemovingFromManager();
	}
	
	void tryAddingToManager()
	{
		if(!_hasBeenAddedToManager)
		{
			Singleton<GarbageManager>.Instance.OnGarbageCreated(this);
			_hasBeenAddedToManager = true;
		}
	}
	
	void tryRemovingFromManager()
	{
		if(_hasBeenAddedToManager)
		{
			Singleton<GarbageManager>.Instance.OnGarbageDestroyed(this);
			_hasBeenAddedToManager = false;
		}
	}
	
	public void DestroyInstance()
	{
		// Pooled instances go back to their pool rather than being destroyed.
		PooledPrefabReference pooledReference = GetComponent<PooledPrefabReference>();
		if(pooledReference != null)
		{
			pooledReference.OwnerPool.DestroyObject(this.gameObject);
		}
		else
		{
			Destroy(this.gameObject);
		}
	}
	
	public void SetCarrier(GarbageRobot carrier)
	{
		_carrier = carrier;
		_hasCollidedWithCarrier = false;
		// Kinematic while carried, so physics does not fight MoveTowards.
		GetComponent<Rigidbody>().isKinematic = carrier != null;
	}
	
	public void MoveTowards(Vector3 position)
	{
		if (!_hasCollidedWithCarrier)
		{
			// Each frame closes three times the frame time's fraction of the gap; at 10 units and
			// 0.02 s it moves 0.6, easing in.
			transform.position += (position - transform.position) * Time.deltaTime * 3;
			_localPositionLastFrame = transform.localPosition;
		}
	}
	
	void OnCollisionEnter(Collision collision)
	{
		if (_carrier != null && collision.gameObject.GetComponent<GarbageRobot>() == _carrier)
		{
			_hasCollidedWithCarrier = true;
			// Snapping back to the last local position undoes the overlap with the carrier.
			transform.localPosition = _localPositionLastFrame;
		}
	}
	
	public void EnableColliders()
	{
		Collider[] colliders = transform.GetComponentsInChildren<Collider>();
		
		for (int i = 0; i < colliders.Length; i++)
		{
			colliders[i].enabled = true;
		}
	}
	
	public void DisableColliders()
	{
		Collider[] colliders = transform.GetComponentsInChildren<Collider>();
		
		for (int i = 0; i < colliders.Length; i++)
		{
			colliders[i].enabled = false;
		}
	}
}
