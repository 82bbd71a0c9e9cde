/*
 * Sorting arm that grabs matching garbage from a trigger and drops it on the other side. Garbage
 * whose weapon or body-part type is in the sort lists is grabbed at once or queued. The arm pulls
 * it to the grip point, rotates to the drop angle, releases it as Sorted with physics restored,
 * then turns back to take the next item. The AllGarbageDestroyed event resets this state.
 */
using UnityEngine;
using System.Collections.Generic;

public class GarbageSorter : MonoBehaviour
{
	public List<MechBodyPartType> SortBodyPartTypes;
	public List<WeaponType> SortWeaponTypes;
	public Transform SortingArm;
	public Transform SortingArmGripTarget;
	public ParticleSystem MagnetParticleSystem;
	public float GarbageMoveSpeed; //m/s
	public float TargetDropRotationY;
	public float RotationSpeed;
	
	Transform _currentGarbageToMove;
	/// <summary>
	/// Garbage that arrived while the arm was busy, taken in arrival order.
	/// </summary>
	List<Transform> _garbageWaitingTobeMoved;
	
	/// <summary>
	/// True once the held garbage reached the grip point; the first frame at the drop rotation
	/// releases it.
	/// </summary>
	bool _movingGarbage;
	float _targetRotationY;
	
	void Awake()
	{
		_garbageWaitingTobeMoved = new List<Transform>();
		// The arm waits facing 180 degrees away from the drop angle.
		_targetRotationY = TargetDropRotationY + 180;
	}
	
	void Start()
	{
		Singleton<GlobalEventManager>.Instance.AddEventListener(GlobalEvents.AllGarbageDestroyed, onAllGarbageDestroyed);
	}
	
	void OnDestroy()
	{
		Singleton<GlobalEventManager>.Instance.RemoveEventListener(GlobalEvents.AllGarbageDestroyed, onAllGarbageDestroyed);
	}
	
	void onAllGarbageDestroyed()
	{
		_currentGarbageToMove = null;
		_garbageWaitingTobeMoved.Clear();
		_movingGarbage = false;
		
		_targetRotationY = TargetDropRotationY + 180;
	}
	
	public void OnSomethingEnteredTrigger(Collider otherCollider)
	{
		if (otherCollider.attachedRigidbody != null)
		{
			GarbageTarget garbage = otherCollider.attachedRigidbody.GetComponent<GarbageTarget>();
			// Garbage already being sorted or sorted is ignored, so entering the trigger again
			// does not queue it.
			if (garbage != null && garbage.State != GarbageState.BeingSorted && garbage.State != GarbageState.Sorted)
			{
				if (SortWeaponTypes.Contains(garbage.SortingWeaponType) ||
				    SortBodyPartTypes.Contains(garbage.SortingBodyPartType))
				{
					if (_currentGarbageToMove == null)
					{
						startMovingGarbage(garbage.transform);
					}
					else if (!_garbageWaitingTobeMoved.Contains(garbage.transform))
					{
						_garbageWaitingTobeMoved.Add(garbage.transform);
					}
				}
			}
			
			return;
		}
		
	}
	
	void startMovingGarbage(Transform garbageTransform)
	{
		if (garbageTransform == null)
		{
			return;
		}
		
		_currentGarbageToMove = garbageTransform;
		
		// A kinematic body, parenting to the arm and disabled colliders let the arm carry it by
		// transform alone.
		_currentGarbageToMove.GetComponent<Rigidbody>().isKinematic = true;
		_currentGarbageToMove.SetParent(SortingArm, true);
		_currentGarbageToMove.GetComponent<GarbageTarget>().DisableColliders();
		_currentGarbageToMove.GetComponent<GarbageTarget>().State = GarbageState.BeingSorted;
		MagnetParticleSystem.Play();
	}
	
	void Update()
	{
		//Rotating
		if (!isAtTargetRotation())
		{
			// No other step runs until the arm is within 1 degree of its target rotation.
			rotateToTargetDirectionY();
			return;
		}
		
		//Check to move garbage
		if (_currentGarbageToMove == null && _garbageWaitingTobeMoved.Count > 0)
		{
			// A queued entry destroyed meanwhile makes startMovingGarbage return early, and the
			// next entry is taken on a later frame.
			startMovingGarbage(_garbageWaitingTobeMoved[0]);
			_garbageWaitingTobeMoved.RemoveAt(0);
		}
		
		//Moving garbage
		if (_currentGarbageToMove != null)
		{
			if (_movingGarbage)
			{
				_movingGarbage = false;
				_currentGarbageToMove.SetParent(Singleton<GarbageWorldRoot>.Instance.transform, true);
				_currentGarbageToMove.GetComponent<Rigidbody>().isKinematic = false;
				_currentGarbageToMove.GetComponent<GarbageTarget>().EnableColliders();
				_currentGarbageToMove.GetComponent<GarbageTarget>().State = GarbageState.Sorted;
				_currentGarbageToMove = null;
				_targetRotationY = TargetDropRotationY + 180;
				return;
			}

			Vector3 moveVector = (_currentGarbageToMove.position - SortingArmGripTarget.position);

			// Within 0.1 of the grip point the arm swings to the drop angle, and release waits
			// until that rotation ends.
			if (moveVector.magnitude < 0.1f)
			{
				_movingGarbage = true;
				_targetRotationY = TargetDropRotationY;
				return;
			}
			
			float moveAmount = GarbageMoveSpeed * Time.deltaTime;
			// Capping the step at the remaining distance keeps it from overshooting the grip
			// point.
			moveAmount = Mathf.Min(moveAmount, moveVector.magnitude);
			
			_currentGarbageToMove.position -= moveVector.normalized * moveAmount;
		}
	}
	
	bool isAtTargetRotation()
	{
		// DeltaAngle gives the signed shortest difference, so 350 against 10 counts as 20 degrees
		// apart.
		return Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.y, _targetRotationY)) < 1;
	}
	
	void rotateToTargetDirectionY()
	{
		float currentAngleDif = Mathf.DeltaAngle(transform.eulerAngles.y, _targetRotationY);
		int rotationDirection = currentAngleDif > 0 ? 1 : -1;
		// At a RotationSpeed of 90 and a 0.02 s frame the step is 1.8 degrees, or less when that
		// much remains.
		float degreesToRotate = Mathf.Min(RotationSpeed * Time.deltaTime, Mathf.Abs(currentAngleDif));
		transform.localEulerAngles = transform.localEulerAngles + new Vector3(0, rotationDirection * degreesToRotate, 0);
	}
}
