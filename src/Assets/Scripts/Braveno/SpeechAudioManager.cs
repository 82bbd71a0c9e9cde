/*
 * Plays scripted spoken dialogue. Sequences are read from tab-separated text assets at Start, and
 * play counts are persisted through DataRepository by Initialize. PlaySequence sets the current
 * sequence or queues the name if one is running. Update then plays one sentence clip at a time on
 * the speaker's AudioSource, waits each sentence's delay after its clip stops, and starts queued
 * sequences when one finishes. Global events mark when a sentence starts, when the last sentence
 * starts, and when a sequence finishes or is cancelled. Subtitles and mouth animation follow these
 * events.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Audio;
using Random = UnityEngine.Random;

#region Data structures

/// <summary>
/// Inspector settings for one speaker; GetSpeakerDefinition matches entries by SpeakerName and
/// returns the first match.
/// </summary>
[Serializable]
public class SpeakerDefinition
{
    public SpeakerNames SpeakerName;
    public string Voice;
    public int WordsPerMinute;
    public Color SubtitleColor = Color.white;
    public AudioSource AudioSource;
    public AudioMixerGroup MixerGroup;
    public ISpeechAnimator SpeechAnimator;
}

/// <summary>
/// One spreadsheet row: who speaks, the subtitle text, and how long to wait after the clip stops
/// before the next sentence.
/// </summary>
public class SpeechSentence
{
    public SpeakerNames SpeakerName;
    public string SpeechText;
    public float DelayBeforeNext;
}

/// <summary>
/// Named list of sentences; sentence N of sequence S plays the clip loaded from Resources path
/// "Audio/" + S + N, so "Intro" sentence 2 uses "Audio/Intro2".
/// </summary>
public class SpeechSequence
{
    public string SequenceName;
    public List<SpeechSentence> Sentences;

    public bool ContainsSpeaker(SpeakerNames speakerName)
    {
        for (int i = 0; i < Sentences.Count; i++)
        {
            if (Sentences[i].SpeakerName == speakerName)
            {
                return true;
            }
        }

        return false;
    }
}

#endregion

public class SpeechAudioManager : Singleton<SpeechAudioManager>
{
    public const string NAME_PREFIX = "Name_";
    public SpeakerDefinition[] SpeakerDefinitions;
    public string[] PathsUnderResources;
    /// <summary>
    /// Used in place of a sentence delay, as the wait before the first sentence of a sequence taken
    /// from the queue.
    /// </summary>
    public float TimeToWaitBetweenQueuedSequences;

    // State variables
    private List<SpeechSequence> _speechSequences;
    private SpeechSequence _currentSequence;
    /// <summary>
    /// Source of the sentence most recently started; Update treats the sentence as finished once
    /// this stops playing.
    /// </summary>
    private AudioSource _currentAudioSource;
    /// <summary>
    /// Index of the next sentence to start; it equals Sentences.Count once the last one has
    /// started.
    /// </summary>
    private int _currentSentenceIndex;
    private float _timeToWaitBeforeNext;
    /// <summary>
    /// Persisted play count per exact sequence name, which drives the choice of variant in
    /// GetSequence.
    /// </summary>
    private Dictionary<string, int> _sequencePlayCounts;
    private List<string> _queuedSequenceNames;
    private Dictionary<SpeakerNames, ISpeechAnimator> _speechAnimatorOverrides;

    #region Public API

    /// <summary>
    /// Sequences are parsed here, but play counts are only loaded by Initialize, which must run
    /// before anything reads or increments them.
    /// </summary>
    private void Start()
    {
        _speechSequences = ReadSpreadsheetsFromDisk();
        _queuedSequenceNames = new List<string>();
        _speechAnimatorOverrides = new Dictionary<SpeakerNames, ISpeechAnimator>();
        for (int i = 0; i < SpeakerDefinitions.Length; i++)
        {
            if (SpeakerDefinitions[i].SpeechAnimator != null)
            {
                // Starts every default animator with its mouth closed.
                SpeakerDefinitions[i].SpeechAnimator.SetIntensity(0);
            }
        }
    }

    public void Initialize()
    {
        if (Singleton<DataRepository>.Instance.TryLoad("SequencePlayCounts", out _sequencePlayCounts) == false)
        {
            _sequencePlayCounts = new Dictionary<string, int>();
            Singleton<DataRepository>.Instance.Save(_sequencePlayCounts, "SequencePlayCounts");
        }
    }


    public void StopCurrentSequence()
    {
        if (_currentAudioSource != null && _currentAudioSource.isPlaying)
        {
            _currentAudioSource.Stop();
            _currentAudioSource = null;
            // Cancellation is only announced when a clip was actually playing, so stopping during
            // a gap between sentences clears the sequence silently; the queue is kept.
            Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.SpeechSentenceCancelled);
        }

        _currentSequence = null;
    }

    public void PlaySequence(string sequenceName, bool queueIfTalking = true, float delayBeforeStart = 0)
    {
        // The queue stores the name as given, so a variant is only chosen by GetSequence when the
        // queued entry is played.
        if (_currentSequence != null && queueIfTalking)
        {
            _queuedSequenceNames.Add(sequenceName);
            return;
        }

        StopCurrentSequence();
        _currentSequence = GetSequence(sequenceName);
        if (_currentSequence == null)
        {
            Debug.LogWarning("Unknown sequence: " + sequenceName);
            return;
        }

        _currentSentenceIndex = 0;
        // This delay is counted down by Update before the first clip, using scaled frame time.
        _timeToWaitBeforeNext = delayBeforeStart;

        // The count goes up when the sequence starts, not when it finishes, so a cancelled
        // sequence still counts as heard.
        incrementSequencePlayCount(_currentSequence.SequenceName);

        // Make guys look at you/object, if set and if they're not speaking
        for (int i = 0; i < SpeakerDefinitions.Length; i++)
        {
            var commentatorAnimator = SpeakerDefinitions[i].SpeechAnimator as CommentatorAnimator;
            if (commentatorAnimator != null)
            {
                // Only commentators who have no line in this sequence keep looking at the player.
                commentatorAnimator.SetLookAtPlayerEnabled(_currentSequence.ContainsSpeaker(SpeakerDefinitions[i].SpeakerName) == false);
            }
        }
    }

    private void incrementSequencePlayCount(string sequenceName)
    {
        if (_sequencePlayCounts.ContainsKey(sequenceName) == false)
        {
            // Every increment is saved straight away.
            _sequencePlayCounts[sequenceName] = 0;
        }

        _sequencePlayCounts[sequenceName]++;
        Singleton<DataRepository>.Instance.Save(_sequencePlayCounts, "SequencePlayCounts");
    }

    public void SetSpeechAnimator(SpeakerNames speakerName, ISpeechAnimator speechAnimator)
    {
        // A null override counts as absent, and getSpeechAnimator falls back to the speaker's own
        // animator.
        _speechAnimatorOverrides[speakerName] = speechAnimator;
    }

    public void ClearSpeechAnimatorOverrides()
    {
        if (_speechAnimatorOverrides != null)
        {
            _speechAnimatorOverrides.Clear();
        }
    }

    public float GetTimeRemainingOfCurrentSentence()
    {
        if (_currentAudioSource != null && _currentAudioSource.isPlaying)
        {
            // Returns 0 while no clip is playing, which includes the delay between sentences.
            return _currentAudioSource.clip.length - _currentAudioSource.time;
        }

        return 0;
    }

    public SpeechSentence GetCurrentSentence()
    {
        // Update raises SpeechSentenceStarted before it advances the index, so a listener gets the
        // sentence that just started; after that the index points to the next sentence, or past
        // the end after the last one.
        if (_currentSequence != null && _currentSentenceIndex >= 0 && _currentSentenceIndex < _currentSequence.Sentences.Count)
        {
            return _currentSequence.Sentences[_currentSentenceIndex];
        }

        return null;
    }

    public bool IsAnyoneSpeaking()
    {
        return _currentSequence != null;
    }

    public bool IsAnyoneElseSpeaking(SpeakerNames exceptThisOne)
    {
        // True only while a sequence runs that has no line for the given speaker.
        return _currentSequence != null && _currentSequence.ContainsSpeaker(exceptThisOne) == false;
    }

    #endregion

    #region Update

    private void Update()
    {
        if (_currentSequence != null)
        {
            if (_currentAudioSource == null || _currentAudioSource.isPlaying == false)
            {
                // Is the sequence complete?
                if (_currentSentenceIndex == _currentSequence.Sentences.Count)
                {
                    // Sequence finished!
                    _currentSequence = null;

                    // If you were controlling animations, stop it
                    for (int i = 0; i < SpeakerDefinitions.Length; i++)
                    {
                        var commentatorAnimator = SpeakerDefinitions[i].SpeechAnimator as CommentatorAnimator;
                        if (commentatorAnimator != null)
                        {
                            commentatorAnimator.SetLookAtPlayerEnabled(true);
                        }
                    }
                    Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.SpeechSequenceFinished);
                    // An unknown queued name leaves the current sequence null, so the loop drops
                    // it and tries the next. After a real start, the wait is overwritten with the
                    // between-sequences gap.
                    while (_currentSequence == null && _queuedSequenceNames.Count > 0)
                    {
                        PlaySequence(_queuedSequenceNames[0]);
                        _queuedSequenceNames.RemoveAt(0);
                        _timeToWaitBeforeNext = TimeToWaitBetweenQueuedSequences;
                    }

                }
                else
                {
                    // Play sentence sound clip
                    if (_timeToWaitBeforeNext > 0)
                    {
                        // The delay counts down only after the previous clip has stopped, so it is
                        // a gap of silence between clips.
                        _timeToWaitBeforeNext -= Time.deltaTime;
                    }
                    else
                    {
                        string fileName = _currentSequence.SequenceName + _currentSentenceIndex;
                        AudioClip clip = Resources.Load("Audio/" + fileName) as AudioClip;
                        SpeechSentence sentence = _currentSequence.Sentences[_currentSentenceIndex];
                        SpeakerDefinition speaker = GetSpeakerDefinition(sentence.SpeakerName);

                        _currentAudioSource = speaker.AudioSource;
                        _currentAudioSource.clip = clip;
                        _currentAudioSource.Play();

                        // Hook up the speaker's audio source to the speaker animator if they have one
                        ISpeechAnimator speechAnimator = getSpeechAnimator(speaker);
                        if (speechAnimator != null && speechAnimator.gameObject.activeInHierarchy)
                        {
                            speechAnimator.PlaySpeechAnimation(clip.length);

                            //Get average volumes with a granularity of tenths of a second
                            var averages = getAudioSampleDataAverages(clip);
                            // The first 0.1 s average is dropped, so mouth pulses start from the
                            // clip's second chunk.
                            averages.RemoveAt(0);
                            const float PERIOD = 0.1f;
                            // WaitForSeconds runs on scaled time, so multiplying by the time scale
                            // at this moment keeps pulses 0.1 real seconds apart to match the
                            // audio. At timeScale 0.5 the wait is 0.05 scaled seconds, which is
                            // 0.1 real seconds.
                            StartCoroutine(animateSpeakerMouth(averages, speechAnimator, PERIOD * Time.timeScale));
                        }

                        _timeToWaitBeforeNext = sentence.DelayBeforeNext;

                        Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.SpeechSentenceStarted);
                        _currentSentenceIndex++;

                        // Announced when the last clip starts, not when it ends;
                        // SpeechSequenceFinished follows once it stops.
                        if (_currentSentenceIndex == _currentSequence.Sentences.Count)
                        {
                            Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.LastSpeechSentenceInSequenceStarted);
                        }
                    }
                }
            }
        }
    }

    #endregion

    #region Clip playing stuff

    /// <summary>
    /// Plays the first sentence of a sequence outside the sequence system: _currentSequence is not
    /// set, so IsAnyoneSpeaking stays false, but the play count still goes up.
    /// </summary>
    public void PlayOneOffAudioClip(string sequenceName, float delay = 0)
    {
        var sequence = GetSequence(sequenceName);

        int index = 0;
        string fileName = sequence.SequenceName + index;
        var sentence = sequence.Sentences[index];
        incrementSequencePlayCount(sequence.SequenceName);

        PlayOneOffAudioClip(fileName, sentence.SpeakerName, delay);
    }

    public void PlayOneOffAudioClip(string audioClipName, SpeakerNames speakerName, float delay = 0, Action finishedCallback = null, float callbackOffset = 0)
    {
        AudioClip clip = Resources.Load("Audio/" + audioClipName) as AudioClip;
        var speaker = GetSpeakerDefinition(speakerName);

        AudioSource source = speaker.AudioSource;
        source.clip = clip;
        if (delay <= 0)
        {
            source.Play();
        }
        else
        {
            // The callback time includes the delay. A 3 s clip, delayed 1 s with offset -0.5,
            // calls back after 3.5 s.
            source.PlayDelayed(delay);
        }

        if (finishedCallback != null)
        {
            Singleton<DelegateScheduler>.Instance.Schedule(finishedCallback, clip.length + delay + callbackOffset);
        }
    }

    /// <summary>
    /// Plays a sequence's first clip in the world at a transform through AudioManager, using the
    /// mixer group of that sentence's speaker, and returns the created WorldAudioSource.
    /// </summary>
    public WorldAudioSource PlayClipAtTransform(string sequenceName, Transform targetTransform, float delay = 0, float maxDistanceMultiplier = 1f)
    {
        SpeechSequence sequence = GetSequence(sequenceName);
        int index = 0;
        string fileName = sequence.SequenceName + index;
        AudioClip clip = Resources.Load("Audio/" + fileName) as AudioClip;
        SpeechSentence sentence = sequence.Sentences[index];
        SpeakerDefinition speaker = GetSpeakerDefinition(sentence.SpeakerName);

        AudioClipDefinition clipDef = new AudioClipDefinition();
        clipDef.Clip = clip;
        clipDef.MixerGroup = speaker.MixerGroup;

        return Singleton<AudioManager>.Instance.PlayClipAtTransform(clipDef, targetTransform, delay, false, maxDistanceMultiplier);
    }

    private IEnumerator animateSpeakerMouth(List<float> audioAverages, ISpeechAnimator speechAnimator, float waitBetweenPulses)
    {
        int i = 0;

        while (i < audioAverages.Count)
        {
            // Chunk averages are doubled and capped at 1: an average of 0.3 opens the mouth 0.6,
            // and 0.6 or more opens it fully.
            float mouthOpenAmount = Mathf.Min(1, audioAverages[i] * 2);
            if (speechAnimator != null)
            {
                speechAnimator.SetIntensity(mouthOpenAmount);
            }

            yield return new WaitForSeconds(waitBetweenPulses);

            i++;
        }

        if (speechAnimator != null)
        {
            // Closes the mouth after the last pulse.
            speechAnimator.SetIntensity(0);
        }
    }

    private ISpeechAnimator getSpeechAnimator(SpeakerDefinition speaker)
    {
        if (_speechAnimatorOverrides.ContainsKey(speaker.SpeakerName)
            && _speechAnimatorOverrides[speaker.SpeakerName] != null)
        {
            return _speechAnimatorOverrides[speaker.SpeakerName];
        }

        return speaker.SpeechAnimator;
    }

    /// <summary>
    /// Averages the absolute sample values in fixed-time chunks. The interleaved channel data is
    /// treated as one stream: a 2 s stereo clip at 44100 Hz gives 176400 values, 88200 per second,
    /// chunks of 8820, and 20 averages. A tail shorter than one chunk is left out.
    /// </summary>
    private List<float> getAudioSampleDataAverages(AudioClip audioClip, float averagePeriod = 0.1f)
    {
        List<float> averages = new List<float>();

        float[] sampleData = new float[audioClip.samples * audioClip.channels];
        audioClip.GetData(sampleData, 0);

        float sampleFrequency = sampleData.Length / audioClip.length;
        int sampleChunkSize = Mathf.RoundToInt(sampleFrequency * averagePeriod);

        int numChunks = Mathf.FloorToInt((float)sampleData.Length / (float)sampleChunkSize);
        for (int chunkIndex = 0; chunkIndex < numChunks; chunkIndex++)
        {
            float chunkAverage = 0f;
            int start = chunkIndex * sampleChunkSize;
            for (int j = start; j < start + sampleChunkSize && j < sampleData.Length; j++)
            {
                chunkAverage += Mathf.Abs(sampleData[j]);
            }

            averages.Add(chunkAverage / sampleChunkSize);
            chunkAverage = 0;
        }

        return averages;
    }

    #endregion

    #region Sequence queries

    /// <summary>
    /// GetSequence returns a least-played variant, so a count of 0 there means at least one
    /// matching variant is unheard.
    /// </summary>
    public bool HasUnheardSpeechWithNameVariant(string sequenceName)
    {
        var sequence = GetSequence(sequenceName);
        if (sequence != null && GetPlayCount(sequence.SequenceName) == 0)
        {
            return true;
        }
        return false;
    }

    public bool HasSpeechWithNameVariant(string sequenceName)
    {
        var sequence = GetSequence(sequenceName);
        if (sequence != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// For an exact name this is that sequence's count; otherwise it is the lowest count among
    /// prefix variants, because GetSequence picks from those.
    /// </summary>
    public int GetMinListenCountOfSequence(string sequenceName)
    {
        var sequence = GetSequence(sequenceName);
        return GetPlayCount(sequence.SequenceName);
    }

    public SpeechSequence GetSequence(string sequenceName)
    {
        // First look for an exact match
        for (int i = 0; i < _speechSequences.Count; i ++)
        {
            if (_speechSequences[i].SequenceName == sequenceName)
            {
                return _speechSequences[i];
            }
        }

        // Some sequences that are named the same have different names. This allows for data driven events that don't know the variant name that will play.
        List<SpeechSequence> variants = new List<SpeechSequence>();
        int minPlayCount = 1000000;
        for (int i = 0; i < _speechSequences.Count; i++)
        {
            if (_speechSequences[i].SequenceName.StartsWith(sequenceName))
            {
                int playCount = GetPlayCount(_speechSequences[i].SequenceName);
                if (playCount == minPlayCount)
                {
                    variants.Add(_speechSequences[i]);
                }
                else if (playCount < minPlayCount)
                {
                    minPlayCount = playCount;
                    variants.Clear();
                    variants.Add(_speechSequences[i]);
                }
            }
        }
        if (variants.Count > 0)
        {
            return variants[Random.Range(0, variants.Count)];
        }

        return null;
    }

    private int GetPlayCount(string sequenceName)
    {
        if (_sequencePlayCounts.ContainsKey(sequenceName))
        {
            return _sequencePlayCounts[sequenceName];
        }

        return 0;
    }

    public SpeakerDefinition GetSpeakerDefinition(SpeakerNames speakerName)
    {
        for (int i = 0; i < SpeakerDefinitions.Length; i ++)
        {
            if (SpeakerDefinitions[i].SpeakerName == speakerName)
            {
                return SpeakerDefinitions[i];
            }
        }

        // An unknown speaker throws rather than returning null, so every caller that plays audio
        // stops there.
        throw new NotImplementedException("No voice defined for: " + speakerName);
    }

    #endregion

    #region Spreadsheet reading

    /// <summary>
    /// Each asset is a tab-separated table with a header row: column 0 starts a new sequence when
    /// filled, column 1 is a SpeakerNames value, column 2 the text, and column 3 the delay. A row
    /// with an empty speaker cell adds no sentence.
    /// </summary>
    public List<SpeechSequence> ReadSpreadsheetsFromDisk()
    {
        List<SpeechSequence> results = new List<SpeechSequence>();
        SpeechSequence currentSequence = null;

        for (int i = 0; i < PathsUnderResources.Length; i++)
        {
            string text = (Resources.Load(PathsUnderResources[i]) as TextAsset).text;

            // When the newline is two characters, splitting on each character leaves empty entries
            // between them, and the blank-line check below skips these.
            string[] lines = text.Split(Environment.NewLine.ToCharArray());
            for (int l = 1; l < lines.Length; l++) // Skip the first line because it is the header
            {
                if (lines[l].Trim().Length == 0)
                {
                    continue;
                }

                string[] cells = lines[l].Split("\t".ToCharArray());

                // See if we're starting a new sequence
                if (string.IsNullOrEmpty(cells[0].Trim()) == false)
                {
                    // Create a sequence
                    currentSequence = new SpeechSequence();
                    currentSequence.Sentences = new List<SpeechSentence>();
                    currentSequence.SequenceName = cells[0].Trim();

                    results.Add(currentSequence);
                }

                // Parse the sentence
                if (string.IsNullOrEmpty(cells[1].Trim()) == false)
                {
                    // there's a sentence on this line to add
                    SpeechSentence sentence = new SpeechSentence();
                    // Enum.Parse throws on a speaker name that is not in SpeakerNames.
                    sentence.SpeakerName = (SpeakerNames)Enum.Parse(typeof(SpeakerNames), cells[1].Trim());
                    sentence.SpeechText = cells[2].Trim();

                    // Invariant culture makes "1.5" read the same everywhere; text that cannot be
                    // parsed leaves a delay of 0.
                    float.TryParse(cells[3].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out sentence.DelayBeforeNext);

                    currentSequence.Sentences.Add(sentence);
                }
            }
        }

        return results;
    }

    #endregion

    public Color GetSubtitleColorForSpeaker(SpeakerNames speakerName)
    {
        return GetSpeakerDefinition(speakerName).SubtitleColor;
    }
}
