/*
 * Base for every fighter. It holds input flags that controllers write through setters, registers
 * with CharacterTracker on Start and unregisters on destroy. Kill turns the character into a loose
 * physics body once, reports the death, marks it for collection and tells any AI. Damage feedback
 * plays once per attack ID, and getRotationDiffFromMove gives the clamped leg turn toward the
 * movement direction. Subclasses extend the virtual Awake, Start, Update and onDeath hooks.
 */
using UnityEngine;
using System.Collections.Generic;

public class Character : MonoBehaviour
{
    public string CharacterName;
    public Sprite CharacterPortraitSprite;
    public bool IsPlayer;
    public bool IsNeutral;

    /// <summary>
    /// Awake reads this to put that many zero entries in _horizontalCursorMovements, so changing it
    /// later does not resize the list.
    /// </summary>
    public int NumFramesToSumCursorMovements;

    public float MaxSpeed;
    public float MaxLegsRotation;

    public string SpawnID;
    public int SpawnCost;

    protected bool _downKeyDown;
    protected bool _upKeyDown;
    protected bool _leftKeyDown;
    protected bool _rightKeyDown;
    protected float _horizontalCursorMovement;
    protected float _verticalCursorMovement;

    protected bool _jumpKeyDown;
    protected bool _attackKeyDown;
    protected bool _attackKeyUp;
    protected bool _attackKeyHeld;
    protected bool _secondAttackKeyDown;
    protected bool _secondAttackKeyUp;
    protected bool _secondAttackKeyHeld;
    protected bool _jetpackKeyDown;
    protected float _scrollWheelDelta;

    protected List<float> _horizontalCursorMovements;
    protected int _horizontalMeasurementIndex;
    protected bool _isAlive;                     // Once you're dead, you're dead.

    protected Vector3 _temporaryVelocity;
    protected float _distanceLeftToKnockBack;
    protected Dictionary<MechBodyPartType, bool> _damagedBodyParts;
    /// <summary>
    /// Attack IDs that have already triggered hit feedback; this class only ever adds entries.
    /// </summary>
    protected Dictionary<int, bool> _damagedByAttackIDs;

    protected Vector3 _spawnPosition;
    protected Character _killer;

    /// <summary>
    /// Subclasses that override Awake need to call it, or the list and dictionaries stay null and
    /// damage handling throws.
    /// </summary>
    protected virtual void Awake()
    {
        _isAlive = true;
        _horizontalCursorMovements = new List<float>();
        for (int i = 0; i < NumFramesToSumCursorMovements; i++)
        { 
            _horizontalCursorMovements.Add(0f);
        }
        _horizontalMeasurementIndex = 0;
        _damagedBodyParts = new Dictionary<MechBodyPartType, bool>();
        _damagedByAttackIDs = new Dictionary<int, bool>();
    }

    protected virtual void Start()
    { 
        // Subclasses can override this behavior
        Singleton<CharacterTracker>.Instance.TrackLivingCharacter(this);
    }

    protected virtual void OnDestroy()
    {
        Singleton<CharacterTracker>.Instance.OnCharacterDestroyed(this);
    }

    protected virtual void Update()
    {
        if (IsAlive() == false)
        {
            return;
        }
        // Subclasses can override this behavior
    }

    public bool IsAlive()
    {
        return _isAlive;
    }

    /// <summary>
    /// Guarded by _isAlive, so onDeath runs at most once even if several killers call Kill.
    /// </summary>
    public void Kill(Character killer)
    {
        if (IsAlive() == true)
        {
            _isAlive = false;
            onDeath(killer);
        }
    }

    protected virtual void onDeath(Character killer)
    {
        _killer = killer;
        // Requires a Rigidbody and a GarbageTarget on the same object; the AIController is
        // optional.
        GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
        GetComponent<Rigidbody>().useGravity = true;
        Singleton<CharacterTracker>.Instance.OnCharacterDied(this, killer);
        GetComponent<GarbageTarget>().State = GarbageState.ReadyToCollect;

        AIController ai = GetComponent<AIController>();
        if (ai != null)
        {
            ai.OnDeath();
        }
        // Subclasses can override this behavior
    }

