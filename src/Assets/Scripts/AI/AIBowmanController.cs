/*
 * Drives a FirstPersonMover with simulated player inputs to fight the tracked player with a bow,
 * and optionally with swords at close range. Each frame it aims at the player's position plus a
 * height offset, optionally leading the target with a velocity estimated from sampled positions,
 * and steers with cursor movement proportional to the angle error. Absolute Time.time deadlines,
 * re-rolled from the MinMaxRange fields, schedule attack press and release, jumps, mid-air jump
 * presses, jetpack taps and strafe windows. OnEnable must run before Update, because it caches the
 * mover and seeds every deadline.
 */
using UnityEngine;

public class AIBowmanController:AIController
{
	public float MaxRangeToAttack = 5f;
	public float HorzinotalCursorMovementPerRelativeRotation;
	public float VerticalCursorMovementPerRelativeRotation;
	public MinMaxRange WaitBetweenAttacks;
	public MinMaxRange WaitBetweenJumps;
	public MinMaxRange JumpKickFrequency;

	public MinMaxRange AttackDuration;
	public MinMaxRange AimHeightRange;
	public Vector3 RandomAimError;
	public bool UsePredictiveAiming;
	public float WaitBetweenAimMeasurements;

	public MinMaxRange StrafeDuration;
	public MinMaxRange WaitbetweenStrafes;

	public bool AllowStrafing;
	public bool AllowMovingTowardsPlayer;
	public MinMaxRange TargetDistanceToPlayer;
	public MinMaxRange TimeToStayAtTargetDistance;
	public float TargetDistanceBuffer = 1f;

	public bool AllowSwitchingWeapons;
	public float RangeToSwitchToSwords;
	public float RangeToSwitchToBow;
	public float RunForwardUntilSwordDistance;

	/// <summary>
	/// A negative value turns off the facing check before an arrow is released; otherwise the
	/// horizontal angle error must be under this many degrees.
	/// </summary>
	public float MaxAngleToFire = -1f;

	public MinMaxRange WaitbetweenJetpacks;

	private FirstPersonMover _firstPersonMover;
	private Transform _playerTransform;
	private float _nextAttack;
	/// <summary>
	/// Time at which a held attack is released; -1 means no release is pending.
	/// </summary>
	private float _nextAttackKeyUp;
	private float _nextJump;
	private float _nextKickAttempt;
	private float _nextJetpack;
	private Vector3 _aimOffset;

	private float _lastAimTime;
	private Vector3 _lastPlayerPosition;
	private Vector3 _estimatedPlayerVelocity;
	/// <summary>
	/// Per-shot error added to the sampled displacement, so it also skews the velocity estimate; it
	/// is re-rolled on every attack.
	/// </summary>
	private Vector3 _randomAimErrorAppliedToThisAim;

	private float _startStrafe;
	private float _endStrafe;
	private bool _strafeRight;

	private float _targetDistanceToPlayer;
	private float _timeToPickNewTargetDistance;

	void OnDisable()
	{
		// Whenever this controller is disabled, for example by AIManager.DeactivateEnemyAI, the
		// mover is put back on the bow.
		_firstPersonMover.SetEquippedWeaponType(WeaponType.Bow);
	}

	void OnEnable()
	{
		_firstPersonMover = GetComponent<FirstPersonMover>();
		_nextAttack = Time.time + WaitBetweenAttacks.GetRandomValue();
		_nextAttackKeyUp = -1;
		_nextJump = Time.time + WaitBetweenJumps.GetRandomValue();

		_aimOffset = Vector3.zero;
		_aimOffset.y = AimHeightRange.GetRandomValue();
		_estimatedPlayerVelocity = Vector3.zero;
		_lastAimTime = Time.time;
		Transform playerTransform = Singleton<CharacterTracker>.Instance.GetPlayerTransform();
		_lastPlayerPosition = playerTransform != null ? playerTransform.position : Vector3.zero;
		// Each component is drawn uniformly from minus to plus the matching RandomAimError
		// component.
		_randomAimErrorAppliedToThisAim = new Vector3(Random.Range(-RandomAimError.x, RandomAimError.x), Random.Range(-RandomAimError.y, RandomAimError.y), Random.Range(-RandomAimError.z, RandomAimError.z));

		scheduleNextStrafe();
		_targetDistanceToPlayer = TargetDistanceToPlayer.GetRandomValue();
		_timeToPickNewTargetDistance = Time.time + TimeToStayAtTargetDistance.GetRandomValue();

		_nextJetpack = Time.time + WaitbetweenJetpacks.GetRandomValue();
	}

	/// <summary>
	/// Opens the next strafe window: it starts after a random wait, lasts StrafeDuration, and picks
	/// its side with a coin flip, since Random.Range(0, 2) returns 0 or 1.
	/// </summary>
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

		// While fallen, one random direction key (0 to 3) is pressed each frame, and aiming,
		// moving and attacking are skipped.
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

		// Velocity is sampled at most every WaitBetweenAimMeasurements. Example: the player moves
		// 2 units in 0.5 s with an error of 0.5 → (2 + 0.5) / 0.5 = 5 units/s.
		if (UsePredictiveAiming && Time.time > _lastAimTime + WaitBetweenAimMeasurements)
		{
			float timeDelta = (Time.time - _lastAimTime);
			Vector3 distanceDiff = _playerTransform.position - _lastPlayerPosition;
			distanceDiff += _randomAimErrorAppliedToThisAim;
			_estimatedPlayerVelocity = distanceDiff / timeDelta;
			_lastPlayerPosition = _playerTransform.position;
			_lastAimTime = Time.time;
		}

