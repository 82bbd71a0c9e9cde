using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GarbageForceField : MonoBehaviour
{
	/// <summary>
	/// Offset at which to play the "Access Denied!" sound effect.
	/// </summary>
	public float AccessDeniedSoundDelay;

	/// <summary>
	/// Particles for the forcefield repulse.
	/// </summary>
	public ParticleSystem ForcefieldRepulseVFX;

	/// <summary>
	/// Particles shown when the forcefield is disabled.
	/// </summary>
	public ParticleSystem ForcefieldDisableVFX;

	/// <summary>
	/// All the renderers that make up the forcefield. Needed so we can hide them when disabled.
	/// </summary>
	public GameObject[] ForcefieldRenderers;

	/// <summary>
	/// If true, it means that the player is only repulsed if they are not a Robot
	/// </summary>
	public bool RepulseOnlyClones;

	/// <summary>
	/// Direction in which the player is thrown when repelled by this.
	/// </summary>
    public Vector3 RepulsionDirection;

	/// <summary>
	/// Speech to be played when the player is repulsed by this.
	/// </summary>
	public string RepulsedSpeech;

	/// <summary>
	/// Multiplies the direction of repulsion to provide additional control.
	/// </summary>
    public float RepulseMultiplier;
	
	bool _isRepulsionDisabled;
	
	void OnTriggerEnter(Collider otherCollider)
	{
		// The player lookup goes through the rigidbody, so colliders without one are ignored.
		if (_isRepulsionDisabled || otherCollider.attachedRigidbody == null)
		{
			return;
		}
		
			
		FirstPersonMover firstPersonMover = otherCollider.attachedRigidbody.GetComponent<FirstPersonMover>();
		if (firstPersonMover != null && firstPersonMover.IsPlayer && firstPersonMover.IsAlive())
		{
			// With RepulseOnlyClones set, a player not marked neutral passes through with no fall,
			// sound or effect.
			if (RepulseOnlyClones && !firstPersonMover.IsNeutral)
			{
				return;
			}
			
			firstPersonMover.SendFalling(RepulsionDirection, RepulseMultiplier);
            Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.ForcefieldRepulse, transform);
			Singleton<SpeechAudioManager>.Instance.PlayOneOffAudioClip("AnnounceAccessDenied", AccessDeniedSoundDelay);
			// The access-denied clip above always plays; the repulsed speech only starts when
			// nobody is already speaking.
			if (!Singleton<SpeechAudioManager>.Instance.IsAnyoneSpeaking() && !string.IsNullOrEmpty(RepulsedSpeech))
			{
				Singleton<SpeechAudioManager>.Instance.PlaySequence(RepulsedSpeech, false, 3);
			}

            ForcefieldRepulseVFX.Play();
			if (otherCollider.attachedRigidbody != null)
			{
				// The particles keep the field's own x but take the height and depth of the body
				// that hit it.
				ForcefieldRepulseVFX.transform.position = new Vector3(ForcefieldRepulseVFX.transform.position.x, otherCollider.attachedRigidbody.position.y, otherCollider.attachedRigidbody.position.z);
			}
			else
			{
				ForcefieldRepulseVFX.transform.position = new Vector3(ForcefieldRepulseVFX.transform.position.x, 
																	  otherCollider.transform.position.y,
																	  otherCollider.transform.position.z);	
			}
			Animator animator = GetComponent<Animator>();
			// Restarting from time 0 on layer 0 replays the animation in full on back-to-back
			// hits.
			animator.Play("Repulse", 0, 0);
		}
	}
	
	//Reset for next level
	public void ResetForcefield()
	{
		// Repulsion stays off after a reset until SetRepulsionEnabled(true) is called.
		_isRepulsionDisabled = true;
		ForcefieldDisableVFX.gameObject.SetActive(false);
		for (int i = 0; i < ForcefieldRenderers.Length; i++)
		{
			ForcefieldRenderers[i].SetActive(true);
		}
	}
	
	public void SetRepulsionEnabled(bool value)
	{
		_isRepulsionDisabled = !value;	
	}

	public void DisableForcefieldWithAnimation()
	{
		// Repulsion stops at once; the visuals follow in the coroutine, 2 s and then 3 s later.
		_isRepulsionDisabled = true;
		StartCoroutine(hideForceField());
	}
	
	IEnumerator hideForceField()
	{
		yield return new WaitForSeconds(2);
		
		// Particles
		ForcefieldDisableVFX.gameObject.SetActive(true);
		ForcefieldDisableVFX.Play();
		// Each repulse moves these particles to the player, so they are put back at a fixed local
		// spot.
		ForcefieldRepulseVFX.transform.localPosition = new Vector3(0, 0, -1);
			
		// Animation
		Animator animator = GetComponent<Animator>();
		animator.Play("DisableIntro", 0, 0);

		// Sound
		Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.ForcefieldOverload);
		
		// Disable renderers
		yield return new WaitForSeconds(3);
		animator.Play("Disable", 0, 0);
		for (int i = 0; i < ForcefieldRenderers.Length; i++)
		{
			ForcefieldRenderers[i].SetActive(false);
		}
	}
}
