/*
 * Makes an enemy speak idle lines at random intervals, or a requested line on demand, played at
 * its transform through SpeechAudioManager. EnemySpeechManager tracks how many enemies are
 * speaking and when the last one started. isGoodTimeToSpeak consults it to avoid overlapping with
 * other speakers or with scripted dialogue. The speaking flag is cleared only by the done callback
 * of the returned WorldAudioSource.
 */
using UnityEngine;

public class EnemySpeaker : MonoBehaviour
{
    public string IdleSpeechName;
    public bool WaitForOtherSpeakersToFinish = true;
    public MinMaxRange WaitBetweenIdleSpeak;
    /// <summary>
    /// Any value of 0 or below turns off the global cooldown check.
    /// </summary>
    public float MinTimeSinceLastGlobalSpeech = -1;
    public float MaxDistanceMultiplier = 1f;

    private float _nextTimeToSpeakIdle;
    private bool _isSpeaking;

    // Use this for initialization
    private void Start()
    {
        _nextTimeToSpeakIdle = Time.time + WaitBetweenIdleSpeak.GetRandomValue();
    }

    // Update is called once per frame
    private void Update()
    {
        if (_isSpeaking == false && Time.time > _nextTimeToSpeakIdle)
        {
            if (isGoodTimeToSpeak() == false)
            {
                // A bad moment reschedules a new random wait instead of retrying every frame.
                _nextTimeToSpeakIdle = Time.time + WaitBetweenIdleSpeak.GetRandomValue();
            }
            else
            {
                PlaySpeech(IdleSpeechName);
            }
        }
    }

    public void PlaySpeechIfGoodTime(string speechName)
    {
        if (_isSpeaking == false && isGoodTimeToSpeak())
        {
            PlaySpeech(speechName);
        }
    }

    private bool isGoodTimeToSpeak()
    {
        if (MinTimeSinceLastGlobalSpeech > 0
            && Singleton<EnemySpeechManager>.Instance.GetTimeSinceLastSpeech() < MinTimeSinceLastGlobalSpeech)
        {
            return false;
        }

        return WaitForOtherSpeakersToFinish == false || Singleton<EnemySpeechManager>.Instance.IsGoodTimeToSpeak();
    }

    public void PlaySpeech(string speechName)
    {
        if (_isSpeaking)
        {
            return;
        }

        // The flag guards against overlap until the done callback fires, and Update skips idle
        // speech meanwhile.
        _isSpeaking = true;
        WorldAudioSource source = Singleton<SpeechAudioManager>.Instance.PlayClipAtTransform(speechName,
                                                                                             transform,
                                                                                             0f,
                                                                                             MaxDistanceMultiplier);
        source.SetDoneCallback(onSpeechDone);
        // Every start here is paired with OnSpeechEnded in onSpeechDone, which keeps the shared
        // speaker count balanced.
        Singleton<EnemySpeechManager>.Instance.OnSpeechStarted();
    }

    private void onSpeechDone()
    {
        _isSpeaking = false;
        _nextTimeToSpeakIdle = Time.time + WaitBetweenIdleSpeak.GetRandomValue();
        Singleton<EnemySpeechManager>.Instance.OnSpeechEnded();
    }
}