		Vector3 playerPositionDiff = _playerTransform.position + _aimOffset - transform.position;
		float distance = playerPositionDiff.magnitude;

		if (UsePredictiveAiming)
		{
			// p approximates arrow flight time. Example: 20 units at 40 units/s → 0.5 s; at 4
			// units/s the aim point leads by 2 units. The recomputed distance then drives weapon
			// switching, movement and the attack range.
			float p = distance / Singleton<ProjectileManager>.Instance.GetArrowVelocity();
			playerPositionDiff += _estimatedPlayerVelocity * p;
			distance = playerPositionDiff.magnitude;
		}

		if (AllowSwitchingWeapons)
		{
			if (distance < RangeToSwitchToSwords)
			{
				if (_firstPersonMover.GetEquippedWeaponType() != WeaponType.Sword)
				{
					_firstPersonMover.SetEquippedWeaponType(WeaponType.Sword);
					_targetDistanceToPlayer = RunForwardUntilSwordDistance;
				}
			}
			else if (distance > RangeToSwitchToBow && _firstPersonMover.GetEquippedWeaponType() != WeaponType.Bow)
			{
				_firstPersonMover.SetEquippedWeaponType(WeaponType.Bow);
			}
		}

		// The jetpack key is down for only the one frame in which its deadline passes.
		if (Time.time > _nextJetpack)
		{
			_firstPersonMover.SetJetPackKeyDown(true);
			_nextJetpack = Time.time + WaitbetweenJetpacks.GetRandomValue();
		}
		else
		{
			_firstPersonMover.SetJetPackKeyDown(false);
		}

		float yRotation = WorldQueries.GetRotationYFromDirection(playerPositionDiff);
		// Mathf.DeltaAngle gives the signed shortest difference. Example: facing 350 and target 10
		// → 20 degrees, times the factor. Horizontal steering is skipped while the jetpack is
		// engaged.
		float deltaAngle = Mathf.DeltaAngle(transform.eulerAngles.y, yRotation);

		if ((!_firstPersonMover.IsJetpackEngaged() && !Singleton<TimeManager>.Instance.IsGamePaused()))
		{
			_firstPersonMover.SetHorizontalCursorMovement(deltaAngle * HorzinotalCursorMovementPerRelativeRotation);
		}

		float xRotation = WorldQueries.GetRotationXFromDirection(playerPositionDiff);
		// Pitch error is measured from the mover's tilt, not from the transform's rotation.
		float deltaTiltAngle = Mathf.DeltaAngle(_firstPersonMover.GetTilt(), xRotation);
		_firstPersonMover.SetVerticalCursorMovement(deltaTiltAngle * VerticalCursorMovementPerRelativeRotation);

		// The strafe key is held each frame from _startStrafe until _endStrafe has passed, and
		// then the next window is scheduled.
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

		if (AllowMovingTowardsPlayer)
		{
			// Dead band around the target distance. Example: target 10 and buffer 1 → forward
			// beyond 11, back under 9, idle in between; backing up waits until the current strafe
			// window has ended.
			if (distance > _targetDistanceToPlayer + TargetDistanceBuffer)
			{
				_firstPersonMover.SetUpKeyDown(true);
			}
			else if (distance < _targetDistanceToPlayer - TargetDistanceBuffer && Time.time > _endStrafe)
			{
				_firstPersonMover.SetDownKeyDown(true);
			}

			if (Time.time > _timeToPickNewTargetDistance && _firstPersonMover.GetEquippedWeaponType() == WeaponType.Bow)
			{
				_targetDistanceToPlayer = TargetDistanceToPlayer.GetRandomValue();
				_timeToPickNewTargetDistance = Time.time + TimeToStayAtTargetDistance.GetRandomValue();
			}
		}

		// Attack handling runs only within MaxRangeToAttack.
		if (distance < MaxRangeToAttack)
		{
			if (Time.time > _nextAttack)
			{
				_firstPersonMover.SetAttackKeyDown(true);
				_nextAttack = Time.time + WaitBetweenAttacks.GetRandomValue();
				_nextKickAttempt = Time.time + WaitBetweenAttacks.GetRandomValue();

				// The key is held for AttackDuration and the next press comes at least 0.2 s after
				// the release time. Example: attack wait 0.5 and hold 1.0 at t = 10 → release at
				// 11 and next press no earlier than 11.2.
				_nextAttackKeyUp = Time.time + AttackDuration.GetRandomValue();
				_nextAttack = Mathf.Max(_nextAttack, _nextAttackKeyUp + 0.2f);
				_aimOffset.y = AimHeightRange.GetRandomValue();
				_randomAimErrorAppliedToThisAim = new Vector3(Random.Range(-RandomAimError.x, RandomAimError.x), Random.Range(-RandomAimError.y, RandomAimError.y), Random.Range(-RandomAimError.z, RandomAimError.z));
			}
			else
			{
				_firstPersonMover.SetAttackKeyDown(false);
				if (_nextAttackKeyUp > 0 && Time.time > _nextAttackKeyUp)
				{
					// If the facing check fails, the key stays held and the release is retried on
					// later frames.
					if (MaxAngleToFire < 0 || Mathf.Abs(deltaAngle) < MaxAngleToFire)
					{
						_nextAttackKeyUp = -1;
						_firstPersonMover.SetAttackKeyUp(true);
					}
					else
					{
						_firstPersonMover.SetAttackKeyUp(false);
					}
				}
				else
				{
					_firstPersonMover.SetAttackKeyUp(false);
				}
			}
		}

		// Jumps only without leg damage: on the ground it jumps when its deadline passes, and in
		// the air it presses jump again every JumpKickFrequency.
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
