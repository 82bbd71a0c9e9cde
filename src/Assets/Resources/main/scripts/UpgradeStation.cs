/*
 * Runs the upgrade machine in the world: it offers a press-E prompt near the player, grabs the
 * player into the robot's hand, moves the camera and opens the upgrade UI, then releases the
 * player. Control passes through callbacks: the spine rotation ends in onRotationComplete, the
 * camera move in onCameraMoved and the UI close in onUpgradeUIClosed. After a purchase, the public
 * release methods finish the sequence. Flags set on UpgradeCompleted choose which robot animation
 * plays and which tutorials are scheduled after release. _isHoldingPlayer and
 * _lastPlayerReleaseTime gate a new grab, and a game restart clears every flag.
 */
using UnityEngine;

public class UpgradeStation : MonoBehaviour
{
    //-----------------------------------------------------------------------------
    // Inspector
    //-----------------------------------------------------------------------------
    public GameObject UpgradePressE;
    public Transform PressETarget;
    public float MaxActivationDistance;

    public Animator RobotAnimator;
    public ITweenMover RobotSpine;
    public ITweenHash FacePlayerHash;
    public ITweenHash FaceForwardHash;

    public Transform PlayerHandParent;
    public float MoveToHandTime;

    public Transform UpgradeCamera;
    public float CameraMoveTime_Grab;
    public float CameraMoveTime_Release;
    public float CameraMoveTime_ReleaseAfterUpgrade;
    public float CameraMoveTime_Clone;

    public GameObject UpgradeAvailableLabel;
    public GameObject UpgradeNotAvailableLabel;

    public float WaitBetweenGrabs;

    /// <summary>
    /// Set by onUpgradeCompleted and read by onUpgradeUIClosed to choose the clone animation, the
    /// upgrade animation or an immediate release; clone wins when both are set.
    /// </summary>
    private bool _playUpgradeAnimationOnUIClosed;
    private bool _playCloneAnimationOnUIClosed;
    /// <summary>
    /// Each tutorial flag stays set from the purchase until its overlay is shown, and while any is
    /// set the E key cannot start a grab.
    /// </summary>
    private bool _showBowTutorialOnClose;
    private bool _showJetPackTutorialOnClose;
    private bool _showKickTutorialOnClose;
    private bool _isHoldingPlayer;
    /// <summary>
    /// A new grab needs Time.time to pass this plus WaitBetweenGrabs.
    /// </summary>
    private float _lastPlayerReleaseTime;

    //-----------------------------------------------------------------------------
    // MonoBehaviour Functions / Event Handlers
    //-----------------------------------------------------------------------------
    private void Start()
    {
        Singleton<GlobalEventManager>.Instance.AddEventListener(GlobalEvents.AvailableSkillPointsChanged, refreshUpgradeRobot);
        Singleton<GlobalEventManager>.Instance.AddEventListener(GlobalEvents.GameRestarted, onGameRestarted);
        Singleton<GlobalEventManager>.Instance.AddEventListener<UpgradeDescription>(GlobalEvents.UpgradeCompleted, onUpgradeCompleted);
    }

    private void OnDestroy()
    {
        Singleton<GlobalEventManager>.Instance.RemoveEventListener(GlobalEvents.AvailableSkillPointsChanged, refreshUpgradeRobot);
        Singleton<GlobalEventManager>.Instance.RemoveEventListener(GlobalEvents.GameRestarted, onGameRestarted);
        Singleton<GlobalEventManager>.Instance.RemoveEventListener<UpgradeDescription>(GlobalEvents.UpgradeCompleted, onUpgradeCompleted);
    }

    //-----------------------------------------------------------------------------
    // Private Functions
    //-----------------------------------------------------------------------------
    private void onGameRestarted()
    {
        //in case player exits while holding them or other flags are set
        _isHoldingPlayer = false;
        _showBowTutorialOnClose = false;
        _showKickTutorialOnClose = false;
        _showJetPackTutorialOnClose = false;
        _playUpgradeAnimationOnUIClosed = false;
        _playCloneAnimationOnUIClosed = false;

        refreshUpgradeRobot();
    }

    /// <summary>
    /// Both labels are hidden while the player is held; otherwise exactly one shows, depending on
    /// whether any skill point is available.
    /// </summary>
    private void refreshUpgradeRobot()
    {
        bool robotHasUpgrade = Singleton<UpgradeManager>.Instance.GetAvailableSkillPoints() > 0;
        RobotAnimator.SetBool("HasUpgrades", robotHasUpgrade);
        UpgradeAvailableLabel.SetActive(robotHasUpgrade && !_isHoldingPlayer);
        UpgradeNotAvailableLabel.SetActive(!robotHasUpgrade && !_isHoldingPlayer);
    }

