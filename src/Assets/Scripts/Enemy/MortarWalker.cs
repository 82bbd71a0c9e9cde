/*
 * Walking mortar character driven by per-frame input flags. Update turns them into movement,
 * leg-tilt compensation, timed body turns and firing bursts. RotateHeadTowards steers the head,
 * and the head eases back toward zero every frame. Once the head is more than 10 degrees off to
 * the side, the body turns to catch up. Firing starts a coroutine that launches NumProjectiles
 * shells at rising speed, using the value last given to SetProjectileVelocity. Losing the power
 * crystal triggers its ExplodeWhenCut.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 618

public class MortarWalker : Character
{
    public float CursorRotationSpeedHorizontal;
    public Transform[] LegRotatorsR;
    public Transform[] LegRotatorsL;
    public Transform Head;
    public Transform ProjectileSpawnPoint;
    public float HeadRotationSpeed;
    public float HeadRotationRestoreSpeed;
    public ParticleSystem FireVFX;
    public float MaxLegTiltAdjustment;
    public float LegAdjustmentPerBodyTilt;
    public float TimeBetweenRotations;
    public float TimeToRotate;
    public int NumProjectiles = 1;
    public float WaitBetweenProjectiles;
    public float VelocityOffset;

    private Animator _animator;
    private float _relativeHeadRotationY;
    private float _relativeHeadRotationX;
    private float _projectileVelocity;
    private float _lastRotationTime;
    private float _rotationSpeed;

    protected override void Awake()
    {
        base.Awake();

        _animator = GetComponent<Animator>();
    }

    protected override void Update()
    {
        base.Update();

        if (!IsAlive())
        {
            return;
        }

        bool moving = false;
        Vector3 movementDirection = Vector3.zero;

        // On each axis one direction wins, with up and right taking priority. The combined vector
        // is not normalized, so a diagonal has length about 1.41.
        if (_upKeyDown)
        {
            movementDirection += transform.forward;
            moving = true;
        }
        else if (_downKeyDown)
        {
            movementDirection -= transform.forward;
            moving = true;
        }

        if (_rightKeyDown)
        {
            movementDirection += transform.right;
            moving = true;
        }
        else if (_leftKeyDown)
        {
            movementDirection -= transform.right;
            moving = true;
        }

        // Each attack frame starts a new coroutine, so a burst started before the previous one
        // ends runs alongside it.
        if (_attackKeyDown)
        {
            StartCoroutine(fireProjectiles());
            FireVFX.Play();
            _animator.Play("Fire", 0, 0);
            Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.MortarFire, ProjectileSpawnPoint);
        }

        // Tilt is the larger magnitude of pitch and roll, with DeltaAngle mapping 350 to -10. The
        // legs on each side splay in opposite directions by a capped amount. For example, a tilt
        // of 10 at 0.5 per degree gives 5, which is capped to 3 if MaxLegTiltAdjustment is 3.
        float tilt = Mathf.Max(Mathf.Abs(Mathf.DeltaAngle(0, transform.eulerAngles.x)), Mathf.Abs(Mathf.DeltaAngle(0, transform.eulerAngles.z)));
        float legTiltAdjustment = Mathf.Min(MaxLegTiltAdjustment, tilt * LegAdjustmentPerBodyTilt);

        for (int i = 0; i < LegRotatorsL.Length; i++)
        {
            LegRotatorsL[i].localEulerAngles = new Vector3(0, 0, -legTiltAdjustment);
        }

        for (int i = 0; i < LegRotatorsR.Length; i++)
        {
            LegRotatorsR[i].localEulerAngles = new Vector3(0, 0, legTiltAdjustment);
        }

        // A body turn starts once the head is more than 10 degrees off and TimeBetweenRotations
        // has passed. The speed is set to cover the whole current offset in TimeToRotate, for
        // example 30 degrees over 0.5 s gives 60 degrees per second.
        if (Mathf.Abs(_relativeHeadRotationY) > 10 && Time.time > _lastRotationTime + TimeBetweenRotations)
        {
            _lastRotationTime = Time.time;
            _rotationSpeed = _relativeHeadRotationY / TimeToRotate;

            _animator.Play("RotateRight", 0, 0);
        }

        // The strict comparison skips rotation on the frame a turn starts. During the turn window,
        // movement input is ignored.
        if (Time.time > _lastRotationTime && Time.time < _lastRotationTime + TimeToRotate)
        {
            transform.localEulerAngles += new Vector3(0, _rotationSpeed * Time.deltaTime, 0);
        }
        else if (moving)
        {
            transform.position += MaxSpeed * movementDirection * Time.deltaTime;
        }

        _animator.SetBool("IsMoving", moving);
        // The head cancels the body's pitch and roll so it stays level, then adds its own pitch
        // offset and yaw relative to the body.
        Head.localEulerAngles = new Vector3(-transform.localEulerAngles.x + _relativeHeadRotationX, _relativeHeadRotationY, -transform.localEulerAngles.z);
        // Exponential decay: with HeadRotationRestoreSpeed 2 at 60 fps, each frame keeps about
        // 96.7 percent of the offset.
        float restoreAmount = Time.deltaTime * HeadRotationRestoreSpeed;
        _relativeHeadRotationY *= (1 - restoreAmount);
        _relativeHeadRotationX *= (1 - restoreAmount);

        _downKeyDown = false;
        _upKeyDown = false;
        _leftKeyDown = false;
        _rightKeyDown = false;
        _jumpKeyDown = false;
        _verticalCursorMovement = 0;
        _horizontalCursorMovement = 0;
        _attackKeyDown = false;
    }

    /// <summary>
    /// Direction and speed are captured when the burst starts, so later aiming does not change the
    /// remaining shells. Shell i is scaled by VelocityOffset + (i+1)/N; with N 3 and an offset of
    /// 0.5 that gives 0.83, 1.17 and 1.5.
    /// </summary>
    private IEnumerator fireProjectiles()
    {
        Vector3 fireVector = GetFireDirection() * _projectileVelocity;

        for(int i = 0; i < NumProjectiles; i++)
        {
            createProjectile(fireVector * (VelocityOffset + (float)(i + 1) / (float)NumProjectiles));
            yield return new WaitForSeconds(WaitBetweenProjectiles);
        }
    }

    private void createProjectile(Vector3 fireVector)
    {
        // Shells still due after death are skipped.
        if(!IsAlive())
        {
            return;
        }

        var projectile = Singleton<ProjectileManager>.Instance.CreateMortarProjectile(this);
        projectile.transform.position = ProjectileSpawnPoint.position;
        projectile.transform.eulerAngles = ProjectileSpawnPoint.eulerAngles;
        projectile.GetComponent<Rigidbody>().velocity = fireVector;
    }

    public Vector3 GetFireDirection()
    {
        return ProjectileSpawnPoint.up;
    }

    public Vector3 GetFirePosition()
    {
        return ProjectileSpawnPoint.position;
    }

    public void SetProjectileVelocity(float value)
    {
        _projectileVelocity = value;
    }

    protected override void onDeath(Character killer)
    {
        base.onDeath(killer);

        _animator.enabled = false;
    }

    /// <summary>
    /// Blends the yaw toward the target and the pitch toward 45 degrees by the fraction deltaTime ×
    /// HeadRotationSpeed, for example 5 percent per call at speed 3 and 60 fps. When it is called
    /// every frame, the decay in Update pulls against it, so the head settles short of the target.
    /// </summary>
    public void RotateHeadTowards(float relativeRotationY)
    {
        float proportionAmount = Time.deltaTime * HeadRotationSpeed;
        _relativeHeadRotationY = (_relativeHeadRotationY * (1 - proportionAmount)) + (proportionAmount * relativeRotationY);
        _relativeHeadRotationX = (_relativeHeadRotationX * (1 - proportionAmount)) + (proportionAmount * 45);
    }

    /// <summary>
    /// Only the first disconnected power crystal is handled. Exploding it may kill the walker,
    /// depending on that part's OthersRequiredToKill.
    /// </summary>
    public override void OnBodyPartsDamaged(MechBodyPart damagedBodyPart, List<MechBodyPart> disconnectedBodyParts, Vector3 impactDirection, int attackID, bool knockbackOnImpact, Character damageOrigin)
    {
        base.OnBodyPartsDamaged(damagedBodyPart, disconnectedBodyParts, impactDirection, attackID, knockbackOnImpact, damageOrigin);

        for (int i = 0; i < disconnectedBodyParts.Count; i++)
        {
            if (disconnectedBodyParts[i].PartType == MechBodyPartType.PowerCrystal)
            {
                var explodeWhenCut = disconnectedBodyParts[i].GetComponent<ExplodeWhenCut>();

                if (explodeWhenCut != null)
                {
                    explodeWhenCut.Explode(attackID, impactDirection, damageOrigin);
                }

                break;
            }
        }
    }
}
