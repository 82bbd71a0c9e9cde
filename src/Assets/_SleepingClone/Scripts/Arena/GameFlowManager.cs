/*
 * Drives the game's top-level loop. Start initializes the other managers and shows the title
 * screen. A Start*ModeGame call records the mode and spawns the level and player, and after that
 * lift movement and character deaths advance each round. Three flags carry round state between
 * these callbacks: _hasRoundStarted is set when the lift reaches the arena, _hasWonRound when the
 * last enemy dies, and _hasPlayerDied when the player dies with clones left. OnPlayerEnteredLift
 * and OnLiftArrived branch on those flags, and setUpNextLevel clears them so the next arrival
 * starts combat again. The Reset methods rebuild player and level without going through the title
 * screen.
 */
using UnityEngine;

public class GameFlowManager : Singleton<GameFlowManager>
{
    public FirstPersonMover PlayerPrefab;

    public Transform StartRoomSpawnPoint;
    public Transform UpgradeRoomSpawnPoint;
    public Transform ArenaPlayerRestorePosition;

    /// <summary>
    /// Seconds after a round ends before the commentary sequence, the announcer clip and, on
    /// victory, the victory music start; each is scheduled separately, so their order follows only
    /// from these values.
    /// </summary>
    public float CommentatorDelayAfterRoundEnd;
    public float AnnouncerDelayAfterRoundEnd;
    public float VictoryMusicDelayAfterRoundEnd;

    /// <summary>
    /// True from the lift's arrival in the arena until the next level is set up, the game is reset,
    /// or the player dies with clones left; IsInCombat reports it and both lift callbacks branch on
    /// it.
    /// </summary>
    private bool _hasRoundStarted = false;
    /// <summary>
    /// Set when the last enemy dies; it keeps the victory branch of onCharacterKilled from running
    /// twice and lets OnPlayerEnteredLift send the lift back to the upgrade room.
    /// </summary>
    private bool _hasWonRound = false;
    /// <summary>
    /// Set when the player dies but a clone takes over, so the next lift trip to the arena does not
    /// destroy garbage; a victory clears it.
    /// </summary>
    private bool _hasPlayerDied = false;

    /// <summary>
    /// None until a Start*ModeGame method runs; Endless and Twitch share most branches below, while
    /// Story uses per-level speech and the loss dialog.
    /// </summary>
    private GameMode _gameMode;

    public bool IsInCombat()
    {
        return _hasRoundStarted;
    }

	public bool IsStoryMode()
    {
		return _gameMode == GameMode.Story;
	}

	private void Start()
    {
		// From here on every character death is routed to onCharacterKilled, which decides clone
		// swaps, defeats and victories.
		Singleton<GlobalEventManager>.Instance.AddEventListener<Character>(GlobalEvents.CharacterKilled, onCharacterKilled);

		_gameMode = GameMode.None;

		// The human facts spreadsheet is parsed first, because GenerateNewHumanFacts needs its
		// name and occupation lists.
		Singleton<HumanFactsManager>.Instance.Initialize();
        Singleton<GameDataManager>.Instance.Initialize();
        Singleton<MetagameProgressManager>.Instance.Initialize();
        Singleton<EmperorArrivalManager>.Instance.Initialize();
        Singleton<CutSceneManager>.Instance.HideCutsceneGameObjects();
        Singleton<SettingsManager>.Instance.Initialize();
        Singleton<AudioManager>.Instance.Initialize();
        Singleton<SpeechAudioManager>.Instance.Initialize();
		Singleton<TwitchManager>.Instance.Initialize();
		Singleton<SeveredVolumeGenerator>.Instance.Initialize();

		// Save data that failed to load and could not be recovered is listed in a dialog shown
		// over the title screen; startup continues either way.
		var dataCorruptList = Singleton<DataRepository>.Instance.GetLoadedDataCorruptWithNoRecovery();
		if (dataCorruptList.Count > 0)
        {
            Singleton<GameUIRoot>.Instance.SaveDataResetDialog.Show(dataCorruptList);
        }

        ShowTitleScreen();
    }

