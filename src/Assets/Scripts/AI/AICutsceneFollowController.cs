/*
 * Leads a FirstPersonMover toward a transform given through SetTargetTransform, and does nothing
 * until one is set. Beyond RunForwardUntilRange it holds forward and turns to face the target;
 * within that range it stops pressing forward and turns to match the target's own heading instead.
 */
using UnityEngine;

public class AICutsceneFollowController:AIController
{
	public float HorzinotalCursorMovementPerRelativeRotation = 0.02f;
	public float RunForwardUntilRange = 3f;
	private FirstPersonMover _firstPersonMover;
	private Transform _targetTransform;

	public void SetTargetTransform(Transform targetTransform)
	{
		_targetTransform = targetTransform;
	}

	void OnEnable()
	{
		_firstPersonMover = GetComponent<FirstPersonMover>();
	}

	// Update is called once per frame
	void Update()
	{
		if (_targetTransform == null || Singleton<TimeManager>.Instance.IsGamePaused())
		{
			return;
		}

		Vector3 playerPositionDiff = _targetTransform.position - transform.position;
		float distance = playerPositionDiff.magnitude;
		float yRotation;
		if (distance > RunForwardUntilRange)
		{
			_firstPersonMover.SetUpKeyDown(true);
			yRotation = WorldQueries.GetRotationYFromDirection(playerPositionDiff);

		}
		else
		{
			yRotation = _targetTransform.eulerAngles.y;

		}
		float deltaAngle = Mathf.DeltaAngle(transform.eulerAngles.y, yRotation);
		// Example: a 30-degree error at the default factor of 0.02 gives a cursor movement of 0.6.
		_firstPersonMover.SetHorizontalCursorMovement(deltaAngle * HorzinotalCursorMovementPerRelativeRotation);
	}
}
