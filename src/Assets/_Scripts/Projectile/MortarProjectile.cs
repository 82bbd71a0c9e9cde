/*
 * A mortar shell that lands, waits TimeToLiveAfterLand seconds, then explodes. On exploding it
 * returns to its pool, spawns effects, sound and shrapnel, and knocks down upright characters
 * within KnockbackRange. Initialize must run on each firing to reset the landed flag and record
 * the owner.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MortarProjectile : MonoBehaviour
{
	public float TimeToLiveAfterLand;
	
	public int NumShrapnelsToCreate;
	public float KnockbackRange;
	
	private float _timeToDetonate;
	private float _timeFired;
	
	private bool _hasLanded;
	
	private Character _owner;
	
	public void Initialize(Character owner)
	{
		_hasLanded = false;
		_timeFired = Time.time;
		_owner = owner;
	}
	
	private void OnCollisionEnter(Collision collision)
	{
		// Collisions in the first 0.2 s after firing, or with another mortar shell, do not count
		// as landing.
		if (!_hasLanded && Time.time > _timeFired + 0.2f && collision.gameObject.GetComponent<MortarProjectile>() == null)
		{
			_hasLanded = true;
			Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.MortarProjectileLand, transform, 0.0f, false);
			
			_timeToDetonate = Time.time + TimeToLiveAfterLand;
		}
	}
	
	private void Update()
	{
		if (_hasLanded && Time.time > _timeToDetonate)
		{
			GetComponent<PooledPrefabReference>().OwnerPool.DestroyObject(this.gameObject, true);
			Singleton<ProjectileManager>.Instance.CreateMortarExplodeVFX(transform.position);
			Singleton<AudioManager>.Instance.PlayClipAtPosition(Singleton<AudioLibrary>.Instance.MortarExplosion, transform.position, 0.0f, false);
			
			for (int i = 0; i < NumShrapnelsToCreate; ++i)
			{
				// Shrapnel directions are random and not normalized: horizontal parts range from
				// -1 to 1, with a small upward part from 0.05 to 0.3.
				Singleton<ProjectileManager>.Instance.CreateMortarShrapnel(transform.position, new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(0.05f, 0.3f), UnityEngine.Random.Range(-1.0f, 1.0f)), _owner);
			}
			
			// Knock back all upright characters in range
			List<FirstPersonMover> livingUprightCharacters = Singleton<CharacterTracker>.Instance.GetLivingUprightCharactersAround(transform.position, KnockbackRange);
			for (int i = 0; i < livingUprightCharacters.Count; ++i)
			{
				// Each character is pushed directly away from the blast centre at strength 1.
				livingUprightCharacters[i].SendFalling((livingUprightCharacters[i].transform.position - transform.position).normalized, 1.0f);
			}
		}
	}
}
