/*
 * Saw blade that travels between its start and end positions at constant speed, reversing every
 * MoveTime. If a stop was requested, it halts on returning to start and turns off rotation and
 * cutting. At each turnaround only the cut area nearest its position one second ahead stays
 * active.
 */
using UnityEngine;

public class SawBlade : MonoBehaviour
{
	public BladeCutArea[] CutAreas;
	public Rotator BladeRotator;
	
	float _moveTime;
	
	Vector3 _startPosition;
	Vector3 _endPosition;
	bool _movingToEnd;
	Vector3 _moveVelocity;
	
	float _timeElapsed;
	
	bool _shouldStopWhenReturnedToStart;
    bool _disableStopAtEndOfLevel;

    public void SetDisableStopAtEndOfLevel(bool value)
    {
        _disableStopAtEndOfLevel = value;
    }
	
	public void StopWhenReturnedToStart()
	{
        if (!_disableStopAtEndOfLevel)
        {
            _shouldStopWhenReturnedToStart = true;
        }
	}
	
	public void SetMoveValues(Vector3 endPosition, float moveTime, float offsetFraction)
	{
		_endPosition = endPosition;
		_moveTime = moveTime;
		
		_startPosition = transform.position;
		// offsetFraction sets the starting phase; 0.25 with a moveTime of 2 starts a quarter of
		// the way along with 0.5 already elapsed.
		transform.position = _startPosition + offsetFraction * (_endPosition - _startPosition);
		_movingToEnd = true;
		_moveVelocity = (_endPosition - _startPosition)/_moveTime;
		
		_timeElapsed = offsetFraction * moveTime;
	}

	void FixedUpdate() 
	{
		_timeElapsed+= Time.deltaTime;
		
		transform.position += _moveVelocity * Time.deltaTime;
		
		if (_timeElapsed > _moveTime)
		{
			if (_movingToEnd)
			{
				// Snapping to each endpoint clears drift from the summed steps.
				transform.position = _endPosition;
				_movingToEnd = false;
				_moveVelocity = (_startPosition - transform.position)/_moveTime;
			}
			else
			{
				transform.position = _startPosition;
				
				if (_shouldStopWhenReturnedToStart)
				{
					BladeRotator.enabled = false;

					for (int i = 0; i < CutAreas.Length; i++)
					{
						CutAreas[i].SetSwordCuttingEnabled(false);
					}
					
					this.enabled = false;
					return;
				}
				
				_movingToEnd = true;
				_moveVelocity = (_endPosition - transform.position)/_moveTime;
			}
			
			_timeElapsed = 0;
			
			refreshBladesCuttingEnabled();
		}
	}
	
	void refreshBladesCuttingEnabled()
	{
		// Position plus velocity is where the blade will be one second later.
		Vector3 nextPosition = transform.position + _moveVelocity;
		BladeCutArea cutAreaToEnable = null;
		float closestDistance = -1;
		
		for (int i = 0; i < CutAreas.Length; i++)
		{
			float distanceToCurrent = (CutAreas[i].GetEdgePointCenter() - nextPosition).magnitude;
			if (cutAreaToEnable == null || distanceToCurrent < closestDistance)
			{
				closestDistance = distanceToCurrent;
				cutAreaToEnable = CutAreas[i];
			}
		}
		
		for (int i = 0; i < CutAreas.Length; i++)
		{
			CutAreas[i].gameObject.SetActive(CutAreas[i] == cutAreaToEnable);
		}
	}

	void OnTriggerEnter(Collider otherCollider)
	{
		if (otherCollider.attachedRigidbody == null)
		{
			return;
		}
		
		Vector3 splatDirection = otherCollider.gameObject.transform.position - transform.position;
		// A normalized vector has length 1, so y becomes 0.3; an offset of (3, y, 4) becomes (3,
		// 0.3, 4) before scaling to speed 15.
		splatDirection.y = splatDirection.normalized.magnitude * 0.3f;

		otherCollider.attachedRigidbody.velocity = splatDirection.normalized * 15;
	}
}
