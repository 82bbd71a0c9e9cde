using UnityEngine;

// Moves a speaker while it talks; SpeechAudioManager drives it. A MonoBehaviour so that SpeakerDefinition can reference it.
public abstract class ISpeechAnimator : MonoBehaviour
{
    public abstract void PlaySpeechAnimation(float duration);

    public abstract void SetIntensity(float intensity);
}
