/*
 * Clips play three ways. Global clips play on AudioSources added to the manager's own object.
 * Music plays on one looping source. Positional sound uses a pooled WorldAudioSource. Initialize
 * must run before any play or stop call, because it creates the music source and the global list.
 * Each array overload picks one clip at random and forwards it to the single-clip form.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : Singleton<AudioManager>
{
    public PooledPrefab WorldAudioSourcePool;

    private AudioSource _musicSource;
    private List<AudioSource> _globalSources;

    public void Initialize()
    {
        // Music has its own looping source, so global clips never replace it and StopMusic leaves
        // them playing.
        _musicSource = gameObject.AddComponent<AudioSource>();
        _musicSource.loop = true;
        _globalSources = new List<AudioSource>();
    }

    public void PlayClipGlobal(AudioClipDefinition clip, float delay = 0)
    {
        AudioSource source = getFreeGlobalSource();
        source.clip = clip.Clip;
        source.outputAudioMixerGroup = clip.MixerGroup;
        // The delay is in seconds; zero starts the clip at once.
        source.PlayDelayed(delay);
    }

    public void PlayClipGlobal(AudioClipDefinition[] clips, float delay = 0)
    {
        PlayClipGlobal(pickRandom(clips), delay);
    }

    public WorldAudioSource PlayClipAtPosition(AudioClipDefinition clip, Vector3 position, float delay = 0, bool loop = false, float maxDistanceMultiplier = 1)
    {
        return playClipInWorld(clip, position, null, delay, loop, maxDistanceMultiplier);
    }

    public WorldAudioSource PlayClipAtPosition(AudioClipDefinition[] clips, Vector3 position, float delay = 0, bool loop = false, float maxDistanceMultiplier = 1)
    {
        return PlayClipAtPosition(pickRandom(clips), position, delay, loop, maxDistanceMultiplier);
    }

    public WorldAudioSource PlayClipAtTransform(AudioClipDefinition clip, Transform target, float delay = 0, bool loop = false, float maxDistanceMultiplier = 1)
    {
        // The start position is read once here. After that the WorldAudioSource follows the target
        // each LateUpdate until it finishes.
        return playClipInWorld(clip, target.position, target, delay, loop, maxDistanceMultiplier);
    }

    public WorldAudioSource PlayClipAtTransform(AudioClipDefinition[] clips, Transform target, float delay = 0, bool loop = false, float maxDistanceMultiplier = 1)
    {
        return PlayClipAtTransform(pickRandom(clips), target, delay, loop, maxDistanceMultiplier);
    }

    public void PlayMusicClip(AudioClipDefinition[] clips)
    {
        AudioClipDefinition clip = pickRandom(clips);
        _musicSource.clip = clip.Clip;
        _musicSource.outputAudioMixerGroup = clip.MixerGroup;
        _musicSource.Play();
    }

    public void StopMusic()
    {
        _musicSource.Stop();
    }

    private WorldAudioSource playClipInWorld(AudioClipDefinition clip, Vector3 position, Transform followTarget, float delay, bool loop, float maxDistanceMultiplier)
    {
        // The returned source can be stopped early with StopPlaying or given a done callback.
        // Either way it returns to WorldAudioSourcePool when it ends.
        WorldAudioSource source = WorldAudioSourcePool.InstantiateNewObject().GetComponent<WorldAudioSource>();
        source.transform.position = position;
        source.Play(clip, followTarget, delay, loop, maxDistanceMultiplier);
        return source;
    }

    // Global clips play on the manager's own sources, one for each clip that is still playing.
    private AudioSource getFreeGlobalSource()
    {
        // The first idle source is reused. The list grows only while every source is busy, so
        // three overlapping clips leave three sources for later reuse.
        for (int i = 0; i < _globalSources.Count; i++)
        {
            if (!_globalSources[i].isPlaying)
            {
                return _globalSources[i];
            }
        }

        AudioSource source = gameObject.AddComponent<AudioSource>();
        _globalSources.Add(source);
        return source;
    }

    private static AudioClipDefinition pickRandom(AudioClipDefinition[] clips)
    {
        // The integer overload of Random.Range excludes its maximum. Length 3 yields index 0, 1 or
        // 2, so clips must not be empty.
        return clips[Random.Range(0, clips.Length)];
    }
}
