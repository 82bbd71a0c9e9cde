/*
 * Counts enemy lines playing now and when the last one started. IsGoodTimeToSpeak is true only
 * when no enemy line is playing and no SpeechAudioManager sequence is running.
 */
using UnityEngine;

public class EnemySpeechManager : Singleton<EnemySpeechManager>
{
    private int _speakerCount;
    private float _lastSpeechTime;

    public void OnSpeechStarted()
    {
        _speakerCount++;
        _lastSpeechTime = Time.time;
    }

    public void OnSpeechEnded()
    {
        _speakerCount--;
    }

    public bool IsGoodTimeToSpeak()
    {
        return _speakerCount == 0 && Singleton<SpeechAudioManager>.Instance.IsAnyoneSpeaking() == false;
    }

    public float GetTimeSinceLastSpeech()
    {
        return Time.time - _lastSpeechTime;
    }
}
