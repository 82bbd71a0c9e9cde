/*
 * StartMoving records the current local pose. Update then lerps the position to zero and turns
 * each euler angle the short way using DeltaAngle. For example, an x of 350 degrees rises by 10 to
 * 360 instead of falling to 0.
 */
using System;
using UnityEngine;

// Moves its object to the local position and rotation zero of its parent over time, calls back and removes itself.
public class MoveLocalToZero : MonoBehaviour
{
	private Vector3 _startPosition;
	private Vector3 _startEulerAngles;
	private float _moveTime;
	private float _elapsed;
	private bool _isMoving;
	private Action _onComplete;
	
	public void StartMoving(float moveTime, Action onComplete = null)
	{
		_startPosition = transform.localPosition;
		_startEulerAngles = transform.localEulerAngles;
		_moveTime = moveTime;
		_elapsed = 0f;
		_onComplete = onComplete;
		_isMoving = true;
	}
	
	void Update()
	{
		if (!_isMoving)
		{
			return;
		}
		
		_elapsed += Time.deltaTime;
		// A moveTime of zero or less snaps to zero on the first frame.
		float progress = _moveTime > 0f ? Mathf.Clamp01(_elapsed / _moveTime) : 1f;
		transform.localPosition = Vector3.Lerp(_startPosition, Vector3.zero, progress);
		transform.localEulerAngles = new Vector3(
			_startEulerAngles.x + Mathf.DeltaAngle(_startEulerAngles.x, 0f) * progress,
			_startEulerAngles.y + Mathf.DeltaAngle(_startEulerAngles.y, 0f) * progress,
			_startEulerAngles.z + Mathf.DeltaAngle(_startEulerAngles.z, 0f) * progress);
		
		if (progress >= 1f)
		{
			_isMoving = false;
			// Destroy only takes effect after this frame, so the callback below still runs.
			Destroy(this);
			if (_onComplete != null)
			{
				_onComplete();
			}
		}
	}
}
