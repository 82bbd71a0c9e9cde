using UnityEngine;
using System.Collections;

public class CutSceneManager : Singleton<CutSceneManager>
{
    // Appears when the last story level is won, to lower the garbage forcefield.
    public GameObject Ghost;

    // How long a new player stands in the start area while its robot is built.
    public float ConstructionTime;

    private AudioClipDefinition[] _musicOverride;

    public void HideCutsceneGameObjects()
    {
        Ghost.SetActive(false);
    }

    public void StartConstructionSequence(FirstPersonMover player)
    {
        player.GetComponent<PlayerInputController>().enabled = false;
        StartCoroutine(runConstructionSequence(player));
    }

    private IEnumerator runConstructionSequence(FirstPersonMover player)
    {
        yield return new WaitForSeconds(ConstructionTime);

        // The game may have been reset while the player was being built.
        if (player == null)
        {
            yield break;
        }

        player.GetCharacterModel().DestroyConstructionProps();
        player.GetComponent<PlayerInputController>().enabled = true;
        player.PlayCloneActivationAnimation();
        Singleton<GameFlowManager>.Instance.PlayCurrentLevelIntroSpeech();
    }

    public AudioClipDefinition[] GetAndClearMusicOverride()
    {
        AudioClipDefinition[] musicOverride = _musicOverride;
        _musicOverride = null;
        return musicOverride;
    }

    // The end of the story: the ghost lowers the forcefield and the win is shown.
    public void ShowGhostLowerForcefield()
    {
        Ghost.SetActive(true);
        Singleton<GarbageManager>.Instance.DisableGarbageForcefield();

        Singleton<GameUIRoot>.Instance.ShowYouWinMessage();
        Singleton<GameUIRoot>.Instance.WinLoseDialog.ShowWin();
        Singleton<GameUIRoot>.Instance.GhostWinUI.gameObject.SetActive(true);
        Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();
    }
}
