/*
 * Switches a jetpack's effects on or off together: listed GameObjects are enabled or disabled,
 * particle systems play or stop along with their children, and the activate, loop and disengage
 * sounds play only when the state actually flips. Start forces the off state.
 */
using UnityEngine;

public class JetpackVFX : MonoBehaviour
{
    public ParticleSystem[] ParticleSystems;
	public GameObject[] EnabledGameObjects;
	
	private bool _isActive;
	
	private WorldAudioSource _jetpackSoundLoop;
	
	void Start ()
	{
		SetVFXActive(false);
	}
	
	public void SetVFXActive(bool active)
	{
		bool wasActive = _isActive;
		_isActive = active;
		
		if (!wasActive && active)
		{
			Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.JetpackActivate, transform, 0.0f, false);
			// The looping clip is kept so that disengaging can stop it; calling with true twice
			// starts no second loop.
			_jetpackSoundLoop = Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.JetpackLoop, transform, 0.0f, true);
		}
		
		if (wasActive && !active)
		{
			Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.JetpackDisengage, transform, 0.0f, false);
			if (_jetpackSoundLoop != null)
			{
				_jetpackSoundLoop.StopPlaying();
				_jetpackSoundLoop = null;
			}
		}
		
		for (int i = 0; i < EnabledGameObjects.Length; ++i)
		{
			EnabledGameObjects[i].SetActive(active);
		}
		
		for (int i = 0; i < ParticleSystems.Length; ++i)
		{
			if (active)
			{
				ParticleSystems[i].Play(true);
			}
			else
			{
				ParticleSystems[i].Stop(true);
			}
		}
	}
}