    public void ShowTitleScreen()
    {
        // Any speech sequence still playing is stopped before the title screen appears.
        Singleton<SpeechAudioManager>.Instance.StopCurrentSequence();

        Singleton<ArenaCameraManager>.Instance.ShowTitleScreenCamera();
        Singleton<GameUIRoot>.Instance.EnergyUI.Hide();
        Singleton<GameUIRoot>.Instance.CloneUI.Hide();
        Singleton<GameUIRoot>.Instance.TitleScreenUI.Show();
        Singleton<GameUIRoot>.Instance.FeedbackOverlay.Hide();
        Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();
        Singleton<GameUIRoot>.Instance.WinLoseDialog.Hide();
        Singleton<EmperorArrivalManager>.Instance.SetBattleCruiserVisible(false);
    }

    /// <summary>
    /// Reverses ShowTitleScreen: switches camera and HUD back to gameplay, resets the difficulty
    /// shift display and shows the battle cruiser.
    /// </summary>
    public void HideTitleScreen()
    {
        Singleton<ArenaCameraManager>.Instance.HideTitleScreenCamera();
        Singleton<GameUIRoot>.Instance.EnergyUI.Show();
        Singleton<GameUIRoot>.Instance.CloneUI.Show();
        Singleton<GameUIRoot>.Instance.TitleScreenUI.Hide();
        Singleton<GameUIRoot>.Instance.FeedbackOverlay.Hide();
        Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();
        Singleton<GameUIRoot>.Instance.DifficultyShiftUI.Reset();
        Singleton<EmperorArrivalManager>.Instance.SetBattleCruiserVisible(true);
    }

	public void StartStoryModeGame()
	{
		_gameMode = GameMode.Story;
		startGameFromTitleScreen();
	}

	public void StartEndlessModeGame()
	{
		_gameMode = GameMode.Endless;
		startGameFromTitleScreen();
	}

	/// <summary>
	/// Twitch mode also initializes its four Twitch managers and shows the bet pool before taking
	/// the shared start path.
	/// </summary>
	public void StartTwitchModeGame()
	{
		_gameMode = GameMode.Twitch;

		Singleton<TwitchAudienceEmoteManager>.Instance.Initialize();
		Singleton<TwitchCurrencyManager>.Instance.Initialize();
		Singleton<TwitchEnemySpawnManager>.Instance.Initialize();
		Singleton<TwitchBettingManager>.Instance.Initialize();

		Singleton<GameUIRoot>.Instance.TwitchKillerBetPoolDisplay.Show();
		startGameFromTitleScreen();
	}