    /// <summary>
    /// Returns the signed yaw in degrees that the legs turn from the body's facing, clamped to
    /// ±MaxLegsRotation. Forward, left or right movement takes precedence over moving back.
    /// Example: facing 0 and moving back with a direction at 200 gives a target of 380 and a delta
    /// of 20, so the legs turn 20. Without movement the result is 0.
    /// </summary>
    protected float getRotationDiffFromMove(bool movedThisFrame, bool isMovingBack, bool isMovingForward, bool isMovingLeft, bool isMovingRight, Vector3 moveDirection)
    {
        float rotationDiff = 0;
        
        if (movedThisFrame == true && (isMovingForward || isMovingLeft || isMovingRight))
        {
            float moveAngle = WorldQueries.GetRotationYFromDirection(moveDirection);
            rotationDiff = Mathf.DeltaAngle(transform.eulerAngles.y, moveAngle);
        }
        else if (movedThisFrame == true && isMovingBack) 
        {
            float moveAngle = WorldQueries.GetRotationYFromDirection(moveDirection) + 180f;
            rotationDiff = Mathf.DeltaAngle(transform.eulerAngles.y, moveAngle);
        }
        else
        {
            rotationDiff = 0;
        }

        if (rotationDiff > 180f)
        {
            rotationDiff -= 360f;
        }
        if (rotationDiff < -180f)
        {
            rotationDiff += 360f;
        }

        // Example: a delta of 100 with MaxLegsRotation 45 is clamped to 45.
        rotationDiff = Mathf.Min(MaxLegsRotation, rotationDiff);
        rotationDiff = Mathf.Max(-MaxLegsRotation, rotationDiff);
        return rotationDiff;
    }

    public virtual void OnBodyPartsDamaged(MechBodyPart damagedBodyPart, List<MechBodyPart> disconnectedBodyParts, Vector3 impactDirection, int attackID, bool knockbackOnImpact, Character damageOrigin)
    {
        if (IsAlive() == false)
        {
            return;
        }

        // One attack can hit several body parts, and the ID check limits it to one slowdown and
        // one shake. GetDistanceToPlayer returns -1 when there is no player, so the feedback also
        // plays in that case.
        if (_damagedByAttackIDs.ContainsKey(attackID) == false)
        {
            _damagedByAttackIDs[attackID] = true;
            if (IsPlayer || Singleton<CharacterTracker>.Instance.GetDistanceToPlayer(transform.position) < 20f)
            {
                Singleton<TimeManager>.Instance.SetTimeScaleForSeconds(0.7f, 0.3f);
                Singleton<CameraShaker>.Instance.ShakeCamera(0.15f, 0.3f);
            }
        }
    }

    /// <summary>
    /// Input is written from outside through these setters; ArenaCameraManager, for instance,
    /// presses jump and attack on an enemy this way.
    /// </summary>
    public void SetDownKeyDown(bool value)
    {
        _downKeyDown = value;
    }

    public void SetUpKeyDown(bool value)
    {
        _upKeyDown = value;
    }

    public void SetLeftKeyDown(bool value)
    {
        _leftKeyDown = value;
    }

    public void SetRightKeyDown(bool value)
    {
        _rightKeyDown = value;
    }

    public void SetJumpKeyDown(bool value)
    {
        _jumpKeyDown = value;
    }

    public void SetAttackKeyDown(bool value)
    {
        _attackKeyDown = value;
    }

    public void SetAttackKeyUp(bool value)
    {
        _attackKeyUp = value;
    }

    public void SetAttackKeyHeld(bool value)
    {
        _attackKeyHeld = value;
    }

    public void SetSecondAttackKeyDown(bool value)
    {
        _secondAttackKeyDown = value;
    }

    public void SetSecondAttackKeyUp(bool value)
    {
        _secondAttackKeyUp = value;
    }

    public void SetSecondAttackKeyHeld(bool value)
    {
        _secondAttackKeyHeld = value;
    }

    public void SetVerticalCursorMovement(float value)
    {
        _verticalCursorMovement = value;
    }

    public void SetHorizontalCursorMovement(float value)
    {
        _horizontalCursorMovement = value;
    }

    public void SetJetPackKeyDown(bool value)
    {
        _jetpackKeyDown = value;
    }

    public void SetScrollWheelDelta(float value)
    {
        _scrollWheelDelta = value;
    }

    public void SetSpawnPosition(Vector3 spawnPosition)
    {
        _spawnPosition = spawnPosition;
    }

    public Vector3 GetSpawnPosition()
    { 
        return _spawnPosition;
    }

    public Character GetKiller()
    {
        return _killer;
    }
}
