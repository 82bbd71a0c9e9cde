/*
 * StartFlying places and aims the projectile and sets a constant velocity, which FixedUpdate
 * applies while _isFlying is set. A trigger hit on a SwordBlockArea calls tryDeflect. That may
 * reverse or retarget the velocity at the same speed and hand ownership to the blocker.
 * DestroyProjectile stops the projectile and returns it to its pool at the end of the frame.
 */
using UnityEngine;

// A pooled projectile that flies straight at its velocity once fired. A character with the BlockProjectiles upgrade
// deflects it with its sword and becomes its owner.
public class Projectile : MonoBehaviour
{
	public float VelocityMagnitude;
	
	protected bool _isFlying;
	protected Character _owner;
	protected Vector3 _velocity;
	
	public virtual void SetInactive()
	{
		_isFlying = false;
	}
	
	public virtual void StartFlying(Vector3 startPosition, Vector3 flyDirection, bool makeFlyBySound, Character owner)
	{
		transform.position = startPosition;
		transform.rotation = Quaternion.LookRotation(flyDirection);
		
		_owner = owner;
		// The speed is always VelocityMagnitude, whatever the length of flyDirection.
		_velocity = flyDirection.normalized * VelocityMagnitude;
		_isFlying = true;
		
		if (makeFlyBySound)
		{
			Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.ArrowFlyBy, transform, 0.0f, false);
		}
	}
	
	public bool IsOwnedByPlayer()
	{
		return _owner != null && _owner.IsPlayer;
	}
	
	public void DestroyProjectile()
	{
		SetInactive();
		GetComponent<PooledPrefabReference>().OwnerPool.DestroyObject(this.gameObject);
	}
	
	protected virtual void OnProjectileDeflected()
	{
		
	}
	
	protected virtual void FixedUpdate()
	{
		if (_isFlying)
		{
			transform.position += _velocity * Time.deltaTime;
		}
	}
	
	protected virtual void OnTriggerEnter(Collider otherCollider)
	{
		if (!_isFlying)
		{
			return;
		}
		
		SwordBlockArea swordBlockArea = otherCollider.GetComponent<SwordBlockArea>();
		if (swordBlockArea != null)
		{
			tryDeflect(swordBlockArea.SwordHitArea.Owner);
		}
	}
	
	private void tryDeflect(FirstPersonMover deflector)
	{
		// An owner cannot deflect its own projectile, so a deflected one cannot be bounced again
		// by the same blocker.
		if (deflector == null || deflector == _owner || !deflector.IsAlive())
		{
			return;
		}
		
		BlockProjectilesUpgrade blockProjectilesUpgrade = deflector.GetUpgrade<BlockProjectilesUpgrade>(UpgradeType.BlockProjectiles);
		if (blockProjectilesUpgrade == null)
		{
			return;
		}
		
		// Only projectiles coming at the deflector's front are blocked
		float angleFromCenter = Mathf.DeltaAngle(deflector.transform.eulerAngles.y, WorldQueries.GetRotationYFromDirection(-_velocity));
		// For example, a deflector facing yaw 0 meets a projectile flying along -z at angle 0 and
		// blocks it. With CoveredAngleFromCenter at 60, a projectile flying along +x comes from
		// yaw -90 and passes.
		if (Mathf.Abs(angleFromCenter) > blockProjectilesUpgrade.CoveredAngleFromCenter)
		{
			return;
		}
		
		// By default the projectile goes straight back the way it came; this stays so if no target
		// is found.
		Vector3 newDirection = -_velocity.normalized;
		if (blockProjectilesUpgrade.DeflectAtNearestTarget)
		{
			FirstPersonMover target = Singleton<CharacterTracker>.Instance.GetEnemyAtClosestAngleInDirection(deflector, deflector.transform, 180.0f);
			if (target != null)
			{
				newDirection = (target.GetCenterOfChestPosition() - transform.position).normalized;
			}
		}
		
		_velocity = newDirection * _velocity.magnitude;
		transform.rotation = Quaternion.LookRotation(newDirection);
		
		deflector.PlayBlockProjectileAnimation(transform);
		
		_owner = deflector;
		OnProjectileDeflected();
	}
}