	/// <summary>
	/// Shared start path: the level is spawned before the player is created, then GameRestarted is
	/// dispatched, and CloneUI and the camera manager receive OnPostStart through Unity's
	/// SendMessage, which calls a method of that name on their components.
	/// </summary>
	private void startGameFromTitleScreen()
    {
        HideTitleScreen();
        Singleton<GameDataManager>.Instance.SaveHighScoreDataWithoutModifyingIt();

        Singleton<LevelManager>.Instance.SpawnCurrentLevel();
        createPlayerAndSetLift();
        Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.GameRestarted);
        Singleton<GameUIRoot>.Instance.CloneUI.SendMessage("OnPostStart");
        Singleton<ArenaCameraManager>.Instance.SendMessage("OnPostStart");
    }

    /// <summary>
    /// Places the new player by level progress: before the first level is passed, a new human is
    /// generated and the player starts in the start room with the construction sequence; afterwards
    /// a clone is activated in the upgrade room with upgrade music.
    /// </summary>
    private void createPlayerAndSetLift()
    {
        Singleton<GarbageManager>.Instance.ResetGarbageDoors();

        if (!Singleton<LevelManager>.Instance.HasPassedFirstLevel())
        {
            // Facts are generated before SpawnPlayer, which reads the current facts for its
            // pattern color, so the new human's favourite color is applied.
            Singleton<HumanFactsManager>.Instance.GenerateNewHumanFacts();

            Singleton<ArenaLiftManager>.Instance.SetToStartArea();
            // Construction props are kept here for the construction sequence started next; the
            // upgrade-room spawn below destroys them.
            var player = SpawnPlayer(StartRoomSpawnPoint, false, true);
            Singleton<CutSceneManager>.Instance.StartConstructionSequence(player);
        }
        else
        {
            Singleton<ArenaLiftManager>.Instance.SetToUpgradeRoom();
            var player = SpawnPlayer(UpgradeRoomSpawnPoint, true, true);
            player.PlayCloneActivationAnimation();

            Singleton<AudioManager>.Instance.PlayMusicClip(Singleton<AudioLibrary>.Instance.UpgradeRoomMusic);
        }
    }

    /// <summary>
    /// Instantiates PlayerPrefab and places it at the spawn point; assignMainPlayer registers it
    /// with CharacterTracker as the player, and destroyConstructionProps strips the construction
    /// props from its model.
    /// </summary>
    public FirstPersonMover SpawnPlayer(Transform spawnPoint, bool destroyConstructionProps, bool assignMainPlayer)
    {
        var player = GameObject.Instantiate(PlayerPrefab);
        // Parenting with worldPositionStays false keeps the prefab's local transform; the next two
        // lines then set world position and rotation, so the spawn point decides placement
        // whatever WorldRoot's transform is.
        player.transform.SetParent(Singleton<WorldRoot>.Instance.transform, false);
        player.transform.position = spawnPoint.position;
        player.transform.eulerAngles = spawnPoint.eulerAngles;

        if (assignMainPlayer)
        {
            Singleton<CharacterTracker>.Instance.SetPlayer(player);
        }

        if (destroyConstructionProps)
        {
            player.GetCharacterModel().DestroyConstructionProps();
        }

        // The model's pattern color follows the current human's favourite color; an out-of-range
        // index falls back to the first color through GetFavColor.
        player.GetCharacterModel().OverridePatternColor(Singleton<HumanFactsManager>.Instance.GetCurrentColorValue());

        return player;
    }

    /// <summary>
    /// Before a round starts the lift goes to the arena; after a won round it returns to the
    /// upgrade room, unless it is already headed there or the level keeps the player in the arena.
    /// A round in progress that is not yet won does nothing.
    /// </summary>
    public void OnPlayerEnteredLift()
    {
        Singleton<ReturnToElevatorManager>.Instance.StopReturnSpeech();

        if (!_hasRoundStarted)
        {
            Singleton<ArenaLiftManager>.Instance.SendLiftToArena();

            // Garbage is destroyed halfway through the lift's upward travel, e.g. a 4 s trip
            // destroys it at 2 s; after a death with clones left this is skipped, so garbage from
            // the earlier attempt stays.
            if (!_hasPlayerDied)
            {
                Singleton<DelegateScheduler>.Instance.Schedule(Singleton<GarbageManager>.Instance.DestroyAllGarbage,
                    Singleton<ArenaLiftManager>.Instance.Lift.MoveUpHash.TimeToTravel / 2f);
            }
        }
        else if(_hasWonRound && Singleton<ArenaLiftManager>.Instance.GetLiftTarget() != ArenaLiftPosition.UpgradeRoom)
        {
            // Levels that do not return to the elevator after victory leave the lift where it is
            // and keep the win dialog shown.
            if (!Singleton<LevelManager>.Instance.ShouldReturnToElevatorAfterVictory())
            {
                return;
            }

            Singleton<ArenaLiftManager>.Instance.SendLiftToUpgradeRoom();
            Singleton<GameUIRoot>.Instance.WinLoseDialog.Hide();
        }
    }

    /// <summary>
    /// An arrival with no round started means the lift reached the arena and combat begins; an
    /// arrival after a won round means it reached the upgrade room and the next level is prepared.
    /// An arrival mid-round without a win does nothing.
    /// </summary>
    public void OnLiftArrived()
    {
        if (!_hasRoundStarted)
        {
            Singleton<AIManager>.Instance.ActivateEnemyAI();

            // From here on OnPlayerEnteredLift ignores lift entries until the round is won.
            _hasRoundStarted = true;

            // The tutorial overlay appears only while SettingsManager reports it unseen; it is
            // marked seen before being shown.
            if (!Singleton<SettingsManager>.Instance.HasSeenTutorialOverlay())
            {
                Singleton<SettingsManager>.Instance.MarkTutorialOverlaySeen();
                Singleton<GameUIRoot>.Instance.TutorialOverlay.Show();
            }

            // A cutscene can leave a music override, which is read and cleared here, so it
            // replaces combat music for this arrival only.
            var overrideClip = Singleton<CutSceneManager>.Instance.GetAndClearMusicOverride();
            if (overrideClip != null)
            {
                Singleton<AudioManager>.Instance.PlayMusicClip(overrideClip);
            }
            else
            {
                Singleton<AudioManager>.Instance.PlayMusicClip(Singleton<AudioLibrary>.Instance.CombatMusic);
            }

            if (_gameMode == GameMode.Endless ||
                _gameMode == GameMode.Twitch)
            {
                // In Endless and Twitch the difficulty shift banner appears when this level is the
                // first of its difficulty tier.
                if (Singleton<EndlessModeManager>.Instance.IsCurrentLevelFirstInDifficultyTier())
                {
                    Singleton<GameUIRoot>.Instance.DifficultyShiftUI.ShowDifficultyShift();
                }
            }
        }
        else if (_hasWonRound)
        {
            // setUpNextLevel spawns the level chosen by PickNextLevel at victory and clears both
            // flags, so the next trip to the arena starts a new round.
            setUpNextLevel();
            Singleton<GarbageManager>.Instance.MoveUnclaimedGarbageToGarbageRoom();
            Singleton<AudioManager>.Instance.PlayMusicClip(Singleton<AudioLibrary>.Instance.UpgradeRoomMusic);
        }
    }

    /// <summary>
    /// Replaces the arena contents with the current level and plays its intro; clearing
    /// _hasRoundStarted and _hasWonRound returns both lift callbacks to their pre-round branch.
    /// </summary>
    private void setUpNextLevel()
    {
        Singleton<GarbageManager>.Instance.ResetGarbageDoors();
        Singleton<ReturnToElevatorManager>.Instance.StopReturnSpeech();

        Singleton<LevelManager>.Instance.CleanUpLevel();
        Singleton<LevelManager>.Instance.SpawnCurrentLevel();

        PlayCurrentLevelIntroSpeech();

        _hasRoundStarted = false;
        _hasWonRound = false;
    }

    /// <summary>
    /// Picks the intro speech in priority order: a metagame override for this level, then the
    /// Endless opener when no level has been won yet, then a sequence named after the level ID,
    /// e.g. LevelID Pit3 gives LevelIntro-Pit3. Twitch mode with no wins uses the per-level name.
    /// </summary>
    public void PlayCurrentLevelIntroSpeech()
    {
        string overrideSequence = Singleton<MetagameProgressManager>.Instance.GetLevelIntroOverrideForCurrentLevel();
        if (!string.IsNullOrEmpty(overrideSequence))
        {
            Singleton<SpeechAudioManager>.Instance.PlaySequence(overrideSequence, true, 0f);
        }
        else if (_gameMode == GameMode.Endless && Singleton<GameDataManager>.Instance.GetNumberOfLevelsWon() == 0)
        {
            Singleton<SpeechAudioManager>.Instance.PlaySequence("FirstEndlessLevelIntro", true, 0f);
        }
        else
        {
            string sequenceName = "LevelIntro-" + Singleton<LevelManager>.Instance.GetCurrentLevelDescription().LevelID;
            Singleton<SpeechAudioManager>.Instance.PlaySequence(sequenceName, true, 0f);
        }
    }

    /// <summary>
    /// Returns to the first level with no clones or upgrades, then CleanUpLevelObjects removes the
    /// player and level, leaving nothing spawned.
    /// </summary>
    public void ResetGameToStart()
    {
        Singleton<CloneManager>.Instance.ResetData();
        Singleton<UpgradeManager>.Instance.ResetPlayerUpgrades();
        Singleton<LevelManager>.Instance.ResetCurrentLevelToStart();
        CleanUpLevelObjects();
    }

    /// <summary>
    /// Clears the round flags and removes the player, level, projectiles and cutscene objects,
    /// leaving the lift at the upgrade room; _hasPlayerDied and the game mode keep their values.
    /// </summary>
    public void CleanUpLevelObjects()
    {
        _hasRoundStarted = false;
        _hasWonRound = false;

        var player = Singleton<CharacterTracker>.Instance.GetPlayer();

        if (player != null)
        {
            GameObject.Destroy(player.gameObject);
        }

        Singleton<LevelManager>.Instance.CleanUpLevel();
        Singleton<ProjectileManager>.Instance.DestroyAllProjectiles();

        Singleton<ReturnToElevatorManager>.Instance.StopReturnSpeech();
        Singleton<GarbageManager>.Instance.ResetGarbageDoors();

        Singleton<CutSceneManager>.Instance.HideCutsceneGameObjects();
        Singleton<ArenaLiftManager>.Instance.SetToUpgradeRoom();
    }

    /// <summary>
    /// Full restart without the title screen: createPlayerAndSetLift runs after the cleanup, so its
    /// lift position replaces the upgrade-room position CleanUpLevelObjects set; unlike the
    /// title-screen start, the level is spawned after the player.
    /// </summary>
    public void ResetGameAndSpawnHuman()
    {
        ResetGameToStart();
        createPlayerAndSetLift();
        Singleton<LevelManager>.Instance.SpawnCurrentLevel();

        // Locks the cursor and hides every menu, dialog and upgrade screen that may be open;
        // HideTitleScreen then restores the gameplay camera and HUD.
        Singleton<InputManager>.Instance.SetCursorEnabled(false);
        Singleton<GameUIRoot>.Instance.EnergyUI.Show();
        Singleton<GameUIRoot>.Instance.CloneUI.Show();
        Singleton<GameUIRoot>.Instance.EscMenu.Hide();
        Singleton<GameUIRoot>.Instance.SettingsMenu.Hide();
        Singleton<GameUIRoot>.Instance.WinLoseDialog.Hide();
        Singleton<GameUIRoot>.Instance.UpgradeUI.Hide();
        Singleton<GameUIRoot>.Instance.DifficultyShiftUI.Reset();
        HideTitleScreen();

        Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.GameRestarted);
    }

    /// <summary>
    /// Wipes metagame progress and settings, then performs the full restart.
    /// </summary>
    public void ResetMetagameProgress()
    {
        Singleton<MetagameProgressManager>.Instance.ResetProgress();
        Singleton<SettingsManager>.Instance.ResetData();
        ResetGameAndSpawnHuman();
    }
    
    /// <summary>
    /// Handles each character death. Neutral characters never affect the round; a neutral player
    /// only notifies CloneManager. The player's death either hands control to the next clone or
    /// ends the game. Any other death is a victory once no enemies are alive, no Twitch enemies are
    /// pending, and the round is neither won nor lost already.
    /// </summary>
    private void onCharacterKilled(Character character)
    {
        if (character.IsNeutral)
        {
            if (character.IsPlayer)
            {
                Singleton<CloneManager>.Instance.OnPlayerKilledClone();
            }

            return;
        }

        if (character != null && character.IsPlayer)
        {
            Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.RoundDefeat, 0f);
            // Slow motion at 0.1 time scale for 2 seconds.
            Singleton<TimeManager>.Instance.SetTimeScaleForSeconds(0.1f, 2f);
            Singleton<AIManager>.Instance.DeactivateEnemyAI();

            // With clones left the round goes back to not started, so the next lift entry sends
            // the lift to the arena again; _hasPlayerDied keeps that trip from destroying garbage.
            if (Singleton<CloneManager>.Instance.GetNumClones() > 0)
            {
                _hasRoundStarted = false;
                _hasPlayerDied = true;

                float timeWait = 2f;

                // In Twitch mode a settled killer bet stretches the wait to 1 s plus its UI time,
                // e.g. 1.5 s gives 2.5 s; a wait of 0 keeps the default 2 s.
                if (_gameMode == GameMode.Twitch)
                {
                    // If bet died and connected to human's death, wait until animation completes before swapping
                    float waitTime = Singleton<TwitchBettingManager>.Instance.SettleKillerBetAndGetUIWaitTime(character.GetKiller());
                    if(waitTime > 0f)
                        timeWait = 1f + waitTime;
                }

                Singleton<CloneManager>.Instance.ActivateNextCloneAfterWait(timeWait);
            }
            else
            {
                Singleton<DelegateScheduler>.Instance.Schedule(delegate 
                {
                    Singleton<SpeechAudioManager>.Instance.PlayOneOffAudioClip("AnnounceDefeat", 0f);
                },
                AnnouncerDelayAfterRoundEnd);

                Singleton<InputManager>.Instance.SetCursorEnabled(true);

                // Endless and Twitch save the run as a high score and show the result screen,
                // delayed by the bet's UI time in Twitch and by 0 in Endless; Story shows the loss
                // dialog.
                if (_gameMode == GameMode.Endless || 
                    _gameMode == GameMode.Twitch)
                {
                    float waitTime = 0f;

                    if (_gameMode == GameMode.Twitch)
                    {
                        // If bet died and connected to player death, wait until animation completes before saving score and displaying end screen
                        waitTime = Singleton<TwitchBettingManager>.Instance.SettleKillerBetAndGetUIWaitTime(character.GetKiller());
                    }

                    HighScoreData highScoreData = Singleton<GameDataManager>.Instance.SaveCurrentEndlessOrTwitchDataAsHighScore();
                    Singleton<GameUIRoot>.Instance.EndlessResultScreen.Show(highScoreData, waitTime);
                }
                else
                {
                    Singleton<GameUIRoot>.Instance.WinLoseDialog.ShowLoss();
                }

                // Level and upgrades are reset now, so a later restart begins at the first level
                // with no upgrades.
                Singleton<LevelManager>.Instance.ResetCurrentLevelToStart();
                Singleton<UpgradeManager>.Instance.ResetPlayerUpgrades();

                if (_gameMode == GameMode.Endless ||
                    _gameMode == GameMode.Twitch)
                {
                    // The defeat sequence name ends with the tier's enum member name, e.g. a tier
                    // named Hard gives EndlessDefeatHard.
                    DifficultyTier difficultyTier = Singleton<LevelManager>.Instance.GetLastSpawnedLevelDescription().DifficultyTier;

                    Singleton<SpeechAudioManager>.Instance.PlaySequence("EndlessDefeat" + difficultyTier.ToString(), false, CommentatorDelayAfterRoundEnd);
                }
                else
                {
                    Singleton<SpeechAudioManager>.Instance.PlaySequence("GenericDefeat", false, CommentatorDelayAfterRoundEnd);
                }

                Singleton<AudioManager>.Instance.StopMusic();
            }

            // Dispatched on every player death, whether or not a clone takes over.
            Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.PlayerKilled);
        }
        else if (
            !Singleton<CharacterTracker>.Instance.HasLivingEnemies() &&
            !Singleton<TwitchEnemySpawnManager>.Instance.IsWaitingToSpawnEnemies() &&
            !_hasWonRound &&
            !HasLostRound())
        {
            // When the level keeps the player in the arena after victory, skill points, level
            // progress, music, commentary and garbage handling are all skipped and only the ghost
            // forcefield is lowered; the round is still marked won below.
            bool doPostVictoryCelebration = true;

            if (!Singleton<LevelManager>.Instance.ShouldReturnToElevatorAfterVictory())
            {
                doPostVictoryCelebration = false;
                Singleton<CutSceneManager>.Instance.ShowGhostLowerForcefield();
            }
            else
            {
                // Brief slow motion at 0.1 time scale for 1 second.
                Singleton<TimeManager>.Instance.SetTimeScaleForSeconds(0.1f, 1f);
            }

            if(doPostVictoryCelebration)
            {
				Singleton<UpgradeManager>.Instance.IncreaseSkillPoints();

				// The level is marked won and the next one picked here, so setUpNextLevel later
				// spawns the new level.
				Singleton<LevelManager>.Instance.MarkCurrentLevelAsWon();
                Singleton<LevelManager>.Instance.PickNextLevel();
                Singleton<AudioManager>.Instance.StopMusic();
                Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.RoundVictory, 0f);

                Singleton<DelegateScheduler>.Instance.Schedule(delegate 
                {
                    Singleton<SpeechAudioManager>.Instance.PlayOneOffAudioClip("AnnounceVictory", 0f);
                },
                AnnouncerDelayAfterRoundEnd);

                Singleton<DelegateScheduler>.Instance.Schedule(delegate 
                {
                    Singleton<AudioManager>.Instance.PlayMusicClip(Singleton<AudioLibrary>.Instance.VictoryMusic);
                },
                VictoryMusicDelayAfterRoundEnd);

                if (_gameMode == GameMode.Endless ||
                    _gameMode == GameMode.Twitch)
                {
                    DifficultyTier difficultyTier = Singleton<LevelManager>.Instance.GetLastSpawnedLevelDescription().DifficultyTier;

                    Singleton<SpeechAudioManager>.Instance.PlaySequence("EndlessVictory" + difficultyTier.ToString(), false, CommentatorDelayAfterRoundEnd);
                }
                else
                {
                    string sequenceName = "LevelVictory-" + Singleton<LevelManager>.Instance.GetLastSpawnedLevelID();

                    // Do the specific level commentary if it exists and human has not yet heard the variant
                    bool doSpecificVictoryDialogue = false;
                    // The level-specific line plays only while it has been heard fewer times than
                    // the generic one, e.g. specific 0 against generic 2 plays the specific line,
                    // while 1 against 1 plays GenericVictory.
                    if (Singleton<SpeechAudioManager>.Instance.HasSpeechWithNameVariant(sequenceName))
                    {
                        int preSpecificListenCount = Singleton<SpeechAudioManager>.Instance.GetMinListenCountOfSequence(sequenceName);
                        int preGenericListenCount = Singleton<SpeechAudioManager>.Instance.GetMinListenCountOfSequence("GenericVictory");
                        doSpecificVictoryDialogue = preSpecificListenCount < preGenericListenCount;
                    }

                    if (doSpecificVictoryDialogue)
                    {
                        Singleton<SpeechAudioManager>.Instance.PlaySequence(sequenceName, false, CommentatorDelayAfterRoundEnd);
                    }
                    else
                    {
                        Singleton<SpeechAudioManager>.Instance.PlaySequence("GenericVictory", false, CommentatorDelayAfterRoundEnd);
                    }
                }

                // Twitch mode starts audience enemy voting in place of the return-to-elevator
                // speech timer.
                if (_gameMode != GameMode.Twitch)
                {
                    Singleton<ReturnToElevatorManager>.Instance.StartReturnSpeechTimer();
                }
                else
                {
                    Singleton<TwitchManager>.Instance.StartEnemyVoting();
                }

                Singleton<GarbageManager>.Instance.ScheduleGarbageCollection();
            }          

            // Saw blades are told to stop once back at their start; this runs on every victory,
            // with or without the celebration.
            var sawBlades = GameObject.FindObjectsOfType<SawBlade>();
            for(int i = 0; i < sawBlades.Length; ++i)
            {
                sawBlades[i].StopWhenReturnedToStart();
            }

            // Once set, the guard above rejects further enemy deaths this round.
            _hasWonRound = true;
            _hasPlayerDied = false;
            Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.LevelDefeated);

            // If the lift is already bound for the upgrade room, the next level is set up at once,
            // which also clears _hasWonRound again.
            if (Singleton<ArenaLiftManager>.Instance.GetLiftTarget() == ArenaLiftPosition.UpgradeRoom)
            {
                setUpNextLevel();
            }
        }
    }

    public bool HasWonRound()
    {
        return _hasWonRound;
    }

    /// <summary>
    /// Lost only when the player is dead and no clone remains; a dead player with clones left is
    /// still in the round.
    /// </summary>
    public bool HasLostRound()
    {
        return !Singleton<CharacterTracker>.Instance.IsPlayerAlive() &&
            Singleton<CloneManager>.Instance.GetNumClones() == 0;
    }

    public GameMode GetCurrentGameMode()
    {
        return _gameMode;
    }
}
