/*
 * Shows the current sentence's text in the speaker's subtitle color whenever a sentence starts,
 * and clears the text when a sequence finishes or a clip is cancelled. It subscribes to these
 * global events in Start and unsubscribes in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class SubtitleTextField : MonoBehaviour
{
    public Text TextField;

	// Use this for initialization
	void Start ()
	{
	    Singleton<GlobalEventManager>.Instance.AddEventListener(GlobalEvents.SpeechSentenceStarted, onSpeechSentenceStarted);
        Singleton<GlobalEventManager>.Instance.AddEventListener(GlobalEvents.SpeechSequenceFinished, onSpeechSequenceFinishedOrCancelled);
        Singleton<GlobalEventManager>.Instance.AddEventListener(GlobalEvents.SpeechSentenceCancelled, onSpeechSequenceFinishedOrCancelled);
        TextField.text = string.Empty;
	}

    void OnDestroy()
    {
        Singleton<GlobalEventManager>.Instance.RemoveEventListener(GlobalEvents.SpeechSentenceStarted, onSpeechSentenceStarted);
        Singleton<GlobalEventManager>.Instance.RemoveEventListener(GlobalEvents.SpeechSequenceFinished, onSpeechSequenceFinishedOrCancelled);
        Singleton<GlobalEventManager>.Instance.RemoveEventListener(GlobalEvents.SpeechSentenceCancelled, onSpeechSequenceFinishedOrCancelled);
    }

    void onSpeechSequenceFinishedOrCancelled()
    {
        TextField.text = string.Empty;
    }

    void onSpeechSentenceStarted()
    {
        // With subtitles off, the previous text stays until the next clear event; since the field
        // starts empty, it normally stays empty.
        if (Singleton<SettingsManager>.Instance.ShouldShowSubtitles() == false)
            return;

        // SpeechAudioManager raises this event before advancing its index, so this is the sentence
        // just started.
        SpeechSentence sentence = Singleton<SpeechAudioManager>.Instance.GetCurrentSentence();
        if (sentence != null)
        {
            TextField.text = sentence.SpeechText;
            TextField.color = Singleton<SpeechAudioManager>.Instance.GetSubtitleColorForSpeaker(sentence.SpeakerName);
            // Each new line pops in from half size to full over 0.5 s, multiplied by the time
            // scale at that moment.
            transform.localScale = Vector3.one * 0.5f;
            iTween.ScaleTo(gameObject, Vector3.one, 0.5f * Time.timeScale);
        }
    }
}
