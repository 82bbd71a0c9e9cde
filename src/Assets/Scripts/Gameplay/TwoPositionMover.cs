/*
 * Either move starts a linear tween from the current local position. Update advances it each frame
 * and fires the callback once on arrival. SetToStartPosition jumps straight there and drops any
 * pending move and callback.
 */
using System;
using UnityEngine;

// Moves its object between two local positions in MoveTime seconds.
public class TwoPositionMover : MonoBehaviour
{
	public Vector3 StartPosition;
	public Vector3 EndPosition;
	public float MoveTime;
	
	Vector3 _fromPosition;
	Vector3 _toPosition;
	float _elapsed;
	bool _isMoving;
	Action _onComplete;
	
	public void MoveToEndPosition(Action onComplete = null)
	{
		startMoving(EndPosition, onComplete);
	}
	
	public void MoveToStartPosition(Action onComplete = null)
	{
		startMoving(StartPosition, onComplete);
	}
	
	public void SetToStartPosition()
	{
		_isMoving = false;
		_onComplete = null;
		transform.localPosition = StartPosition;
	}
	
	void startMoving(Vector3 target, Action onComplete)
	{
		_fromPosition = transform.localPosition;
		_toPosition = target;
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
		// A MoveTime of zero or less snaps to the target on the next frame.
		float progress = MoveTime > 0f ? Mathf.Clamp01(_elapsed / MoveTime) : 1f;
		transform.localPosition = Vector3.Lerp(_fromPosition, _toPosition, progress);
		
		if (progress >= 1f)
		{
			_isMoving = false;
			// The callback is cleared before it is called, so it may safely start another move.
			Action onComplete = _onComplete;
			_onComplete = null;
			if (onComplete != null)
			{
				onComplete();
			}
		}
	}
}
