/*
 * Places the lift in, or sends it between, the start area, the upgrade room and the arena, and
 * tracks where it is bound. A send parents the player to the lift, tweens the lift with its up or
 * down hash and starts the travel sounds. On arrival the player is reparented to the WorldRoot,
 * the sounds change, and the game flow and then the listeners are told. The Set calls only
 * teleport the lift, with no rider, sound or event.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArenaLiftManager : Singleton<ArenaLiftManager>
{
    public ArenaLift Lift;

    public Transform StartAreaPosition;
    public Transform UpgradeRoomPosition;
    public Transform ArenaPosition;

    // Enemies closer than this to the lift's place in the arena are moved out to it.
    public float PushEnemiesRadius;

    /// <summary>
    /// Where the lift is or is headed; on a send it changes at once, before arrival.
    /// </summary>
    private ArenaLiftPosition _liftTarget;
    private FirstPersonMover _rider;
    private WorldAudioSource _travelSound;

    public void SetToStartArea()
    {
        _liftTarget = ArenaLiftPosition.StartArea;
        Lift.transform.position = StartAreaPosition.position;
    }

    public void SetToUpgradeRoom()
    {
        _liftTarget = ArenaLiftPosition.UpgradeRoom;
        Lift.transform.position = UpgradeRoomPosition.position;
    }

    public void SendLiftToArena()
    {
        _liftTarget = ArenaLiftPosition.Arena;
        moveLift(ArenaPosition, Lift.MoveUpHash);
        Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.ArenaLiftStartedUp);
    }

    public void SendLiftToUpgradeRoom()
    {
        _liftTarget = ArenaLiftPosition.UpgradeRoom;
        moveLift(UpgradeRoomPosition, Lift.MoveDownHash);
    }

    public ArenaLiftPosition GetLiftTarget()
    {
        return _liftTarget;
    }

    public void PushEnemiesAwayFromLift()
    {
        List<Character> enemies = Singleton<CharacterTracker>.Instance.GetEnemyCharacters();
        for (int i = 0; i < enemies.Count; i++)
        {
            // Distance is measured flat. For example, with a radius of 5, an enemy 2 away is
            // pushed 3 further out, onto the circle.
            Vector3 offset = enemies[i].transform.position - ArenaPosition.position;
            offset.y = 0f;
            if (offset.magnitude < PushEnemiesRadius)
            {
                enemies[i].transform.position += offset.normalized * (PushEnemiesRadius - offset.magnitude);
            }
        }
    }

    // The player who entered rides along on the lift.
    private void moveLift(Transform target, ITweenHash hash)
    {
        // The rider is whoever the tracker names as the player at send time, and onLiftArrived
        // releases that same one.
        _rider = Singleton<CharacterTracker>.Instance.GetPlayer();
        _rider.transform.SetParent(Lift.transform, true);

        Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.LiftStarted, Lift.transform);
        // The looping travel sound is kept so it can be stopped on arrival.
        _travelSound = Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.LiftTravel, Lift.transform, 0f, true);

        Lift.GetComponent<ITweenMover>().MoveTo(target.position, hash, onLiftArrived);
    }

    private void onLiftArrived()
    {
        _rider.transform.SetParent(Singleton<WorldRoot>.Instance.transform, true);

        _travelSound.StopPlaying();
        Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.LiftArrived, Lift.transform);

        // Dispatched after the game flow has started or ended the round, which the listeners read.
        Singleton<GameFlowManager>.Instance.OnLiftArrived();
        Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.ArenaLiftArrived);
    }
}
