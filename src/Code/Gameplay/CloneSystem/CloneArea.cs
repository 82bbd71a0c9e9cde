/*
 * Manages a line of inactive player clones that starts at PlayerEndPoint. On each game restart it
 * destroys the old clones and respawns as many as CloneManager reports. CreateNewClone plays a
 * door sequence that walks one new clone into line, and ActivateNextClone hands control to the
 * most recently added clone. Every clone is created by spawnClone, which appends it to _clones, so
 * the list follows spawn order and its last entry is the next to be activated.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class CloneArea : MonoBehaviour
{
    public Animator DoorAnimator;
    public GameObject DoorCollider;
    public Transform PlayerSpawnPoint;
    public Transform PlayerEndPoint;
    public Vector3 CloneRotation;
    public Vector3 DistanceBetweenClones;

    /// <summary>
    /// Clones still waiting in line, oldest first; ActivateNextClone takes from the end.
    /// </summary>
    private List<FirstPersonMover> _clones;

    private void Awake()
    {
        _clones = new List<FirstPersonMover>();
    }

    void Start()
    {
        // Paired with the removal in OnDestroy so that a destroyed area stops receiving restart
        // events.
        Singleton<GlobalEventManager>.Instance.AddEventListener(GlobalEvents.GameRestarted, onNewGameStarted);
    }

    private void OnDestroy()
    {
        Singleton<GlobalEventManager>.Instance.RemoveEventListener(GlobalEvents.GameRestarted, onNewGameStarted);
    }

    private void onNewGameStarted()
    {
        RemoveAllClones();
        int numClones = Singleton<CloneManager>.Instance.GetNumClones();
    
        // On restart, clones are placed directly on their slots with no walk-in; slot i lies i
        // steps of DistanceBetweenClones beyond PlayerEndPoint.
        for (int i = 0; i < numClones; i++)
        {
            FirstPersonMover clone = spawnClone();
            clone.transform.position = getClonePosition(i);
        }
    }

    public void RemoveAllClones()
    {
        for (int i = 0; i < _clones.Count; i++)
        {
            Destroy(_clones[i].gameObject);
        }

        // Destroy only takes effect at the end of the frame, but the list is emptied at once so no
        // dead references stay queued.
        _clones.Clear();
    }

    public void onPlayerKilledClone()
    {
        // Walks backwards so that RemoveAt does not shift entries not yet visited; dead clones
        // leave the line, but their objects are not destroyed here.
        for (int i = _clones.Count - 1; i >= 0; i--)
        {
            if (!_clones[i].IsAlive())
            {
                _clones.RemoveAt(i);
            }
        }
    }

    public void CreateNewClone(bool initiatedByPlayer)
    {
        StartCoroutine(RunCloneSequence(initiatedByPlayer));
    }

    private IEnumerator RunCloneSequence(bool initiatedByPlayer)
    {
        DoorAnimator.Play("Open");
        DoorCollider.SetActive(false);

        FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();

        if (initiatedByPlayer)
        {
            player.SetCameraLookAtTarget(DoorAnimator.transform);
        }

        // Timeline: the door opens at 0 s and the clone spawns at 0.5 s, then takes 2 s to reach
        // its slot. The door and its collider close at 1 s while the clone is still moving, and a
        // player-started sequence releases the camera at 1.5 s.
        yield return new WaitForSeconds(0.5f);

        FirstPersonMover clone = spawnClone();
        // The slot comes from CloneManager's count, not from _clones.Count; a count of 3 sends the
        // clone to slot 2.
        int cloneNum = Singleton<CloneManager>.Instance.GetNumClones();

        iTween.MoveTo(clone.gameObject, getClonePosition(cloneNum - 1), 2.0f);

        if (initiatedByPlayer)
        {
            player.SetCameraLookAtTarget(clone.transform);
        }

        yield return new WaitForSeconds(0.5f);

        DoorAnimator.Play("Close");
        DoorCollider.SetActive(true);

        yield return new WaitForSeconds(0.5f);

        if (initiatedByPlayer)
        {
            player.ClearCameraLookAtTarget();
        }
    }

    private Vector3 getClonePosition(int cloneIndex)
    {
        // Example: PlayerEndPoint at (0,0,0) with DistanceBetweenClones (1.5,0,0) puts slot 2 at
        // (3,0,0).
        return PlayerEndPoint.position + (DistanceBetweenClones * cloneIndex);
    }

    private FirstPersonMover spawnClone()
    {
        FirstPersonMover clone = Singleton<GameFlowManager>.Instance.SpawnPlayer(PlayerSpawnPoint, true, false);

        // Reparents under WorldRoot and keeps the world position, then makes the body a passive
        // sword holder with no camera or input until it is activated.
        clone.transform.SetParent(Singleton<WorldRoot>.Instance.transform, true);
        clone.transform.eulerAngles = CloneRotation;
        clone.IsNeutral = true;
        clone.SetCameraEnabled(false);
        clone.GetComponent<PlayerInputController>().enabled = false;
        clone.SetEquippedWeaponType(WeaponType.Sword);

        clone.gameObject.AddComponent<CloneUpgradeRoomController>();

        _clones.Add(clone);
        return clone;
    }

    public void ActivateNextClone()
    {
        // Removes the object holding the camera tagged MainCamera before the clone's own camera is
        // switched on.
        if(Camera.main != null)
        {
            Destroy(Camera.main.gameObject);
        }

        // Needs at least one queued clone; the newest is taken out of the line so it cannot be
        // activated twice.
        FirstPersonMover lastClone = _clones[_clones.Count - 1];
        _clones.RemoveAt(_clones.Count - 1);

        lastClone.SetCameraEnabled(true);
        lastClone.GetComponent<PlayerInputController>().enabled = true;
        lastClone.IsNeutral = false;
        lastClone.PlayCloneActivationAnimation();

        Singleton<CharacterTracker>.Instance.SetPlayer(lastClone);
        Singleton<ArenaLiftManager>.Instance.PushEnemiesAwayFromLift();
        Singleton<ArenaLiftManager>.Instance.SetToUpgradeRoom();

        Singleton<SpeechAudioManager>.Instance.PlayOneOffAudioClip("AnnounceCloneActivated", 0.5f);
    }
}
