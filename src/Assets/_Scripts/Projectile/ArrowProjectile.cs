/*
 * A flying blade projectile that cuts through body parts via its BladeCutArea, which is enabled
 * while it flies and cleared when it becomes inactive. When seeking is turned on, each physics
 * step it looks for an enemy within 45 degrees and turns toward it at a fixed angular rate.
 */
using UnityEngine;

public class ArrowProjectile : Projectile
{
	public BladeCutArea BladeCutArea;
	public Transform BladeTransform;
	
	private bool _isSeekingTarget;
	private float _seekTargetSpeed;
	private Character _targetCharacter;
	private float _timeToTryToFindNextTarget;
	
	public override void SetInactive()
	{
		base.SetInactive();
		
		BladeCutArea.SetSwordCuttingEnabled(false);
		
		_targetCharacter = null;
		_isSeekingTarget = false;
	}
	
	public override void StartFlying(Vector3 startPosition, Vector3 flyDirection, bool makeFlyBySound, Character owner)
	{
		base.StartFlying(startPosition, flyDirection, makeFlyBySound, owner);
		BladeCutArea.SetSwordCuttingEnabled(true);
		
		// The shooter cannot be cut by its own arrow while it flies out.
		this.BladeCutArea.SetImmuneCharacter(owner);
		this.BladeCutArea.SetDamageOrigin(owner);
	}
	
	protected override void OnProjectileDeflected()
	{
		this.BladeCutArea.ClearVolumesTouched();
		
		// Don't want to cut stuff (ex: opponent) immediately after deflecting
		this.BladeCutArea.TemporarilyDisableCutting(0.05f);
		// After a deflection nobody is immune, so the shooter can be hit, and seeking is dropped.
		this.BladeCutArea.SetImmuneCharacter(null);
		this.BladeCutArea.SetDamageOrigin(_owner);
		
		_isSeekingTarget = false;
	}
	
	public void SetBladeWidth(float scale)
	{
		// Width scales x, and depth is half the width but at least 1: a scale of 3 gives (3, 1,
		// 1.5) and 1 gives (1, 1, 1).
		this.BladeTransform.localScale = new Vector3(scale, 1.0f, Mathf.Max(1.0f, scale * 0.5f));
	}
	
	public void SetSeekTargetAtSpeed(float seekSpeed)
	{
		_isSeekingTarget = true;
		_seekTargetSpeed = seekSpeed;
	}
	
	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		
		if (!_isFlying)
		{
			return;
		}
		
		if (_isSeekingTarget)
		{
			// Try to find a target
			if (_targetCharacter == null || !_targetCharacter.IsAlive())
			{
				if (Time.time > _timeToTryToFindNextTarget)
				{
					_targetCharacter = Singleton<CharacterTracker>.Instance.GetEnemyAtClosestAngleInDirection(_owner, this.transform, 45.0f);
					
					// Wait a little before trying to find another character, it's expensive!
					if (_targetCharacter == null)
					{
						// Searches resume only 0.5 s after a failed one.
						_timeToTryToFindNextTarget = Time.time + 0.5f;
					}
				}
			}
			else
			{
				// Try to seek the character
				Vector3 toTargetCharacter = _targetCharacter.transform.position - transform.position;
				// Aims 1.4 above the target's position, and vertical offsets under 0.3 are treated
				// as level.
				toTargetCharacter.y += 1.4f;
				if (Mathf.Abs(toTargetCharacter.y) < 0.3f)
				{
					toTargetCharacter.y = 0.0f;
				}
				
				float rotationToTarget = WorldQueries.GetRotationYFromDirection(toTargetCharacter);
				float angleFromTarget = Mathf.DeltaAngle(transform.eulerAngles.y, rotationToTarget);
				float pitchFromTarget = Mathf.DeltaAngle(transform.eulerAngles.x, WorldQueries.GetRotationXFromDirection(toTargetCharacter));
				
				// Target too far away, lose focus
				if (Mathf.Abs(angleFromTarget) > 45.0f)
				{
					_targetCharacter = null;
					return;
				}
				
				// Turning happens at a constant rate in the sign of the error: a seek speed of 90
				// with a 0.02 s step turns 1.8 degrees per step, whatever the size of the error.
				float rotationAmount = 0.0f;
				if (angleFromTarget > 0.0f)
				{
					rotationAmount = _seekTargetSpeed * Time.fixedDeltaTime;
				}
				else if (angleFromTarget < 0.0f)
				{
					rotationAmount = -_seekTargetSpeed * Time.fixedDeltaTime;
				}
				
				float pitchAmount = 0.0f;
				if (pitchFromTarget > 0.0f)
				{
					pitchAmount = _seekTargetSpeed * Time.fixedDeltaTime;
				}
				else if (pitchFromTarget < 0.0f)
				{
					pitchAmount = -_seekTargetSpeed * Time.fixedDeltaTime;
				}
				
				transform.RotateAround(transform.position, Vector3.up, rotationAmount);
				// Pitch turns about the horizontal axis that lies 90 degrees right of the target
				// bearing.
				Vector3 rightAxis = WorldQueries.GetDirectionFromYRotation(rotationToTarget + 90.0f);
				transform.RotateAround(transform.position, rightAxis, pitchAmount);
				
				// Velocity is re-aimed along the new forward direction at the same magnitude.
				_velocity = transform.forward * VelocityMagnitude;
			}
			
		}
	}
}
