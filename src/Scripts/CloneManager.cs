/*
 * Changes the clone count stored in GameDataManager and drives CloneArea, speech and events from
 * it. CreateClone raises the count at once but builds the physical clone only after the upgrade UI
 * close delay plus 0.8.
 */
using UnityEngine;

public class CloneManager : Singleton<CloneManager>
{
    public CloneArea CloneArea;

    private bool _lastCloneInitiatedByPlayer;

    public void ResetData()
    {
        Singleton<GameDataManager>.Instance.SetNumClones(0);
        CloneArea.RemoveAllClones();
    }

    public int GetNumClones()
    {
        return Singleton<GameDataManager>.Instance.GetNumClones(); 
    }

    public void CreateClone(bool cloneInitiateByPlayer = true)
    {
        Singleton<GameDataManager>.Instance.IncreaseNumClones(1);

        // Shared with the delayed callback: if CreateClone is called twice within the delay, both
        // clones are created with the flag from the later call.
        _lastCloneInitiatedByPlayer = cloneInitiateByPlayer;
        Singleton<DelegateScheduler>.Instance.Schedule(closeUIAndCreatePhysicalClone, Singleton<UpgradeManager>.Instance.CloseUIDelay + 0.8f);
    }

    private void closeUIAndCreatePhysicalClone()
    {
        CloneArea.CreateNewClone(_lastCloneInitiatedByPlayer);
        Singleton<SpeechAudioManager>.Instance.PlayOneOffAudioClip("AnnounceCloneCreated", 0f);
        if (_lastCloneInitiatedByPlayer)
        {
            Singleton<SpeechAudioManager>.Instance.PlaySequence("PlayerCreatedClone", true, 2f);
        }
        Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.CloneCreated); 
    }

    public void OnPlayerKilledClone()
    {
        Singleton<GameDataManager>.Instance.IncreaseNumClones(-1);
        Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.RoundDefeat, 0f);
        // Speech is skipped when someone is already speaking, but the defeat sound always plays.
        if (!Singleton<SpeechAudioManager>.Instance.IsAnyoneSpeaking())
        {
            Singleton<SpeechAudioManager>.Instance.PlaySequence("PlayerKilledClone", true, 1f);
        }
        CloneArea.onPlayerKilledClone();
        Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.CloneDestroyed);
    }

    public void ActivateNextCloneAfterWait(float delay)
    { 
        // The count drops immediately, while the activation waits for delay.
        Singleton<GameDataManager>.Instance.IncreaseNumClones(-1);
        Singleton<DelegateScheduler>.Instance.Schedule(CloneArea.ActivateNextClone, delay);
    }
}