    private void Update()
    {
        if (Singleton<GameFlowManager>.Instance.IsInCombat())
        {
            return;
        }

        //don't care about this if no player
        FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();

        if (player == null)
        {
            return;
        }

        //--------------------------------------
        //handle distance to player to enable/disable
        //--------------------------------------
        Vector3 distance = PressETarget.position - player.transform.position;
        // Vertical offset is dropped so only horizontal distance counts: offsets (3, 5, 4) give 5
        // rather than about 7.07.
        distance.y = 0f;

        if (distance.magnitude < MaxActivationDistance &&
            !Singleton<InputManager>.Instance.IsCursorEnabled() &&
            !_isHoldingPlayer &&
            Time.time > _lastPlayerReleaseTime + WaitBetweenGrabs)
        {
            // The position update and show animation run only on the frame the prompt turns on,
            // not while it stays visible.
            if (!UpgradePressE.gameObject.activeSelf)
            {
                UpgradePressE.gameObject.SetActive(true);
                UpgradePressE.GetComponent<FollowWorldTransform>().UpdatePosition();
                UpgradePressE.GetComponent<Animator>().Play("Show", 0, 0f);
            }

            if (Input.GetKeyDown(KeyCode.E) &&
                !_showBowTutorialOnClose &&
                !_showJetPackTutorialOnClose &&
                !_showKickTutorialOnClose)
            {
                activateUpgradeStation();
            }
        }
        else
        {
            UpgradePressE.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// _isHoldingPlayer is set first so refreshUpgradeRobot hides both labels and Update stops
    /// offering the prompt.
    /// </summary>
    private void activateUpgradeStation()
    {
        _isHoldingPlayer = true;

        FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
        player.SetJetPackKeyDown(false); //when using this machine, it's better to not have player's jetpack already firing
        player.SetJetpackEngaged(false);

        refreshUpgradeRobot(); //hide prompts

        Singleton<GameUIRoot>.Instance.SetEscMenuDisabled(true);
        Singleton<GameUIRoot>.Instance.SetCursorEnabledLockedOn(true);

        RobotAnimator.SetBool("GrabPlayer", true);

        //rotate the current rotation to face the player
        Vector3 distanceToPlayer = Singleton<CharacterTracker>.Instance.GetPlayerTransform().position - transform.position;
        float currentRotation = transform.eulerAngles.y;
        float targetRotation = WorldQueries.GetRotationYFromDirection(distanceToPlayer);
        // DeltaAngle gives the shortest signed turn, e.g. current 350 and target 10 yield 20
        // rather than -340, and the spine rotates by that offset.
        float diff = Mathf.DeltaAngle(currentRotation, targetRotation);
        RobotSpine.RotateTo(new Vector3(0f, diff, 0f), FacePlayerHash, onRotationComplete);

        // Ties this grab to the next closing of the upgrade UI.
        Singleton<GlobalEventManager>.Instance.AddEventListenerOnce(GlobalEvents.UpgradeUIClosed, onUpgradeUIClosed);
    }

    private void onRotationComplete()
    {
        FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();

        // A kinematic rigidbody is not moved by physics while held. SetParent with true keeps the
        // world pose, and MoveLocalToZero then slides the player onto the hand over
        // MoveToHandTime.
        player.GetComponent<Rigidbody>().isKinematic = true;
        player.transform.SetParent(PlayerHandParent, true);

        player.PlayGrabbedForUpgradeAnimation();

        MoveLocalToZero move = player.gameObject.AddComponent<MoveLocalToZero>();
        move.StartMoving(MoveToHandTime);

        RobotSpine.RotateTo(new Vector3(0f, 0f, 0f), FaceForwardHash, null);
    }

    /// <summary>
    /// The UI opens only after the camera reaches UpgradeCamera, through onCameraMoved.
    /// </summary>
    public void ReparentPlayerCamera()
    {
        FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();

        player.ReparentCamera(UpgradeCamera, CameraMoveTime_Grab, onCameraMoved);
        player.PlayGrabbedForUpgradeCameraAnimation();
    }

    private void onUpgradeUIClosed()
    {
        // Both flags are cleared because a Clone purchase and other purchases can happen in one
        // visit. In both animation branches, release is left to ReleasePlayerAfterClone or
        // ReleasePlayerAfterUpgrade.
        if (_playCloneAnimationOnUIClosed)
        {
            _playCloneAnimationOnUIClosed = false;
            _playUpgradeAnimationOnUIClosed = false;

            FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();

            player.RestoreCameraAnimation();
            player.MovePlayerCameraBack(CameraMoveTime_Clone);

            RobotAnimator.Play("MakeClone", 0, 0f);
        }
        else if (_playUpgradeAnimationOnUIClosed)
        {
            RobotAnimator.Play("PerformUpgrade", 0, 0f);
            _playUpgradeAnimationOnUIClosed = false;
        }
        else
        {
            // Closing without a purchase releases at once, using CameraMoveTime_Release rather
            // than the after-upgrade time.
            releasePlayerAndRestoreCamera(false);
        }
    }

    private void onCameraMoved()
    {
        Singleton<GameUIRoot>.Instance.UpgradeUI.Show();
    }

    private void onUpgradeCompleted(UpgradeDescription upgrade)
    {
        // Any clone purchase sets the clone flag and any other purchase sets the upgrade flag;
        // both can be set before the UI closes.
        if (upgrade is CloneUpgrade)
        {
            _playCloneAnimationOnUIClosed = true;
        }
        else
        {
            _playUpgradeAnimationOnUIClosed = true;
        }

        // A tutorial is queued only if its overlay has not been seen; the seen mark is written
        // when the release schedules it.
        if (upgrade.UpgradeType == UpgradeType.BowUnlock &&
            !Singleton<SettingsManager>.Instance.HasSeenTutorialOverlayBow())
        {
            _showBowTutorialOnClose = true;
        }

        if (upgrade.UpgradeType == UpgradeType.Jetpack &&
            !Singleton<SettingsManager>.Instance.HasSeenJetpackTutorial())
        {
            _showJetPackTutorialOnClose = true;
        }

        if (upgrade.UpgradeType == UpgradeType.KickUnlock &&
            !Singleton<SettingsManager>.Instance.HasSeenKickTutorial())
        {
            _showKickTutorialOnClose = true;
        }
    }

    public void ReleasePlayerAfterClone()
    {
        ReleasePlayerAfterUpgrade();
    }

    /// <summary>
    /// Turns the player to the negated station yaw, applies RollbackAsIfKicked and releases with
    /// the after-upgrade camera time. It then sets the player's z to the station's z, keeping x and
    /// y.
    /// </summary>
    public void ReleasePlayerAfterUpgrade()
    {
        FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();

        player.transform.eulerAngles = new Vector3(0f, -transform.eulerAngles.y, 0f);
        player.RollbackAsIfKicked();

        releasePlayerAndRestoreCamera(true);
        refreshUpgradeRobot();

        player.transform.position = new Vector3(player.transform.position.x, player.transform.position.y, transform.position.z);
    }

    private void releasePlayerAndRestoreCamera(bool performedUpgrade)
    {
        // Starts the WaitBetweenGrabs cooldown checked in Update.
        _lastPlayerReleaseTime = Time.time;

        FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();

        player.ClearCameraLookAtTarget();
        player.MovePlayerCameraBack(performedUpgrade ? CameraMoveTime_ReleaseAfterUpgrade : CameraMoveTime_Release);
        player.RestoreCameraAnimation();

        player.GetComponent<Rigidbody>().isKinematic = false;
        player.transform.SetParent(Singleton<WorldRoot>.Instance.transform, true);

        // The pose was kept from the hand when unparenting, so pitch and roll are cleared and only
        // yaw remains.
        player.transform.eulerAngles = new Vector3(0f, player.transform.eulerAngles.y, 0f);

        player.StopGrabbedForUpgradeAnimation();
        
        // _isHoldingPlayer must be false before refreshUpgradeRobot so the labels come back.
        RobotAnimator.SetBool("GrabPlayer", false);
        _isHoldingPlayer = false;

        refreshUpgradeRobot();

        Singleton<GameUIRoot>.Instance.SetEscMenuDisabled(false);
        Singleton<GameUIRoot>.Instance.SetCursorEnabledLockedOn(false);

        //give a slight delay on this so player can reorient
        if (_showBowTutorialOnClose)
        {
            // Each overlay appears one second later and is marked seen right away; its flag stays
            // set until then, so E cannot start a grab in between.
            Singleton<DelegateScheduler>.Instance.Schedule(showBowTutorial, 1f);
            Singleton<SettingsManager>.Instance.MarkTutorialOverlayBowSeen();
        }
        if (_showJetPackTutorialOnClose)
        {
            Singleton<DelegateScheduler>.Instance.Schedule(showJetPackTutorial, 1f);
            Singleton<SettingsManager>.Instance.MarkTutorialOverlayJetpackSeen();
        }
        if (_showKickTutorialOnClose)
        {
            Singleton<DelegateScheduler>.Instance.Schedule(showKickTutorial, 1f);
            Singleton<SettingsManager>.Instance.MarkTutorialOverlayKickSeen();
        }
    }

    private void showBowTutorial()
    {
        // Clearing the flag lets E start a grab again, once the other tutorial flags are also
        // clear.
        _showBowTutorialOnClose = false;
        Singleton<GameUIRoot>.Instance.TutorialOverlayBow.Show();
    }

    private void showJetPackTutorial()
    {
        _showJetPackTutorialOnClose = false;
        Singleton<GameUIRoot>.Instance.TutorialOverlayJetpack.Show();
    }

    private void showKickTutorial()
    {
        _showKickTutorialOnClose = false;
        Singleton<GameUIRoot>.Instance.TutorialOverlayKick.Show();
    }
}
