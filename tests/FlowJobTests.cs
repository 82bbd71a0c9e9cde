/*
 * Plays the game from the title screen through the shared Host and checks the flow around a round:
 * starting Story or Endless, the lift between the upgrade room and the arena, winning and losing,
 * restarts and resets, save files, menus, the version check, the error window, the HUD, cameras
 * and time scale. Tests chain small helpers: start clicks a title button and waits for the player
 * to be built, rideLift moves between the two rooms, and killEnemies and winRound finish a round.
 * Saved values are checked by reading the JSON files in SaveFolder directly.
 * Host.Start(SaveFolder) starts the game anew on that folder to test loading.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// F3-F14: the game flow played from the title screen: rounds won and lost, restarts, saving, menus, the version
// check, the error window, the HUD, cameras and time.
public class FlowJobTests : GameTest
{
    /// <summary>
    /// These properties read the live singletons on every use, so player follows a clone or a
    /// respawned robot after a death and is null back at the title.
    /// </summary>
    private static FirstPersonMover player => Singleton<CharacterTracker>.Instance.GetPlayer();
    private static GameDataManager data => Singleton<GameDataManager>.Instance;
    private static string level => Singleton<LevelManager>.Instance.GetLastSpawnedLevelID();

    [Fact]
    public void F3_StartEndlessGame()
    {
        start("EndlessButton");
        Assert.StartsWith("EndlessBronze", level);
        assertPlayerAt("StartRoomSpawnPoint");
        Assert.Contains("Subtitles: Welcome to Endless mode!", Host.Screen());

        // The first ride up in Endless shows the Bronze difficulty banner; firing its
        // OnAnimationFinished event hides it.
        rideLift();
        Assert.True(shown("DifficultyShiftUI"));
        Assert.Same(difficultySprite(DifficultyTier.Bronze), Host.Find("DifficultyImage").GetComponent<Image>().sprite);
        Host.Animation("DifficultyShiftUI", "OnAnimationFinished");
        Assert.False(shown("DifficultyShiftUI"));

        // A second Bronze level shows no banner. The banner returns only when the tier changes, as
        // the third level turns Silver.
        winRound();
        Assert.StartsWith("EndlessBronze", level);
        rideLift();
        Assert.False(shown("DifficultyShiftUI"));

        winRound();
        Assert.StartsWith("EndlessSilver", level);
        rideLift();
        Assert.Same(difficultySprite(DifficultyTier.Silver), Host.Find("DifficultyImage").GetComponent<Image>().sprite);
        Assert.True(shown("DifficultyShiftUI"));
        AssertNoExceptions();
    }

    [Fact]
    public void F4_LiftAndRoundCycle()
    {
        var said = new List<string>();
        // Records the text of every speech sentence as it starts, for the saw blade check at the
        // end.
        Singleton<GlobalEventManager>.Instance.AddEventListener("SpeechSentenceStarted", () => said.Add(Singleton<SpeechAudioManager>.Instance.GetCurrentSentence().SpeechText));
        start("StoryButton");
        var enemyAI = enemies()[0].GetComponent<AIController>();
        // One second into the ride the lift is headed to the arena and enemy AI is still off. Five
        // seconds later the lift has arrived and AI is on.
        Host.Touch(Host.Find("Lift"), player.gameObject);
        Host.Seconds(1f);
        Assert.Equal(ArenaLiftPosition.Arena, Singleton<ArenaLiftManager>.Instance.GetLiftTarget());
        Assert.False(enemyAI.enabled);

        Host.Seconds(5f);
        Assert.True(enemyAI.enabled);
        Assert.True(shown("TutorialOverlay"));
        // The tutorial overlay pauses the game at timeScale 0 until OK is clicked.
        Assert.Equal(0f, Time.timeScale);
        Assert.StartsWith("CombatMusic", music());
        Host.Click("TutorialOverlayOKButton");
        Assert.Equal(1f, Time.timeScale);

        killEnemies();
        // The ride after the kills goes down: the lift targets the upgrade room, Story2 is loaded
        // with three enemies, and some spoken line mentions the saw blade.
        rideLift();
        Assert.Equal(ArenaLiftPosition.UpgradeRoom, Singleton<ArenaLiftManager>.Instance.GetLiftTarget());
        Assert.Equal("Story2", level);
        Assert.Equal(3, enemies().Count);
        Assert.Contains(said, line => line.Contains("saw blade"));
        Assert.StartsWith("UpgradeRoomMusic", music());
        AssertNoExceptions();
    }

    [Fact]
    public void F5_WinARound()
    {
        start("StoryButton");
        rideLift();
        // With no wait after the kills, the victory slow motion at 0.1 and the RoundVictory sound
        // are seen at once. The skill point and level progress are already recorded.
        killEnemies(0f);
        Assert.Equal(0.1f, Time.timeScale, 3);
        Assert.Contains(Singleton<AudioManager>.Instance.GetComponents<AudioSource>(), s => s.clip?.name == "RoundVictory");
        Assert.Equal(1, data.GetAvailableSkillPoints());
        Assert.True(data.HasPlayedLevel("Story1"));
        Assert.Equal("Story2", data.GetCurrentLevelID());

        // Victory music and the two victory sequences follow within four seconds.
        // HelpReturnToElevator is counted in SequencePlayCounts only after eight more.
        Host.Seconds(4f);
        Assert.StartsWith("VictoryMusic", music());
        Assert.False(shown("GarbageShuteStaticDoor"));
        Assert.Contains("AnnounceVictory", saved("SequencePlayCounts"));
        Assert.Contains("GenericVictory", saved("SequencePlayCounts"));
        Assert.DoesNotContain("HelpReturnToElevator", saved("SequencePlayCounts"));
        Host.Seconds(8f);
        Assert.Contains("HelpReturnToElevator", saved("SequencePlayCounts"));
        AssertNoExceptions();
    }

    [Fact]
    public void F6_LoseARound()
    {
        start("StoryButton");
        // The player now owns the Bow upgrade and one clone, both of which a lost round must undo.
        winRound();
        var upgrades = Singleton<UpgradeManager>.Instance;
        Assert.True(upgrades.TryUpgradeAbility(upgrades.GetUpgrade(UpgradeType.BowUnlock)));
        Singleton<CloneManager>.Instance.CreateClone();
        Host.Seconds(2f);

        FirstPersonMover first = player;
        // With a clone in stock, the first death hands control to the clone, spends the clone, and
        // shows no dialog.
        first.Kill(enemies()[0]);
        Host.Seconds(4.5f);
        Assert.NotSame(first, player);
        Assert.True(player.IsAlive());
        Assert.Equal(0, data.GetNumClones());
        Assert.False(shown("WinLoseDialog"));

        // The second death loses the round. Progress returns to Story1, no levels count as won,
        // upgrades fall back to a single EnergyCapacity level, and enemy AI stays off.
        player.Kill(enemies()[0]);
        Host.Seconds(1f);
        Assert.Contains("WinLoseTitleLabel: YOU LOSE!", Host.Screen());
        Assert.Equal("Story1", data.GetCurrentLevelID());
        Assert.Equal(0, data.GetNumberOfLevelsWon());
        Assert.Equal(new Dictionary<UpgradeType, int> { { UpgradeType.EnergyCapacity, 1 } }, data.GetPlayerUpgradeDictionary());
        Assert.False(enemies()[0].GetComponent<AIController>().enabled);
        AssertNoExceptions();
    }

    [Fact]
    public void F6_LoseAnEndlessRound()
    {
        start("EndlessButton");
        string name = data.GetHumanFacts().GetFullName();
        rideLift();
        player.Kill(enemies()[0]);
        Host.Seconds(1f);

        // The three labels are joined with newlines, so they must appear in this order, one after
        // another, in Host.Screen's output.
        Assert.Contains("ResultNameLabel: " + name + "\nLevelReachedLabel: Level reached: 1\nHighScoresLabel: 1. " + name + " - Level 1", Host.Screen());
        // The Endless loss saves the high score under the human's last name and counts the
        // EndlessDefeatBronze sequence.
        Assert.Contains(data.GetHumanFacts().LastName, saved("EndlessHighScores"));
        Assert.Contains("EndlessDefeatBronze", saved("SequencePlayCounts"));
        AssertNoExceptions();
    }

    [Fact]
    public void F7_RestartMainMenuAndResetProgress()
    {
        start("StoryButton");
        rideLift();
        killEnemies();
        // One win saves MetagameProgress as 1. The reset in the settings menu sets it to 0,
        // empties Settings, reloads Story1 with default upgrades and returns the player to the
        // start room.
        Assert.Equal("1", saved("MetagameProgress"));
        Host.Press(KeyCode.Escape);
        Assert.True(shown("FeedbackOverlay"));
        Host.Click("EscSettingsButton");
        Host.Click("ResetProgressButton");
        Host.Frames(1);
        Assert.Equal("0", saved("MetagameProgress"));
        Assert.Equal("{}", saved("Settings"));
        Assert.Equal("Story1", level);
        Assert.Equal(Singleton<UpgradeManager>.Instance.CreateDefaultPlayerUpgrades(), data.GetPlayerUpgradeDictionary());
        assertPlayerAt("StartRoomSpawnPoint");
        Assert.False(shown("SettingsMenu"));
        Host.Press(KeyCode.Escape);
        Assert.False(shown("FeedbackOverlay"));
        Host.Press(KeyCode.Escape);

        // After a loss, Restart closes the dialog and respawns a new player at the start spawn
        // point with Story1's two enemies.
        FirstPersonMover dead = player;
        dead.Kill(enemies()[0]);
        Host.Seconds(1f);
        Host.Click("RestartButton");
        Host.Frames(1);
        Assert.False(shown("WinLoseDialog"));
        Assert.NotSame(dead, player);
        assertPlayerAt("StartRoomSpawnPoint");
        Assert.Equal(2, enemies().Count);

        // From the Endless results, the main menu button returns to the title, where no player
        // exists.
        mainMenu();
        start("EndlessButton");
        player.Kill(enemies()[0]);
        Host.Seconds(1f);
        Host.Click("ResultMainMenuButton");
        Host.Frames(2);
        Assert.True(shown("TitleScreenUI"));
        Assert.Null(player);
        AssertNoExceptions();
    }

    [Fact]
    public void F8_SaveAndLoad()
    {
        start("StoryButton");
        winRound();
        // Each mode keeps its own human, so the Story and Endless names are read separately and
        // each must survive a new start.
        string name = data.GetHumanFacts().GetFullName();
        mainMenu();
        start("EndlessButton");
        string endlessName = data.GetHumanFacts().GetFullName();
        player.Kill(enemies()[0]);
        Host.Seconds(1f);

        // On a new start, the Endless save must hold just the one high score. The Story save must
        // resume in Story2's upgrade room with the skill point, the ComingUp preview, and
        // AnnounceVictory counted once.
        Host.Start(SaveFolder);
        Host.Click("EndlessButton");
        Assert.Equal(endlessName, Assert.Single(data.GetHighScores()).HumanFacts.GetFullName());
        mainMenu();
        Host.Click("StoryButton");
        Assert.Equal(name, data.GetHumanFacts().GetFullName());
        Assert.Equal("Story2", level);
        Assert.Equal(1, data.GetAvailableSkillPoints());
        assertPlayerAt("UpgradeRoomSpawnPoint");
        Assert.True(shown("ComingUpUI"));
        Assert.Equal(1, Singleton<SpeechAudioManager>.Instance.GetMinListenCountOfSequence("AnnounceVictory"));
        rideLift();
        // The tutorial overlay was already closed before saving, so it is not shown again.
        Assert.False(shown("TutorialOverlay"));
        AssertNoExceptions();
    }

    [Fact]
    public void F8_UnreadableSaveIsRecoveredOrReported()
    {
        start("StoryButton");
        winRound();
        // A truncated StoryModeData file is recovered with a log line and no reset dialog, keeping
        // Story2 and the skill point.
        File.WriteAllText(Path.Combine(SaveFolder, "StoryModeData.json"), "{ \"NumClones\": ");
        Host.Start(SaveFolder);
        Assert.True(Logged("'StoryModeData' could not be read; it was recovered"));
        Assert.False(shown("SaveDataResetDialog"));
        Host.Click("StoryButton");
        Assert.Equal("Story2", level);
        Assert.Equal(1, data.GetAvailableSkillPoints());

        // The pattern also matches names that continue past .json. With every such file replaced
        // by text that is not JSON, the start lists all three saves as unreadable, and Story
        // begins fresh at Story1 with no skill points.
        foreach (string file in Directory.GetFiles(SaveFolder, "*ModeData.json*"))
        {
            File.WriteAllText(file, "not json");
        }
        Host.Start(SaveFolder);
        Assert.Contains("SaveFileLabel: StoryModeData, EndlessModeData, TwitchModeData", Host.Screen());
        Host.Click("SaveDataCloseButton");
        Host.Click("StoryButton");
        Assert.Equal("Story1", level);
        Assert.Equal(0, data.GetAvailableSkillPoints());
        AssertNoExceptions();
    }

    [Fact]
    public void F9_HumanFacts()
    {
        // Unlike start, this waits only one frame, which is enough for the human's facts to exist.
        Host.Click("StoryButton");
        Host.Frames(1);
        HumanFactSet facts = data.GetHumanFacts();
        HumanFavouriteColor color = Singleton<HumanFactsManager>.Instance.FavouriteColors[facts.FavouriteColorIndex];
        // The facts file is lowercased and split into cells on tabs and line breaks, so each fact
        // must match a whole cell.
        var cells = (Resources.Load("Data/HumanFacts") as TextAsset).text.ToLower().Split('\t', '\n', '\r');
        Assert.Contains(facts.FirstName.ToLower(), cells);
        Assert.Contains(facts.LastName.ToLower(), cells);
        Assert.Contains(facts.Occupation.ToLower(), cells);
        Assert.InRange(facts.Age, 18, 80);

        string screen = Host.Screen();
        Assert.Contains("HumanNameLabel: " + facts.GetFullName(), screen);
        Assert.Contains("HumanOccupationLabel: " + facts.Occupation, screen);
        Assert.Contains("HumanAgeLabel: " + facts.Age, screen);
        Assert.Contains("HumanFavColorLabel: " + color.ColorName, screen);
        Assert.Equal(color.ColorValue, Host.Find("HumanFavColorLabel").GetComponent<Text>().color);
        // The favourite color must appear in at least one active voxel of the player's robot.
        Assert.Contains(player.GetComponentsInChildren<PicaVoxel.Volume>(), volume => volume.GetCurrentFrame().Voxels.Any(voxel => voxel.Active && voxel.Color == color.ColorValue));
        AssertNoExceptions();
    }

    [Fact]
    public void F10_PauseAndMenus()
    {
        // The title's options menu hides ResetProgressButton. Each of the credits' three link
        // buttons opens one URL, counted in Application.OpenedURLs after it is cleared.
        Host.Click("OptionsButton");
        Assert.True(shown("SettingsMenu"));
        Assert.False(shown("ResetProgressButton"));
        Host.Click("SettingsBackButton");
        Host.Click("CreditsButton");
        Application.OpenedURLs.Clear();
        Host.Click("FacebookButton");
        Host.Click("TwitterButton");
        Host.Click("WebsiteButton");
        Assert.Equal(3, Application.OpenedURLs.Count);
        Host.Click("CreditsExitButton");
        Assert.False(shown("CreditsUI"));

        start("StoryButton");
        // Escape opens EscMenu at timeScale 0. Escape inside its settings closes only the
        // settings, and Return resumes at 1 with the cursor turned off.
        Host.Press(KeyCode.Escape);
        Assert.True(shown("EscMenu"));
        Assert.Equal(0f, Time.timeScale);
        Host.Click("EscSettingsButton");
        Host.Press(KeyCode.Escape);
        Assert.False(shown("SettingsMenu"));
        Host.Click("EscReturnButton");
        Assert.False(shown("EscMenu"));
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Singleton<InputManager>.Instance.IsCursorEnabled());

        // The main menu leaves time at normal speed with no player. Exit sets Application.HasQuit,
        // which is cleared again so later tests start with it false.
        mainMenu();
        Assert.True(shown("TitleScreenUI"));
        Assert.Null(player);
        Assert.Equal(1f, Time.timeScale);
        Host.Click("ExitButton");
        Assert.True(Application.HasQuit);
        Application.HasQuit = false;
        AssertNoExceptions();
    }

    [Fact]
    public void F11_VersionCheck()
    {
        try
        {
            // The local version is 0.9.2. A minor bump to 0.10.0 gives the new-version message, a
            // patch bump to 0.9.5 the small-update message, and equal versions hide the panel.
            // 0.10.0 ranks above 0.9.2 only when parts compare as numbers.
            startWithRemoteVersion("0.10.0");
            Assert.Contains("LocalVersionLabel: 0.9.2", Host.Screen());
            Assert.Contains("RemoteVersionLabel: 0.10.0", Host.Screen());
            Assert.Contains("A new version of the game is out!", Host.Screen());

            startWithRemoteVersion("0.9.5");
            Assert.Contains("A small update is out.", Host.Screen());
            startWithRemoteVersion("0.9.2");
            Assert.False(shown("NewVersionPanel"));
        }
        finally
        {
            // Cleared in finally so that a failed assert still leaves later starts without the
            // local version server mapping.
            System.Environment.SetEnvironmentVariable("WWW_LOCAL_HOSTS", null);
        }
        AssertNoExceptions();
    }

    [Fact]
    public void F12_ErrorWindow()
    {
        // A saved Story game past level 1 without the human's facts: the Story button's handler fails on it.
        File.WriteAllText(Path.Combine(SaveFolder, "StoryModeData.json"), "{ \"CurentLevelID\": \"Story2\", \"LevelIDsBeatenThisPlaythrough\": [ \"Story1\" ] }");
        Host.Start(SaveFolder);
        Host.Click("StoryButton");
        Host.Frames(1);
        // The error window shows the exception's stack trace and a context line with the version,
        // level and room. It pauses the game and keeps Escape from opening the Esc menu, and its
        // exit button quits.
        Assert.Contains("NullReferenceException", Host.Find("ErrorStackTraceLabel").GetComponent<Text>().text);
        Assert.Contains("ErrorContextLabel: 0.9.2 | Story2 | UpgradeRoom", Host.Screen());
        Assert.Equal(0f, Time.timeScale);
        Host.Press(KeyCode.Escape);
        Assert.False(shown("EscMenu"));
        Host.Click("ErrorExitButton");
        Assert.True(Application.HasQuit);
        Application.HasQuit = false;
    }

    [Fact]
    public void F13_Hud()
    {
        start("StoryButton");
        Assert.True(shown("EnergyUI"));
        Assert.Equal(2, Host.Find("EnergyDividers").transform.childCount);
        // With the sword in hand the crosshairs are off; turning the mouse moves the sword
        // indicator away from 90 degrees.
        Assert.False(Host.Find("Crosshairs").GetComponent<Image>().enabled);
        Host.Mouse(5f, 0f);
        Host.Frames(3);
        Assert.NotEqual(90f, Host.Find("SwordIndicator").transform.localEulerAngles.z, 1);
        // After pressing S, the screen shows a label with the save folder path.
        Host.Press(KeyCode.S);
        Assert.Contains("SaveDataLabel: Save data folder: " + SaveFolder, Host.Screen());

        winRound();
        // After the win the HUD shows one upgrade available; spending it on BowUnlock hides the
        // label.
        Assert.Contains("UpgradesAvailableLabel: Upgrades: 1", Host.Screen());
        var upgrades = Singleton<UpgradeManager>.Instance;
        upgrades.TryUpgradeAbility(upgrades.GetUpgrade(UpgradeType.BowUnlock));
        Assert.False(shown("UpgradesAvailableLabel"));
        // Key 2 switches to the bow, which turns the crosshairs on.
        Host.Press(KeyCode.Alpha2);
        Assert.True(Host.Find("Crosshairs").GetComponent<Image>().enabled);
        // Three held draws of 0.3 seconds each pass without the energy warning. A fourth press
        // shows Not Enough Energy and leaves the fill under one third.
        for (int i = 0; i < 3; i++)
        {
            Host.Hold(KeyCode.Mouse0);
            Host.Seconds(0.3f);
            Host.Release(KeyCode.Mouse0);
            Host.Frames(1);
        }
        Assert.False(shown("InsufficientEnergyText"));
        Host.Press(KeyCode.Mouse0);
        Host.Frames(1);
        Assert.Contains("InsufficientEnergyText: Not Enough Energy!", Host.Screen());
        Assert.True(Host.Find("EnergyFill").GetComponent<Image>().fillAmount < 1f / 3f);
        AssertNoExceptions();
    }

    [Fact]
    public void F14_CamerasAndTime()
    {
        // At the title the arena camera sits on TitleScreenCameraTarget. Once the game starts it
        // moves to CommentatorCameraTarget with a 40 degree field of view.
        var arenaCamera = Host.Find("ArenaCamera").GetComponent<Camera>();
        Assert.True(shown("TitleScreenCamera"));
        Assert.Equal(Host.Find("TitleScreenCameraTarget").transform.position, arenaCamera.transform.position);
        start("StoryButton");
        Assert.False(shown("TitleScreenCamera"));
        Assert.Equal(Host.Find("CommentatorCameraTarget").transform.position, arenaCamera.transform.position);
        Assert.Equal(40f, arenaCamera.fieldOfView);
        Assert.False(shown("ComingUpUI"));

        // The sword cuts an enemy placed in front: the game slows for a moment and the player's camera shakes.
        void cutEnemyInFront()
        {
            Character enemy = enemies()[0];
            // The enemy is placed one unit in front of the player, facing back at it.
            enemy.transform.position = player.transform.position + player.transform.forward;
            enemy.transform.rotation = Quaternion.LookRotation(-player.transform.forward);
            Host.Mouse(5f, 0f);
            Host.Frames(2);
            Host.Press(KeyCode.Mouse0);
            Host.Frames(1);
            Host.Animation("PlayerUpperBody", "OnSwordSwingStarted");
            // Touches every chunk of the enemy on each frame while the blade sweeps, for up to
            // three frames, stopping once time slows, which marks a hit.
            for (int i = 0; i < 3 && Time.timeScale == 1f; i++)
            {
                foreach (var chunk in enemy.GetComponentsInChildren<PicaVoxel.Chunk>())
                {
                    Host.Touch(player.GetCharacterModel().SwordHitArea.gameObject, chunk.gameObject);
                }
                Host.Mouse(-2.5f, 0f);
                Host.Frames(1);
            }
        }
        cutEnemyInFront();
        // A cut slows time to 0.7 and shakes the camera, shown by a nonzero local offset; normal
        // speed returns within 0.4 seconds.
        Assert.Equal(0.7f, Time.timeScale, 3);
        Assert.NotEqual(Vector3.zero, Host.Find("PlayerCamera").transform.localPosition);
        Host.Seconds(0.4f);
        Assert.Equal(1f, Time.timeScale);

        rideLift();
        // Victory slow motion at 0.1 ends within 1.1 seconds. Escape then pauses at 0, and the
        // second Escape closes the menu again.
        killEnemies(0f);
        Assert.Equal(0.1f, Time.timeScale, 3);
        Host.Seconds(1.1f);
        Assert.Equal(1f, Time.timeScale);
        Host.Press(KeyCode.Escape);
        Assert.Equal(0f, Time.timeScale);
        Host.Press(KeyCode.Escape);

        // Down in the upgrade room, the arena camera previews the next level's enemies one after another.
        rideLift();
        Assert.True(shown("ComingUpUI"));
        var focused = new HashSet<Character>();
        // Over 500 frames, every enemy whose position the camera sits at exactly 2 up and 4 toward
        // −z counts as focused; at least two different enemies must be framed.
        for (int i = 0; i < 500; i++)
        {
            Host.Frames(1);
            focused.UnionWith(enemies().Where(e => (e.transform.position + new Vector3(0f, 2f, -4f) - arenaCamera.transform.position).magnitude < 0.01f));
        }
        Assert.True(focused.Count >= 2);

        // With a clone in the clone room, whose camera has a shaker too, the player's own camera still shakes.
        UseUpgradeStation();
        ClickUpgrade(UpgradeType.Clone);
        // The clone upgrade's sequence runs, then the player is let go by firing the robot's
        // ReleasePlayerAfterClone event.
        Host.Seconds(4.5f);
        Host.Animation("UpgradeRobot", "ReleasePlayerAfterClone");
        Host.Seconds(1f);
        cutEnemyInFront();
        Assert.NotEqual(Vector3.zero, Host.Find("PlayerCamera").transform.localPosition);
        Host.Seconds(1f);
        // Riding up hides the ComingUp preview.
        rideLift();
        Assert.False(shown("ComingUpUI"));
        AssertNoExceptions();
    }

    // From the title: the game starts and the player's robot is built in the start area.
    private static void start(string button)
    {
        Host.Click(button);
        // 3.5 seconds covers the construction of the player's robot before a test goes on.
        Host.Seconds(3.5f);
    }

    // Escape, then the main menu: the scene is loaded again.
    private static void mainMenu()
    {
        Host.Press(KeyCode.Escape);
        Host.Click("EscMainMenuButton");
        // Two frames let the title scene come back before anything is checked.
        Host.Frames(2);
    }

    // The player enters the lift and rides it up or down; the first tutorial overlay is closed.
    private static void rideLift()
    {
        Host.Touch(Host.Find("Lift"), player.gameObject);
        Host.Seconds(6f);
        // The overlay is checked first because not every ride shows it.
        if (shown("TutorialOverlay"))
        {
            Host.Click("TutorialOverlayOKButton");
        }
    }

    private static List<Character> enemies()
    {
        return Singleton<CharacterTracker>.Instance.GetEnemyCharacters();
    }

    private static void killEnemies(float wait = 1.5f)
    {
        // Every enemy is credited to the player. The default 1.5 seconds lets the end of the round
        // play out, while 0 checks the moment right after the kill.
        foreach (var enemy in enemies())
        {
            enemy.Kill(player);
        }
        Host.Seconds(wait);
    }

    // Up to the arena, the enemies killed, down to the upgrade room, where the player stays until the garbage robots
    // are done (garbage that they still carry is destroyed when the lift goes up).
    private static void winRound()
    {
        rideLift();
        killEnemies();
        rideLift();
        // At most 30 waits of half a second, so up to 15 seconds, stopping early once no
        // GarbageRobot is left.
        for (int i = 0; i < 30 && Object.FindObjectsOfType<GarbageRobot>().Length > 0; i++)
        {
            Host.Seconds(0.5f);
        }
    }

    private static bool shown(string name)
    {
        // Host.Find must return an object; activeSelf reflects only that object's own flag, not an
        // inactive parent.
        return Host.Find(name).activeSelf;
    }

    private static void assertPlayerAt(string spawnPoint)
    {
        // The player must be within 0.5 units of the named spawn point.
        Assert.True((player.transform.position - Host.Find(spawnPoint).transform.position).magnitude < 0.5f);
    }

    private static Sprite difficultySprite(DifficultyTier tier)
    {
        return Singleton<EndlessModeManager>.Instance.DifficultyDescriptions.First(d => d.Tier == tier).LabelSprite;
    }

    private static string music()
    {
        // Music is the first looping AudioSource on the AudioManager. When that source is stopped
        // the result is null, which fails any StartsWith check.
        var source = Singleton<AudioManager>.Instance.GetComponents<AudioSource>().First(s => s.loop);
        return source.isPlaying ? source.clip.name : null;
    }

    private string saved(string key)
    {
        // Each save key is its own key.json file in SaveFolder; File.ReadAllText throws if the
        // file does not exist.
        return File.ReadAllText(Path.Combine(SaveFolder, key + ".json"));
    }

    // A new start whose version check is answered by a server on this machine with the given latest version.
    private void startWithRemoteVersion(string latest)
    {
        // Port 0 lets the system pick a free port, which is read back from LocalEndpoint below.
        var server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        // Accepts a single connection and reads the request once into a 4096-byte buffer that is
        // then dropped. It answers with a fixed HTTP 200 whose JSON body holds the latest version.
        // Content-Length uses body.Length, which matches the byte count because the body is ASCII.
        server.AcceptTcpClientAsync().ContinueWith(accepted =>
        {
            using var client = accepted.Result;
            var stream = client.GetStream();
            stream.Read(new byte[4096], 0, 4096);
            string body = "{\"latest\":\"" + latest + "\"}";
            byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body);
            stream.Write(reply, 0, reply.Length);
        });
        // Pairs itch.io with the listener's port and is set before Host.Start, so the new start
        // sees it.
        System.Environment.SetEnvironmentVariable("WWW_LOCAL_HOSTS", "itch.io=" + ((IPEndPoint)server.LocalEndpoint).Port);
        Host.Start(SaveFolder);
        bool loaded = false;
        Singleton<GlobalEventManager>.Instance.AddEventListener("RemoteVersionLoaded", () => loaded = true);
        // Steps up to 500 frames, sleeping 10 ms before each so that the server task can answer,
        // until RemoteVersionLoaded fires.
        for (int i = 0; i < 500 && !loaded; i++)
        {
            System.Threading.Thread.Sleep(10);
            Host.Frames(1);
        }
        // The listener is stopped after the wait, freeing the port whether or not a request
        // arrived.
        server.Stop();
    }
}
