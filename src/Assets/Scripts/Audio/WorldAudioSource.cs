/*
 * Play configures the AudioSource for one use. LateUpdate moves the object onto its follow target
 * and notices when playback has ended. onDone clears per-use state and returns the object to its
 * pool, then runs any done callback.
 */
using System;
using UnityEngine;

// A pooled positional sound. It stays active while it plays and returns to its pool when it ends or is stopped.
public class WorldAudioSource : MonoBehaviour
{
    private AudioSource _audioSource;
    private float _baseMaxDistance;
    private Transform _followTarget;
    private Action _doneCallback;

    private void Awake()
    {
        _audioSource = GetComponent<AudioSource>();
        // The base distance is read once, so multipliers never compound across reuses. A base of
        // 20 with multiplier 2 gives 40; a later use with 1 gives 20 again.
        _baseMaxDistance = _audioSource.maxDistance;
    }

    public void Play(AudioClipDefinition clip, Transform followTarget, float delay, bool loop, float maxDistanceMultiplier)
    {
        _followTarget = followTarget;
        // This clears any callback left from an earlier use, so SetDoneCallback must be called
        // after Play.
        _doneCallback = null;

        _audioSource.clip = clip.Clip;
        _audioSource.outputAudioMixerGroup = clip.MixerGroup;
        _audioSource.loop = loop;
        _audioSource.maxDistance = _baseMaxDistance * maxDistanceMultiplier;
        _audioSource.PlayDelayed(delay);
    }

    public void SetDoneCallback(Action callback)
    {
        _doneCallback = callback;
    }

    public void StopPlaying()
    {
        _audioSource.Stop();
        onDone();
    }

    private void LateUpdate()
    {
        if (_followTarget != null)
        {
            transform.position = _followTarget.position;
        }

        if (!_audioSource.isPlaying)
        {
            onDone();
        }
    }

    private void onDone()
    {
        // The callback is taken and cleared before the return to the pool, so it runs only once,
        // even if it starts this same object playing again.
        Action callback = _doneCallback;
        _doneCallback = null;
        _followTarget = null;
        GetComponent<PooledPrefabReference>().OwnerPool.DestroyObject(gameObject, true);

        if (callback != null)
        {
            callback();
        }
    }
}
