/*
 * Drives a MortarWalker through its Character input: it turns the body toward the player, strafes,
 * and keeps a random target distance. Firing runs in cycles: from _nextStartAim until _nextAttack
 * it rotates the head and sets the launch speed from a ballistic solution, and when _nextAttack
 * passes it presses attack and schedules the next cycle. With predictive aiming, the aim point
 * leads the player by the estimated velocity times a flight time derived from the horizontal
 * launch speed. OnEnable seeds all deadlines and must precede Update.
 */
using UnityEngine;

public class AIMortarWalkerController:AIController
{
	public float HorzinotalCursorMovementPerRelativeRotation;
	public MinMaxRange WaitBetweenAttacks;
	public MinMaxRange AimTimeBeforeAttack;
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

	private Character _character;
	private MortarWalker _mortarWalker;
	private Transform _playerTransform;
	private float _nextAttack;
	private float _nextStartAim;
	private Vector3 _aimOffset;

	private float _lastAimTime;
	private Vector3 _lastPlayerPosition;
	private Vector3 _estimatedPlayerVelocity;
	private Vector3 _randomAimErrorAppliedToThisAim;

	private float _startStrafe;
	private float _endStrafe;
	private bool _strafeRight;

	private float _targetDistanceToPlayer;
	private float _timeToPickNewTargetDistance;

	void OnEnable()
	{
		_character = GetComponent<Character>();
		_mortarWalker = GetComponent<MortarWalker>();
		_nextAttack = Time.time + WaitBetweenAttacks.GetRandomValue();
		// Example: a wait of 4 and an aim time of 1.5 at t = 0 → aiming from 2.5 to 4. An aim time
		// longer than the wait starts aiming immediately.
		_nextStartAim = _nextAttack - AimTimeBeforeAttack.GetRandomValue();

		_aimOffset = Vector3.zero;
		_estimatedPlayerVelocity = Vector3.zero;
		_lastAimTime = Time.time;
		Transform playerTransform = Singleton<CharacterTracker>.Instance.GetPlayerTransform();
		_lastPlayerPosition = playerTransform != null ? playerTransform.position : Vector3.zero;
		_randomAimErrorAppliedToThisAim = new Vector3(Random.Range(-RandomAimError.x, RandomAimError.x), Random.Range(-RandomAimError.y, RandomAimError.y), Random.Range(-RandomAimError.z, RandomAimError.z));

		scheduleNextStrafe();
		_targetDistanceToPlayer = TargetDistanceToPlayer.GetRandomValue();
		_timeToPickNewTargetDistance = Time.time + TimeToStayAtTargetDistance.GetRandomValue();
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
			// With no player, the attack key is released before returning.
			_character.SetAttackKeyDown(false);
			return;
		}

		// _aimOffset is only ever assigned zero in this class, so this is the raw vector to the
		// player.
		Vector3 playerPositionDiff = _playerTransform.position + _aimOffset - transform.position;
		float distance = playerPositionDiff.magnitude;
		float yRotation = WorldQueries.GetRotationYFromDirection(playerPositionDiff);
		float deltaAngle = Mathf.DeltaAngle(transform.eulerAngles.y, yRotation);
		_character.SetHorizontalCursorMovement(deltaAngle * HorzinotalCursorMovementPerRelativeRotation);

		if (AllowStrafing && Time.time > _startStrafe)
		{
			if (_strafeRight)
			{
				_character.SetRightKeyDown(true);
			}
			else
			{
				_character.SetLeftKeyDown(true);
			}
			if (Time.time > _endStrafe)
			{
				scheduleNextStrafe();
			}
		}

		if (AllowMovingTowardsPlayer)
		{
			if (distance > _targetDistanceToPlayer + TargetDistanceBuffer)
			{
				_character.SetUpKeyDown(true);
			}
			else if (distance < _targetDistanceToPlayer - TargetDistanceBuffer && Time.time > _endStrafe)
			{
				// Backing away waits until the current strafe window has ended; unlike the bow
				// controller, the target distance is re-rolled regardless of weapon.
				_character.SetDownKeyDown(true);
			}

			if (Time.time > _timeToPickNewTargetDistance)
			{
				_targetDistanceToPlayer = TargetDistanceToPlayer.GetRandomValue();
				_timeToPickNewTargetDistance = Time.time + TimeToStayAtTargetDistance.GetRandomValue();
			}
		}

		// Same velocity sample as the bow controller: (displacement + per-shot error) divided by
		// the elapsed time.
		if (UsePredictiveAiming && Time.time > _lastAimTime + WaitBetweenAimMeasurements)
		{
			float timeDelta = (Time.time - _lastAimTime);
			Vector3 distanceDiff = _playerTransform.position - _lastPlayerPosition;
			distanceDiff += _randomAimErrorAppliedToThisAim;
			_estimatedPlayerVelocity = distanceDiff / timeDelta;
			_lastPlayerPosition = _playerTransform.position;
			_lastAimTime = Time.time;
		}

