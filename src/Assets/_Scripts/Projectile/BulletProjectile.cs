/*
 * A bullet that collects damageable body parts it touches and, on the next physics step, stabs
 * them along its recent path. The first successful stab destroys the bullet and can knock the
 * victim down.
 */
using UnityEngine;
using System.Collections.Generic;

public class BulletProjectile : Projectile
{
	public int VoxelDestructionRadius;
	
	public bool ApplyKnockDown;
	public float KnockdownMultiplier = 1.0f;
	public bool OwnerImmuneToDamage;
	
	protected List<MechBodyPart> _bodyPartsHit = new List<MechBodyPart>();
	
	private Vector3 _lastPosition1;
	private Vector3 _lastPosition2;
	
	public override void StartFlying(Vector3 startPosition, Vector3 flyDirection, bool makeFlyBySound, Character owner)
	{
		base.StartFlying(startPosition, flyDirection, makeFlyBySound, owner);
		
		_lastPosition1 = _lastPosition2 = transform.position;
		_bodyPartsHit.Clear();
	}
	
	protected override void OnTriggerEnter(Collider otherCollider)
	{
		base.OnTriggerEnter(otherCollider);
		
		if (!_isFlying)
		{
			return;
		}
		
		PicaVoxel.Chunk hitChunk = otherCollider.GetComponent<PicaVoxel.Chunk>();
		if (hitChunk != null)
		{
			MechBodyPart bodyPart = hitChunk.transform.parent.parent.parent.GetComponent<MechBodyPart>();
			
			if (bodyPart != null && bodyPart.CanBeDamaged)
			{
				// Parts are kept after a failed stab, so they are retried every step, and the same
				// part can appear more than once.
				_bodyPartsHit.Add(bodyPart);
			}
		}
	}
	
	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		
		if (!_isFlying)
		{
			return;
		}
		
		// We've hit body parts, so we can destroy the projectile now, or continue
		if (_bodyPartsHit.Count > 0)
		{
			for (int i = 0; i < _bodyPartsHit.Count; ++i)
			{
				if (_bodyPartsHit[i] == null)
				{
					continue;
				}
				
				Character hitCharacter = _bodyPartsHit[i].transform.GetComponentInParent<Character>();
				FirstPersonMover hitMover = null;
				if (hitCharacter != null)
				{
					// An owner-immune bullet discards all pending hits, including other parts, and
					// keeps flying.
					if (OwnerImmuneToDamage && hitCharacter == _owner)
					{
						_bodyPartsHit.Clear();
						return;
					}
					
					hitMover = hitCharacter.GetComponent<FirstPersonMover>();
				}
				
				// The stab line runs from the position stored two steps ago to the current
				// position, covering the last two steps of travel, and each attempt takes a fresh
				// attack ID.
				bool didHitTarget = _bodyPartsHit[i].TryStabVolume(_lastPosition1, transform.position, Singleton<AttackManager>.Instance.GetNextAttackID(), VoxelDestructionRadius, _owner);
				if (didHitTarget)
				{
					if (ApplyKnockDown && hitMover != null)
					{
						hitMover.SendFalling(_velocity.normalized, KnockdownMultiplier);
					}
					
					DestroyProjectile();
					return;
				}
			}
		}
		
		// Shifts the two-step position history forward.
		_lastPosition1 = _lastPosition2;
		_lastPosition2 = transform.position;
	}
}
