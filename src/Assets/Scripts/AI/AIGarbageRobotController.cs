/*
 * Cycles a GarbageRobot between garbage targets and the manager's drop point. AssignTarget claims
 * a target and flies there; onMoveArrived is the arrival callback, which presses attack to pick up
 * or drop and starts the WaitAfterPickingUpGarbage timer. When that timer expires, Update flips
 * _flyingToGarbage and sends the robot to the next target or to the drop point. When no target is
 * left it goes to the fly-back point, where it is destroyed. A _timeToSwitchTarget of -1 means no
 * switch is pending.
 */
using UnityEngine;

public class AIGarbageRobotController:AIController
{
	public Vector3 TargetOffset;
	public float HorzinotalCursorMovementPerRelativeRotation;
	public float VerticalCursorMovementPerRelativeRotation;
	public float RunForwardUntilRange = 1f;
	private GarbageRobot _garbageRobot;
	private GarbageTarget _garbageTarget;
	public float WaitAfterPickingUpGarbage;
	private float _timeToSwitchTarget;

	private bool _flyingToGarbage;

	private bool _isFlyingBack;

	public void AssignTarget(GarbageTarget garbageTarget)
	{
		_garbageTarget = garbageTarget;
		// The target is marked BeingCollected as soon as it is assigned; OnDeath returns it to
		// ReadyToCollect.
		_garbageTarget.State = GarbageState.BeingCollected;
		// Uses _garbageRobot, so OnEnable must already have run.
		_garbageRobot.SetTargetMovePosition(_garbageTarget.transform.position + TargetOffset, onMoveArrived);
		_flyingToGarbage = true;
		_timeToSwitchTarget = -1;
	}

	private void onMoveArrived()
	{
		if (_isFlyingBack)
		{
			Singleton<GarbageManager>.Instance.OnRobotArrivedBack();
			Destroy(gameObject);
		}
		else if (_flyingToGarbage && !_garbageRobot.HasGarbageAttached() || !_flyingToGarbage && _garbageRobot.HasGarbageAttached())
		{
			_garbageRobot.SetAttackKeyDown(true);
			_timeToSwitchTarget = Time.time + WaitAfterPickingUpGarbage;
		}
		else if (!_flyingToGarbage)
		{
			_timeToSwitchTarget = Time.time + WaitAfterPickingUpGarbage;
		}
	}

	public GarbageTarget GetGarbageTarget()
	{
		return _garbageTarget;
	}

	public override void OnDeath()
	{
		base.OnDeath();
		// release garbage target
		if (_garbageTarget != null && _garbageTarget.State == GarbageState.BeingCollected)
		{
			// Only a target still marked BeingCollected is released; any other state is left as it
			// is.
			_garbageTarget.State = GarbageState.ReadyToCollect;
		}
	}

	void OnEnable()
	{
		_garbageRobot = GetComponent<GarbageRobot>();
	}

	// Update is called once per frame
	void Update()
	{
		if (_timeToSwitchTarget > 0 && Time.time > _timeToSwitchTarget)
		{
			_flyingToGarbage = !_flyingToGarbage;
			_timeToSwitchTarget = -1;
			
			if (_flyingToGarbage)
			{
				// get another garbage target
				GarbageTarget nextGarbageTarget = Singleton<GarbageManager>.Instance.GetNextAvailableGarbageTarget();
				if (nextGarbageTarget != null)
				{
					AssignTarget(nextGarbageTarget);
				}
				else
				{
					Transform flyBackTarget = Singleton<GarbageManager>.Instance.GetFlyBackTarget();
					_garbageRobot.SetTargetMovePosition(flyBackTarget.position, onMoveArrived);
					_isFlyingBack = true;
					// After this, Update's timer is never set again, and the next arrival destroys
					// the robot.
					_flyingToGarbage = false;
				}
			}
			else if (!_flyingToGarbage)
			{
				// fly to the garbage drop transform
				Transform targetGarbageDropTransform = Singleton<GarbageManager>.Instance.GetTargetGarbageDropTransform();
				_garbageRobot.SetTargetMovePosition(targetGarbageDropTransform.position + TargetOffset, onMoveArrived);
			}
		}
	}
}