		// Three phases: before _nextStartAim the attack key is released, during aiming the head
		// and launch speed are updated, and once _nextAttack passes it fires.
		if (Time.time > _nextStartAim)
		{
			if (Time.time < _nextAttack)
			{
				if (UsePredictiveAiming)
				{
					float horizontalVelocity = getFireVelocityHorizontal(playerPositionDiff);

					// use the horizontal fire velocity to roughly estimate the flight time.
					float p = distance / horizontalVelocity;
					playerPositionDiff += _estimatedPlayerVelocity * p;
					distance = playerPositionDiff.magnitude;
					float currentYRotation = WorldQueries.GetRotationYFromDirection(transform.forward);
					yRotation = WorldQueries.GetRotationYFromDirection(playerPositionDiff);
					// The yaw error to the led point is taken from transform.forward and passed to
					// RotateHeadTowards in place of the body error.
					deltaAngle = Mathf.DeltaAngle(currentYRotation, yRotation);
				}

				_mortarWalker.RotateHeadTowards(deltaAngle);
				_mortarWalker.SetProjectileVelocity(getFireVelocity(playerPositionDiff));
			}
			else
			{
				_character.SetAttackKeyDown(true);
				_nextAttack = Time.time + WaitBetweenAttacks.GetRandomValue();
				// The next aim phase starts at least 0.5 s from now, even if the random aim time
				// would start it earlier.
				_nextStartAim = Mathf.Max(_nextAttack - AimTimeBeforeAttack.GetRandomValue(), Time.time + 0.5f);
				_randomAimErrorAppliedToThisAim = new Vector3(Random.Range(-RandomAimError.x, RandomAimError.x), Random.Range(-RandomAimError.y, RandomAimError.y), Random.Range(-RandomAimError.z, RandomAimError.z));
			}
		}
		else
		{
			_character.SetAttackKeyDown(false);
		}
	}

	/// <summary>
	/// Solves v = sqrt(g·a² / (2·cos²θ·h)) for the fire direction's elevation θ, where a is the
	/// horizontal distance from the fire position and h = |a·tanθ − height difference|. Example: a
	/// = 10, level target, θ = 45° → h = 10 and sqrt(9.81·0.5·100/10) / 0.707 ≈ 9.9.
	/// </summary>
	private float getFireVelocity(Vector3 playerPositionDiff)
	{
		Vector3 p2 = (transform.position + playerPositionDiff) - _mortarWalker.GetFirePosition();
		// calculating xz distance as the straight line between start xy (0,0) to ball xy position (a, b)
		float a = Mathf.Sqrt(p2.x * p2.x + p2.z * p2.z);
		Vector3 v = _mortarWalker.GetFireDirection();
		// calculating the angle theta using tan = opp / adj
		// this gives us the upward angle to apply to mortar shots
		Vector3 projectedDirection = new Vector3(v.x, 0, v.z);
		float mag = projectedDirection.magnitude;
		float b2 = v.y;
		float theta = Mathf.Atan2(b2, mag);

		// re-express h using the whole height or difference between cannon height and target height
		float h = Mathf.Abs(a * Mathf.Tan(theta) - p2.y);
		// Floors a zero height term and a zero cosine at 0.01, so neither division is by zero.
		if (h == 0)
		{
			h = 0.01f;
		}
		// denominator = 2 * cos^2(theta) * (a * tan(theta) - b)
		// assume: (a * tan(theta) - b) = h
		// denominator = 2 * cos^2(theta) * h
		float cosine = Mathf.Abs(Mathf.Cos(theta));
		if (cosine == 0)
		{
			cosine = 0.01f;
		}
		// velocity = sqrt((g * a^2)/ (2 * cos^2(theta) * (a * tan(theta) - b)))
		return Mathf.Sqrt((Physics.gravity.magnitude * 0.5f * a * a) / h) / cosine;
	}

	/// <summary>
	/// The horizontal part of the launch speed, v·|cosθ|. Example: 9.9 at 45° → about 7.0.
	/// </summary>
	private float getFireVelocityHorizontal(Vector3 playerPositionDiff)
	{
		Vector3 v = _mortarWalker.GetFireDirection();
		Vector3 projectedDirection = new Vector3(v.x, 0, v.z);
		float b2 = v.y;
		float theta = Mathf.Atan2(b2, projectedDirection.magnitude);
		float velocity = getFireVelocity(playerPositionDiff);
		return velocity * Mathf.Abs(Mathf.Cos(theta));
	}
}
