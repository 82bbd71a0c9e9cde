/*
 * Cuts voxel body parts along a blade's swept edge. Trigger contacts with voxel chunks record the
 * owning Volume in a touched list. Each FixedUpdate, while cutting is on and not paused, every
 * touched part is cut with the quad between last step's and this step's edge positions. Entries
 * expire after three steps without contact, and enabling starts a new attack ID and re-arms the
 * one-per-attack impact sound.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using PicaVoxel;

public class BladeCutArea : MonoBehaviour
{
	public Transform EdgePoint1;
	public Transform EdgePoint2;
	
	public bool StartEnabled;
	public bool IsEnvironmentBlade;
	public bool KnockbackOnImpact = true;
	
	public int DontCutPiecesAbove = -1;
	
	protected bool _isCuttingEnabled;
	
	protected Vector3 _lastEdgePosition1;
	protected Vector3 _lastEdgePosition2;
	
	protected int _attackID;
	
	protected float _cuttingDisabledUntilTime;
	protected Character _immuneCharacter;
	protected Character _damageOrigin;
	
	protected List<Volume> _volumesTouched = new List<Volume>();
	protected List<int> _framesSinceVolumeTouched = new List<int>();
	
	protected bool _hasPlayedCuttingSoundForAttack;
	
	public void SetImmuneCharacter(Character character)
	{
		_immuneCharacter = character;
	}
	
	public void SetDamageOrigin(Character character)
	{
		_damageOrigin = character;
	}
	
	private void Start()
	{
		if (StartEnabled)
		{
			SetSwordCuttingEnabled(true);
		}
	}
	
	public virtual void SetSwordCuttingEnabled(bool isEnabled)
	{
		// Both enabling and disabling clear the touched volumes.
		_isCuttingEnabled = isEnabled;
		
		_volumesTouched.Clear();
		_framesSinceVolumeTouched.Clear();
		
		if (isEnabled)
		{
			_attackID = Singleton<AttackManager>.Instance.GetNextAttackID();
			_hasPlayedCuttingSoundForAttack = false;
		}
	}
	
	public Vector3 GetEdgePointCenter()
	{
		return (EdgePoint1.position + EdgePoint2.position) * 0.5f;
	}
	
	public void TemporarilyDisableCutting(float timeToWait)
	{
		_cuttingDisabledUntilTime = Time.time + timeToWait;
	}
	
	public bool IsCuttingEnabled()
	{
		return _isCuttingEnabled;
	}
	
	protected virtual void FixedUpdate()
	{
		if (_isCuttingEnabled && Time.time > _cuttingDisabledUntilTime)
		{
			for (int i = 0; i < _volumesTouched.Count; ++i)
			{
				Volume volume = _volumesTouched[i];
				
				if (volume == null)
				{
					continue;
				}
				
				MechBodyPart bodyPart = volume.GetComponent<MechBodyPart>();
				if (!bodyPart.CanBeDamaged)
				{
					continue;
				}
				
				FirstPersonMover firstPersonMover = null;
				
				// When DontCutPiecesAbove is 0 or more, parts with no FirstPersonMover above them
				// are skipped once they have been cut that many times; with 2, a loose piece cut
				// twice is left alone while a mover's limb is still cut.
				if (DontCutPiecesAbove >= 0)
				{
					firstPersonMover = bodyPart.transform.GetComponentInParent<FirstPersonMover>();
					
					if (firstPersonMover == null && bodyPart.GetNumTimesCut() >= DontCutPiecesAbove)
					{
						continue;
					}
				}
				
				bool didCutPiece = bodyPart.TryCutVolume(_lastEdgePosition1, _lastEdgePosition2, EdgePoint1.position, EdgePoint2.position, _attackID, KnockbackOnImpact, _damageOrigin);
				if (didCutPiece)
				{
					// With the limit off, the mover is looked up only after a successful cut.
					if (DontCutPiecesAbove < 0)
					{
						firstPersonMover = bodyPart.transform.GetComponentInParent<FirstPersonMover>();
					}
					
					if (firstPersonMover != null)
					{
						onStruckOpponent(firstPersonMover);
					}
					
					if (!_hasPlayedCuttingSoundForAttack)
					{
						_hasPlayedCuttingSoundForAttack = true;
						Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.SwordImpacts, bodyPart.transform, 0.0f, false);
					}
				}
			}
		}
		
		// Edge positions are stored every step, even when not cutting, so the first enabled step
		// sweeps from a current position.
		_lastEdgePosition1 = EdgePoint1.position;
		_lastEdgePosition2 = EdgePoint2.position;
		
		// The two lists are parallel and walked backwards so RemoveAt keeps their indexes aligned;
		// an entry is dropped after three FixedUpdate calls with no trigger refresh.
		for (int i = _framesSinceVolumeTouched.Count - 1; i >= 0; --i)
		{
			++_framesSinceVolumeTouched[i];
			
			if (_framesSinceVolumeTouched[i] >= 3)
			{
				_framesSinceVolumeTouched.RemoveAt(i);
				_volumesTouched.RemoveAt(i);
			}
		}
	}
	
	/// <summary>
	/// Hook for subclasses; it does nothing here.
	/// </summary>
	protected virtual void onStruckOpponent(FirstPersonMover limbOwner)
	{
		
	}
	
	public void ClearVolumesTouched()
	{
		_framesSinceVolumeTouched.Clear();
		_volumesTouched.Clear();
	}
	
	private void OnTriggerStay(Collider otherCollider)
	{
		// Ongoing contact keeps refreshing the entry's frame counter.
		OnTriggerEnter(otherCollider);
	}
	
	private void OnTriggerEnter(Collider otherCollider)
	{
		if (!_isCuttingEnabled)
		{
			return;
		}
		
		Chunk hitChunk = otherCollider.GetComponent<Chunk>();
		if (hitChunk != null)
		{
			// The Volume is expected three levels above the chunk.
			Volume hitVolume = hitChunk.transform.parent.parent.parent.GetComponent<Volume>();
			if (hitVolume != null)
			{
				MechBodyPart bodyPart = hitVolume.GetComponent<MechBodyPart>();
				if (bodyPart != null)
				{
					if (_immuneCharacter != null && bodyPart.GetOwner() == _immuneCharacter)
					{
						return;
					}
					
					if (IsEnvironmentBlade && !bodyPart.CanBeDamagedByEnvironment)
					{
						Character character = bodyPart.GetOwner();
						if (character != null && character.IsAlive())
						{
							// The event is dispatched only when the owner is alive; the contact is
							// ignored either way.
							Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.EnvironmentBladeFailedToCut);
						}
						return;
					}
					
					if (!_volumesTouched.Contains(hitVolume))
					{
						_volumesTouched.Add(hitVolume);
						_framesSinceVolumeTouched.Add(0);
					}
					
					int index = _volumesTouched.IndexOf(hitVolume);
					_framesSinceVolumeTouched[index] = 0;
				}
			}
		}
	}
}
