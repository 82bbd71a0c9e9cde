/*
 * Drives a FirstPersonMover with a sword: it turns toward the player, holds forward until within
 * RunForwardUntilRange, and taps attack at random intervals inside MaxRangeToAttack. Jumps,
 * mid-air jump presses, jetpack taps and strafe windows run on absolute Time.time deadlines that
 * OnEnable seeds and that are re-rolled from the MinMaxRange fields. Unlike the bow controller it
 * aims with yaw only, makes no prediction and never backs away.
 */
using UnityEngine;

public class AISwordsmanController:AIController
{
	public float RunForwardUntilRange = 3f;
	public float MaxRangeToAttack = 5f;
	public float HorzinotalCursorMovementPerRelativeRotation;
	public MinMaxRange WaitBetweenAttacks;
	public MinMaxRange WaitBetweenJumps;
	public MinMaxRange JumpKickFrequency;
	public MinMaxRange StrafeDuration;
	public MinMaxRange WaitbetweenStrafes;
	public MinMaxRange WaitbetweenJetpacks;
	public bool AllowStrafing;
	private FirstPersonMover _firstPersonMover;
	private Transform _playerTransform;
	private float _nextAttack;
	private float _nextJump;
	private float _nextJetpack;
	private float _nextKickAttempt;

	private float _startStrafe;
	private float _endStrafe;
	private bool _strafeRight;

	void OnDisable()
	{
		// Whenever this controller is disabled, the mover is put back on the sword.
		_firstPersonMover.SetEquippedWeaponType(WeaponType.Sword);
	}

	void OnEnable()
	{
		_firstPersonMover = GetComponent<FirstPersonMover>();
		_nextAttack = Time.time + WaitBetweenAttacks.GetRandomValue();
		_nextJump = Time.time + WaitBetweenJumps.GetRandomValue();
		_nextJetpack = Time.time + WaitbetweenJetpacks.GetRandomValue();
		scheduleNextStrafe();
	}

	void scheduleNextStrafe()
	{
		_startStrafe = Time.time + WaitbetweenStrafes.GetRandomValue();
		_strafeRight = Random.Range(0, 2) == 0;
		_endStrafe = _startStrafe + StrafeDuration.GetRandomValue();
	}

	void Update()
	{
		if (Singleton<TimeManager>.Instance.IsGamePaused())
		{
			return;
		}

		_playerTransform = Singleton<CharacterTracker>.Instance.GetPlayerTransform();
		if (_playerTransform == null)
		{
			return;
		}
		// While fallen, one random direction key (0 to 3) is pressed each frame and the rest is
		// skipped.
		if (_firstPersonMover.HasFallenDown())
		{
			int direction = Random.Range(0, 4);
			if (direction == 0)
			{
				_firstPersonMover.SetUpKeyDown(true);
			}
			else if (direction == 1)
			{
				_firstPersonMover.SetDownKeyDown(true);
			}
			else if (direction == 2)
			{
				_firstPersonMover.SetRightKeyDown(true);
			}
			else if (direction == 3)
			{
				_firstPersonMover.SetLeftKeyDown(true);
			}
			return;
		}
		Vector3 playerPositionDiff = _playerTransform.position - transform.position;
		float distance = playerPositionDiff.magnitude;
		float yRotation = WorldQueries.GetRotationYFromDirection(playerPositionDiff);
		float deltaAngle = Mathf.DeltaAngle(transform.eulerAngles.y, yRotation);

		// The strafe key is held every frame until _endStrafe passes, and then a new window is
		// scheduled.
		if (AllowStrafing && Time.time > _startStrafe)
		{
			if (_strafeRight)
			{
				_firstPersonMover.SetRightKeyDown(true);
			}
			else
			{
				_firstPersonMover.SetLeftKeyDown(true);
			}
			if (Time.time > _endStrafe)
			{
				scheduleNextStrafe();
			}
		}

		// The jetpack key is down only for the frame in which its deadline passes.
		if (Time.time > _nextJetpack)
		{
			_firstPersonMover.SetJetPackKeyDown(true);
			_nextJetpack = Time.time + WaitbetweenJetpacks.GetRandomValue();
		}
		else
		{
			_firstPersonMover.SetJetPackKeyDown(false);
		}

		// Steering is allowed on the ground, or while jetpacking only if the error is under 90
		// degrees. Example: a 120-degree error during a jetpack burst leaves the heading
		// unchanged.
		if (!_firstPersonMover.IsJetpackEngaged() || Mathf.Abs(deltaAngle) < 90)
		{
			_firstPersonMover.SetHorizontalCursorMovement(deltaAngle * HorzinotalCursorMovementPerRelativeRotation);
		}

		if (distance > RunForwardUntilRange)
		{
			_firstPersonMover.SetUpKeyDown(true);
		}

		if (distance < MaxRangeToAttack)
		{
			// Attack is a single-frame press; the key is released on every other frame, in or out
			// of range.
			if (Time.time > _nextAttack)
			{
				_firstPersonMover.SetAttackKeyDown(true);
				_nextAttack = Time.time + WaitBetweenAttacks.GetRandomValue();
				// The mid-air jump deadline is also set here, and the next ground jump overwrites
				// it.
				_nextKickAttempt = Time.time + WaitBetweenAttacks.GetRandomValue();
			}
			else
			{
				_firstPersonMover.SetAttackKeyDown(false);
			}
		}
		else
		{
			_firstPersonMover.SetAttackKeyDown(false);
		}

		// Without leg damage it jumps when its deadline passes and, while airborne, presses jump
		// again every JumpKickFrequency.
		if (!_firstPersonMover.HasLegDamage())
		{
			if (!_firstPersonMover.IsJumping())
			{
				if (Time.time > _nextJump)
				{
					_firstPersonMover.SetJumpKeyDown(true);
					_nextJump = Time.time + WaitBetweenJumps.GetRandomValue();
					_nextKickAttempt = Time.time + JumpKickFrequency.GetRandomValue();
				}
			}
			else if (Time.time > _nextKickAttempt)
			{
				_firstPersonMover.SetJumpKeyDown(true);
				_nextKickAttempt = Time.time + JumpKickFrequency.GetRandomValue();
			}
		}
	}
}
