/*
 * Drives the arena camera. SnapToView copies a target's pose and field of view at once, while
 * PanToView tweens to it through ITweenMover. Lift arrivals and game restarts toggle a preview
 * mode. In that mode Update pans across every living enemy and then to a wide shot, each step on a
 * random timer. When the camera reaches an enemy, that character is made to jump and kick through
 * its input setters. The focus list, index and timer are shared state, and
 * SetArenaPreviewModeActive resets them so Update rebuilds the list on its next frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArenaCameraManager : Singleton<ArenaCameraManager>
{
    public MinMaxRange TimeBetweenEnemyFocuses;
    public Vector3 EnemyFocusOffset;
    public Vector3 EnemyFocusRotation;
    public float EnemyFocusFieldOfView;
    public Transform ArenaCameraTransform;
    public Camera ArenaCamera;
    public ITweenMover ArenaCameraMover;
    public ArenaCameraTarget CommentatorTarget;
    public ArenaCameraTarget CommentatronTarget;
    public ArenaCameraTarget AnalysisBotTarget;

    public ArenaCameraTarget WideArenaTarget;
    public ArenaCameraTarget TitleScreenTarget;
    public ArenaCameraTarget CommentatorZoomOutTarget;
    public ArenaCameraTarget EnemyApproachGroundTarget;

    public ArenaCameraTarget EmperorSpeechTarget;
    public ArenaCameraTarget EmperorSpeechTargetZoomedOut;
    public ITweenHash EmperorZoomOutHash;

    public Camera TitleScreenCamera;

    public GameObject ComingUpUI;

    public ITweenHash PanHash;
    public ITweenHash EnemyFocusPanHash;

    /// <summary>
    /// A null _arenaFocusTargets means the preview list has not been built yet; _focusIndex runs
    /// from 0 up to the list's Count, where Count selects the wide shot.
    /// </summary>
    private bool _isInArenaPreviewMode;
    private List<Transform> _arenaFocusTargets;
    private float _timeToFocusOnNextTarget;
    private int _focusIndex;

    /// <summary>
    /// Read by onCameraArrivedAtTarget, so it is set before the enemy pan starts.
    /// </summary>
    private Character _lastCharacterFocusedOn;

    private void Start()
    {
        Singleton<GlobalEventManager>.Instance.AddEventListener(GlobalEvents.ArenaLiftArrived, onArenaLiftArrived);
        Singleton<GlobalEventManager>.Instance.AddEventListener(GlobalEvents.GameRestarted, onGameRestarted);
    }

    private void OnDestroy()
    {
        Singleton<GlobalEventManager>.Instance.RemoveEventListener(GlobalEvents.ArenaLiftArrived, onArenaLiftArrived);
        Singleton<GlobalEventManager>.Instance.RemoveEventListener(GlobalEvents.GameRestarted, onGameRestarted);
    }

    /// <summary>
    /// Turns preview mode on when the lift already targets the upgrade room at start-up; afterwards
    /// onArenaLiftArrived keeps the mode in step with the lift.
    /// </summary>
    private void OnPostStart()
    {
        if (Singleton<ArenaLiftManager>.Instance.GetLiftTarget() == ArenaLiftPosition.UpgradeRoom)
        {
            SetArenaPreviewModeActive(true);
        }
    }

    private void onArenaLiftArrived()
    { 
        SetArenaPreviewModeActive(Singleton<ArenaLiftManager>.Instance.GetLiftTarget() == ArenaLiftPosition.UpgradeRoom);
    }

    private void onGameRestarted()
    {
        SetArenaPreviewModeActive(false);
    }

    /// <summary>
    /// Clearing the list makes Update snapshot the current enemies again, so enemies spawned since
    /// the last activation are included.
    /// </summary>
    public void SetArenaPreviewModeActive(bool active)
    {
        _arenaFocusTargets = null;
        _isInArenaPreviewMode = active;
        ComingUpUI.gameObject.SetActive(active);
        _focusIndex = 0;
    }

    public void ShowTitleScreenCamera()
    {
        SnapToView(TitleScreenTarget);
        TitleScreenCamera.gameObject.SetActive(true);
    }

    public void HideTitleScreenCamera()
    {
        SnapToView(CommentatorTarget);
        TitleScreenCamera.gameObject.SetActive(false);
    }

    public void SnapToView(ArenaCameraTarget cameraTarget)
    {
        ArenaCameraTransform.position = cameraTarget.transform.position;
        ArenaCameraTransform.eulerAngles = cameraTarget.transform.eulerAngles;
        ArenaCamera.fieldOfView = cameraTarget.TargetFieldOfView;
    }

    /// <summary>
    /// Uses the default PanHash; the overload below takes any other tween hash.
    /// </summary>
    public void PanToView(ArenaCameraTarget cameraTarget)
    {
        PanToView(cameraTarget, PanHash);
    }

    public void PanToView(ArenaCameraTarget cameraTarget, ITweenHash panHash)
    {
        ArenaCameraMover.MoveTo(cameraTarget.transform.position, panHash);
        ArenaCameraMover.RotateTo(cameraTarget.transform.eulerAngles, panHash);
        ArenaCameraMover.FieldOfViewTo(cameraTarget.TargetFieldOfView, panHash);
    }

    private void Update()
    {
        if (_isInArenaPreviewMode)
        {
            // The first preview frame only builds the list and schedules the first focus; no pan
            // happens on that frame.
            if (_arenaFocusTargets == null)
            { 
                // Initialize
                _arenaFocusTargets = new List<Transform>();
                List<Character> enemies = Singleton<CharacterTracker>.Instance.GetEnemyCharacters();
                for (int i = 0; i < enemies.Count; i++)
                {
                    _arenaFocusTargets.Add(enemies[i].transform);
                }
                _timeToFocusOnNextTarget = Time.time + TimeBetweenEnemyFocuses.GetRandomValue();
            }
            else if (Time.time > _timeToFocusOnNextTarget)
            {
                // Example with 3 enemies: indexes 0, 1 and 2 pan to each enemy, 3 pans wide, then
                // 4 exceeds Count and wraps to 0. With no enemies, every step is the wide shot.
                if (_focusIndex == _arenaFocusTargets.Count)
                {
                    PanToView(WideArenaTarget);
                }
                else
                {
                    // The enemy pan adds EnemyFocusOffset to the enemy's position but uses the
                    // fixed EnemyFocusRotation rather than the enemy's facing, and hands
                    // onCameraArrivedAtTarget to MoveTo.
                    _lastCharacterFocusedOn = _arenaFocusTargets[_focusIndex].GetComponent<Character>();
                    ArenaCameraMover.MoveTo(_arenaFocusTargets[_focusIndex].position + EnemyFocusOffset, EnemyFocusPanHash, onCameraArrivedAtTarget);
                    ArenaCameraMover.RotateTo(EnemyFocusRotation, EnemyFocusPanHash);
                    ArenaCameraMover.FieldOfViewTo(EnemyFocusFieldOfView, EnemyFocusPanHash);
                }
                _focusIndex++;
                if (_focusIndex > _arenaFocusTargets.Count)
                {
                    _focusIndex = 0;
                }
                _timeToFocusOnNextTarget = Time.time + TimeBetweenEnemyFocuses.GetRandomValue();
            }
        }
    }

    /// <summary>
    /// Makes the focused enemy show off: it jumps at once, starts the SpinKickForward leg animation
    /// after 0.1, presses attack at 0.5 and releases it at 0.6. Only FirstPersonMover characters do
    /// this; other characters are ignored.
    /// </summary>
    private void onCameraArrivedAtTarget()
    {
        if (_lastCharacterFocusedOn == null)
        {
            return;
        }
        FirstPersonMover firstPersonMover = _lastCharacterFocusedOn as FirstPersonMover;
        if (firstPersonMover != null)
        {
            firstPersonMover.SetJumpKeyDown(true);
            Singleton<DelegateScheduler>.Instance.Schedule(() =>
            {
                firstPersonMover.GetCharacterModel().PlayLegs("SpinKickForward");
            }, 0.1f);

            Singleton<DelegateScheduler>.Instance.Schedule(() =>
            {
                firstPersonMover.SetAttackKeyDown(true);
            }, 0.5f);

            Singleton<DelegateScheduler>.Instance.Schedule(() =>
            {
                firstPersonMover.SetAttackKeyDown(false);
            }, 0.6f);
        }
    }

    /// <summary>
    /// Does nothing when the tracker has no player, and completeCallback is then never invoked.
    /// </summary>
    public void ReparentPlayerCamera(float travelTime, System.Action completeCallback = null)
    {
        FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
        if (player != null)
        {
            player.ReparentCamera(ArenaCamera.transform, travelTime, completeCallback);
        }
    }
}
