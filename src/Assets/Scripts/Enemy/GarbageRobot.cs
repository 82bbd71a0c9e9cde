/*
 * Flying character that moves to positions and carries garbage. A controller sets a target through
 * SetTargetMovePosition, and FixedUpdate steps toward it and runs a one-shot arrival callback.
 * Each attack press in Update either picks up nearby unclaimed garbage or drops everything it
 * carries. Carried pieces are reparented to the robot and pulled toward GarbageAttachPoint every
 * frame. On death they are released as ready to collect and GarbageManager is notified. Input
 * flags are cleared at the end of each Update, so an input counts only for the frame it arrives.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 618

public class GarbageRobot : Character
{
    public float CursorRotationSpeedHorizontal;
    public float CursorRotationSpeedVertical;
    public Transform GarbageAttachPoint;
    public ParticleSystem CollectParticleSystem;
    public float RadiusToPickUpGarbage;
    public int MaxPiecesToPickUp;
    public float MoveStopDistance;
    public Rotator PropellerRotator;

    private Vector3 _positionLastFrame;
    private List<GarbageTarget> _attachedGarbagePieces;
    private bool _isMoving;
    private Vector3 _targetMovePosition;
    private Action _moveArrivedCallback;
    private WorldAudioSource _helicopterAudio;

    protected override void Awake()
    {
        base.Awake();

        _attachedGarbagePieces = new List<GarbageTarget>();
        // The attach point object is hidden; only its position is used.
        GarbageAttachPoint.gameObject.SetActive(false);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (_helicopterAudio != null)
        {
            _helicopterAudio.StopPlaying();
            _helicopterAudio = null;
        }
    }

    /// <summary>
    /// On death the propeller's rotator component is removed so it stops spinning. Then carried
    /// garbage is released, the audio is stopped and the manager is told.
    /// </summary>
    protected override void onDeath(Character killer)
    {
        base.onDeath(killer);

        if (PropellerRotator != null)
        {
            Destroy(PropellerRotator);
            PropellerRotator = null;
        }

        dropAllGarbage(GarbageState.ReadyToCollect);

        if (_helicopterAudio != null)
        {
            _helicopterAudio.StopPlaying();
            _helicopterAudio = null;
        }

        Singleton<GarbageManager>.Instance.OnRobotKilled();
    }

    public override void OnBodyPartsDamaged(MechBodyPart damagedBodyPart, List<MechBodyPart> disconnectedBodyParts, Vector3 impactDirection, int attackID, bool knockbackOnImpact, Character damageOrigin)
    {
        base.OnBodyPartsDamaged(damagedBodyPart, disconnectedBodyParts, impactDirection, attackID, knockbackOnImpact, damageOrigin);

        // Any disconnected part that is not a torso marks the robot dead. Otherwise it survives
        // the hit and plays its damage speech.
        for (int i = 0; i < disconnectedBodyParts.Count; i++)
        {
            if (disconnectedBodyParts[i].PartType != MechBodyPartType.Torso)
            {
                _isAlive = false;
            }
        }

        if (!IsAlive())
        {
            onDeath(damageOrigin);
        }
        else
        {
            GetComponent<EnemySpeaker>().PlaySpeech("GarbageRobotDamage");
        }
    }

    /// <summary>
    /// Replaces any earlier target and callback; a replaced callback is dropped without running.
    /// </summary>
    public void SetTargetMovePosition(Vector3 targetPosition, Action arrivedCallback)
    {
        _targetMovePosition = targetPosition;
        _moveArrivedCallback = arrivedCallback;
        _isMoving = true;
    }

    protected override void Update()
    {
        base.Update();

        if (!IsAlive())
        {
            return;
        }

        // Pieces destroyed elsewhere compare equal to null in Unity, so pruning them keeps the
        // count and the MoveTowards calls valid.
        _attachedGarbagePieces.RemoveAll(garbagePiece => garbagePiece == null);

        if (_attackKeyDown)
        {
            _attackKeyDown = false;

            // An empty-handed press picks up and a press while carrying drops. Candidates are
            // unclaimed pieces within RadiusToPickUpGarbage of the attach point. The AI
            // controller's chosen target is put first so the cap never excludes it. For example,
            // with three candidates and MaxPiecesToPickUp 2, only the first two are taken.
            if (_attachedGarbagePieces.Count == 0)
            {
                List<GarbageTarget> pickupCandidates = Singleton<GarbageManager>.Instance.GetUnclaimedGarbageAround(GarbageAttachPoint.position, RadiusToPickUpGarbage);

                var botController = GetComponent<AIGarbageRobotController>();

                if(botController != null)
                {
                    var target = botController.GetGarbageTarget();

                    if(target != null)
                    {
                        pickupCandidates.Insert(0, target);
                    }
                }

                for (int i = 0; i < MaxPiecesToPickUp && i < pickupCandidates.Count; i++)
                {
                    _attachedGarbagePieces.Add(pickupCandidates[i]);
                    pickupCandidates[i].transform.SetParent(transform, true);
                    pickupCandidates[i].SetCarrier(this);
                }

                GetComponent<EnemySpeaker>().PlaySpeechIfGoodTime("GarbageRobotCollect");
            }
            else
            {
                dropAllGarbage(GarbageState.InGarbageShute);
            }

            // The particles follow what is carried after the press, so a pickup press that finds
            // nothing stops them.
            if (HasGarbageAttached())
            {
                CollectParticleSystem.Play();
            }
            else
            {
                CollectParticleSystem.Stop();
            }
        }

        for (int i = 0; i < _attachedGarbagePieces.Count; i++)
        {
            _attachedGarbagePieces[i].MoveTowards(GarbageAttachPoint.position);
        }

        _downKeyDown = false;
        _upKeyDown = false;
        _leftKeyDown = false;
        _rightKeyDown = false;
        _jumpKeyDown = false;
        _verticalCursorMovement = 0;
        _horizontalCursorMovement = 0;
    }

    /// <summary>
    /// Inside FixedUpdate, Time.deltaTime gives the fixed step. For example, MaxSpeed 4 with a 0.02
    /// s step moves 0.08 units per step, clamped so it never overshoots the target. Arrival means
    /// coming within MoveStopDistance. The callback is cleared after it runs so it fires once.
    /// </summary>
    private void FixedUpdate()
    {
        if (!IsAlive())
        {
            return;
        }

        if (_isMoving)
        {
            Vector3 directionToTarget = _targetMovePosition - transform.position;

            if (directionToTarget.magnitude > MoveStopDistance)
            {
                float movementAmount = MaxSpeed * Time.deltaTime;

                if(movementAmount > directionToTarget.magnitude)
                {
                    movementAmount = directionToTarget.magnitude;
                }

                transform.position += directionToTarget.normalized * movementAmount;

                float yRotation = WorldQueries.GetRotationYFromDirection(directionToTarget);
                transform.eulerAngles = new Vector3(0, yRotation, 0);
            }
            else
            {
                _isMoving = false;

                if (_moveArrivedCallback != null)
                {
                    _moveArrivedCallback();
                    _moveArrivedCallback = null;
                }
            }
        }
    }

    /// <summary>
    /// Each piece takes the new state and goes back under the garbage world root at its current
    /// world position with no carrier, and then the list is emptied.
    /// </summary>
    private void dropAllGarbage(GarbageState newState)
    {
        for (int i = 0; i < _attachedGarbagePieces.Count; i++)
        {
            _attachedGarbagePieces[i].State = newState;
            _attachedGarbagePieces[i].transform.SetParent(Singleton<GarbageWorldRoot>.Instance.transform, true);
            _attachedGarbagePieces[i].SetCarrier(null);
        }

        _attachedGarbagePieces.Clear();
    }

    public bool HasGarbageAttached()
    {
        return _attachedGarbagePieces.Count > 0;
    }
}
