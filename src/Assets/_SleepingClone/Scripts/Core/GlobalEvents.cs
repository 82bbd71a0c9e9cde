/// <summary>
/// String names for events sent through GlobalEventManager. A listener and a dispatcher connect
/// only when they use the same string, and each value repeats its own constant name, so the keys
/// stay unique. Some events carry a payload; CharacterKilled, for example, is listened to with a
/// Character argument.
/// </summary>
public class GlobalEvents
{
    public const string RemoteVersionLoaded = "RemoteVersionLoaded";

    public const string ExitGame = "ExitGame";

	public const string CharacterAdded = "CharacterAdded";
    public const string InsufficientEnergyAttempt = "InsufficientEnergyAttempt";
    public const string CharacterKilled = "CharacterKilled";
    /// <summary>
    /// Dispatched by GameFlowManager after it handles any player's CharacterKilled, whether or not
    /// a clone takes over.
    /// </summary>
    public const string PlayerKilled = "PlayerKilled";

    public const string AvailableSkillPointsChanged = "AvailableSkillPointsChanged";

    public const string ArenaLiftStartedUp = "ArenaLiftStartedUp";
    public const string ArenaLiftStartedDown = "ArenaLiftStartedDown";
    public const string ArenaLiftStarted = "ArenaLiftStarted";
    public const string ArenaLiftArrived = "ArenaLiftArrived";
    public const string ArenaLiftArrivedAtArena = "ArenaLiftArrivedAtArena";
    public const string PlayerExitedLift = "PlayerExitedLift";
    public const string ArenaLiftPositionSet = "ArenaLiftPositionSet";

    /// <summary>
    /// Dispatched by InputManager on every call that disables the cursor.
    /// </summary>
    public const string CursorDisabled = "CursorDisabled";
    public const string UpgradeCompleted = "UpgradeCompleted";

    public const string UpgradeUIClosed = "UpgradeUIClosed";
    public const string MaxEnergyChanged = "MaxEnergyChanged";
    public const string PlayerWeaponChanged = "PlayerWeaponChanged";
    public const string LevelSpawnedWithProgressTrigger = "LevelSpawnedWithProgressTrigger";

    public const string LevelSpawned = "LevelSpawned";

    public const string SpeechSentenceStarted = "SpeechSentenceStarted";
    public const string SpeechSequenceFinished = "SpeechSequenceFinished";
    public const string SpeechSentenceCancelled = "SpeechSentenceCancelled";
    public const string LastSpeechSentenceInSequenceStarted = "LastSpeechSentenceInSequenceStarted";

	public const string CloneCreated = "CloneCreated";
    public const string CloneDestroyed = "CloneDestroyed";

    /// <summary>
    /// HumanFactsUI refreshes on this, as well as on GameRestarted and ArenaLiftArrived.
    /// </summary>
    public const string HumanFactsGenerated = "HumanFactsGenerated";

    /// <summary>
    /// Dispatched by GameFlowManager at each start from the title screen and at each full reset.
    /// </summary>
    public const string GameRestarted = "GameRestarted";
    public const string MetagameDataReset = "MetagameDataReset";

    public const string AllGarbageDestroyed = "AllGarbageDestroyed";

    public const string SoundVolumeChanged = "SoundVolumeChanged";
    public const string MusicVolumeChanged = "MusicVolumeChanged";
    public const string CommentatorVolumeChanged = "CommentatorVolumeChanged";

    /// <summary>
    /// Dispatched once per won round, after the victory state is recorded.
    /// </summary>
    public const string LevelDefeated = "LevelDefeated";

    public const string PlayerJetpackEngaged = "PlayerJetpackEngaged";
    public const string PlayerJetpackDisengaged = "PlayerJetpackDisengaged";

    public const string EnvironmentBladeFailedToCut = "EnvironmentBladeFailedToCut";

	/// <summary>
	/// The Twitch names are static fields rather than const, so their values are read at run time
	/// and cannot appear in case labels or attribute arguments.
	/// </summary>
	public static string TwitchLoginSuccess = "TwitchLoginSuccess";
	public static string TwitchLoginFailed = "TwitchLoginFailed";
    
	public static string TwitchKillerBetPlaced = "TwitchKillerBetPlaced";
    public static string TwitchKillerBetSettled = "TwitchKillerBetSettled";
}
