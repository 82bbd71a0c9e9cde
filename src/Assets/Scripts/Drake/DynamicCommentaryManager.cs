/*
 * Plays a one-time remark through SpeechAudioManager the first time an environment blade fails to
 * cut, if no dialogue is running. The flag is reset on each LevelSpawned event, so the remark can
 * come once per level.
 */
using UnityEngine;

public class DynamicCommentaryManager : Singleton<DynamicCommentaryManager>
{
    private bool _hasCommentedOnSpidertronBeingImmuneToSawBlades;

    void Start()
    {
        Singleton<GlobalEventManager>.Instance.AddEventListener(GlobalEvents.EnvironmentBladeFailedToCut, onEnvironmentFailedToCut);
        Singleton<GlobalEventManager>.Instance.AddEventListener(GlobalEvents.LevelSpawned, onLevelSpawned);
    }

    void OnDestroy()
    {
        Singleton<GlobalEventManager>.Instance.RemoveEventListener(GlobalEvents.EnvironmentBladeFailedToCut, onEnvironmentFailedToCut);
        Singleton<GlobalEventManager>.Instance.RemoveEventListener(GlobalEvents.LevelSpawned, onLevelSpawned);
    }

    private void onLevelSpawned()
    {
        _hasCommentedOnSpidertronBeingImmuneToSawBlades = false;
    }

    private void onEnvironmentFailedToCut()
    {
        // A failed cut while dialogue is running neither queues the remark nor sets the flag, so a
        // later failure can still trigger it.
        if (Singleton<SpeechAudioManager>.Instance.IsAnyoneSpeaking() == false &&
            _hasCommentedOnSpidertronBeingImmuneToSawBlades == false)
        {
            _hasCommentedOnSpidertronBeingImmuneToSawBlades = true;
            Singleton<SpeechAudioManager>.Instance.PlaySequence("SpidertronIsImmuneToSawblades");
        }
    }
}
