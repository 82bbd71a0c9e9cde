/*
 * Exercises story mode's upgrade room and commentator speech through Host: winning rounds, buying
 * upgrades and clones at the upgrade station, clones taking over, spoken sentences with subtitles,
 * announcer and positional sounds, and the saw blade against a Spidertron. The helpers rideLift,
 * killEnemies and winRound chain into the usual route of arena, win, and back down to the upgrade
 * room. playCounts reads SequencePlayCounts.json from the save folder to learn which speech
 * variants were played, and Sentences gives the sentences expected for each variant, so tests can
 * check what was said without knowing which variant was picked.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using PicaVoxel;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UpgradeAndSpeechTests : GameTest
{
    [Fact]
    public void U1_UpgradeStationGrabsPlayerAndOpensUpgradeUI()
    {
        Host.Click("StoryButton");
        winRound();
        Singleton<UpgradeManager>.Instance.SetAvailableSkillPoints(2); // as after two won rounds
        // Using the station makes the robot grab the player: the player is reparented to the robot
        // hand and the upgrade UI opens.
        UseUpgradeStation();
        Animator robot = Host.Find("UpgradeRobot").GetComponent<Animator>();
        Assert.True(robot.GetBool("GrabPlayer"));
        Assert.Equal(Host.Find("UpgradeRobotHand").transform, player().transform.parent);
        Assert.True(Host.Find("UpgradeUI").activeSelf);

        ClickUpgrade(UpgradeType.BowUnlock);
        ClickUpgrade(UpgradeType.KickUnlock);
        // With both points spent, the UI closes within 1.5 s and the robot runs PerformUpgrade.
        // Firing ReleasePlayerAfterUpgrade returns the player to WorldRoot.
        Host.Seconds(1.5f);
        Assert.False(Host.Find("UpgradeUI").activeSelf);
        Assert.Equal("PerformUpgrade", robot.CurrentState);
        Host.Animation("UpgradeRobot", "ReleasePlayerAfterUpgrade");
        Assert.Equal(Singleton<WorldRoot>.Instance.transform, player().transform.parent);
        Host.Seconds(1.5f);
        Assert.True(Host.Find("TutorialOverlayBow").activeSelf);
        Assert.True(Host.Find("TutorialOverlayKick").activeSelf);

        // Closed without an upgrade: released at once.
        Host.Click("TutorialOverlayBowOKButton");
        Host.Click("TutorialOverlayKickOKButton");
        UseUpgradeStation();
        Assert.True(robot.GetBool("GrabPlayer"));
        // Cancelling also clears GrabPlayer.
        Host.Click("UpgradeCancelButton");
        Assert.Equal(Singleton<WorldRoot>.Instance.transform, player().transform.parent);
        Assert.False(robot.GetBool("GrabPlayer"));
        AssertNoExceptions();
    }

    [Fact]
    public void U2_BuyUpgrade()
    {
        Host.Click("StoryButton");
        winRound();
        UseUpgradeStation();
        UpgradeManager upgrades = Singleton<UpgradeManager>.Instance;

        // Refused without the bow, and the one point from the single won round is kept.
        ClickUpgrade(UpgradeType.ArrowWidth); // needs the bow
        Assert.Equal(1, upgrades.GetAvailableSkillPoints());
        ClickUpgrade(UpgradeType.BowUnlock);
        // Refused again because the bow used the only point. Neither refusal raises ArrowWidth.
        ClickUpgrade(UpgradeType.ArrowWidth); // no point left
        Assert.Equal(0, upgrades.GetAvailableSkillPoints());
        Assert.Equal(1, upgrades.GetPlayerUpgradeLevel(UpgradeType.BowUnlock));
        Assert.Equal(0, upgrades.GetPlayerUpgradeLevel(UpgradeType.ArrowWidth));
        // One frame after buying, the save file already holds the bow's level.
        Host.Frames(1);
        Assert.Contains("\"BowUnlock\": 1", File.ReadAllText(Path.Combine(SaveFolder, "StoryModeData.json")));

        Host.Seconds(1.5f);
        Host.Animation("UpgradeRobot", "ReleasePlayerAfterUpgrade");
        Host.Seconds(1.5f);
        Host.Click("TutorialOverlayBowOKButton");
        // Key 2 equips the bow once its tutorial overlay is closed.
        Host.Press(KeyCode.Alpha2);
        Assert.Equal(WeaponType.Bow, player().GetEquippedWeaponType());
        AssertNoExceptions();
    }

    [Fact]
    public void U2_RepeatableUpgradeUpToItsMaximum()
    {
        Host.Click("StoryButton");
        winRound();
        Singleton<UpgradeManager>.Instance.SetAvailableSkillPoints(4); // as after four won rounds
        UseUpgradeStation();

        // Four clicks, but EnergyRecharge stops at level 3, so one of the four points remains. At
        // that level the upgrade's value is 2.5.
        for (int i = 0; i < 4; i++)
        {
            ClickUpgrade(UpgradeType.EnergyRecharge);
        }
        Assert.Equal(3, Singleton<UpgradeManager>.Instance.GetPlayerUpgradeLevel(UpgradeType.EnergyRecharge));
        Assert.Equal(1, Singleton<UpgradeManager>.Instance.GetAvailableSkillPoints());
        Assert.Contains("UpgradeIconLimitedAmount: 3/3", Host.Screen());
        Assert.Equal(2.5f, player().GetUpgrade<SingleValueFloatUpgrade>(UpgradeType.EnergyRecharge).Value);
        AssertNoExceptions();
    }

    [Fact]
    public void U3_CloneUpgrade()
    {
        Host.Click("StoryButton");
        winRound();
        UseUpgradeStation();
        ClickUpgrade(UpgradeType.Clone);
        // The robot is in MakeClone 1.5 s after the purchase. After 3 s more the clone stands
        // neutral within 0.1 of CloneEndPoint, and the announcer and subtitles note it.
        Host.Seconds(1.5f);
        Assert.Equal("MakeClone", Host.Find("UpgradeRobot").GetComponent<Animator>().CurrentState);
        Host.Seconds(3f);

        FirstPersonMover clone = Object.FindObjectOfType<CloneUpgradeRoomController>().GetComponent<FirstPersonMover>();
        Assert.True(clone.IsNeutral);
        Assert.True((clone.transform.position - Host.Find("CloneEndPoint").transform.position).magnitude < 0.1f);
        Assert.Equal(1, Singleton<CloneManager>.Instance.GetNumClones());
        Assert.Single(Object.FindObjectsOfType<CloneUIIcon>());
        Assert.Equal("AnnounceCloneCreated0", Host.Find("AnnouncerSpeaker").GetComponent<AudioSource>().clip.name);
        Assert.Contains("Subtitles: A spare body. Smart.", Host.Screen());
        Host.Animation("UpgradeRobot", "ReleasePlayerAfterClone");
        Assert.Equal(Singleton<WorldRoot>.Instance.transform, player().transform.parent);
        AssertNoExceptions();
    }

    [Fact]
    public void U4_CloneTakesOverAndCloneKilled()
    {
        Host.Click("StoryButton");
        // Each pass wins a round, buys a clone, waits 4 s and fires the release event, so two
        // clones exist afterwards.
        for (int i = 0; i < 2; i++)
        {
            winRound();
            UseUpgradeStation();
            ClickUpgrade(UpgradeType.Clone);
            Host.Seconds(4f);
            Host.Animation("UpgradeRobot", "ReleasePlayerAfterClone");
        }
        var clones = Object.FindObjectsOfType<CloneUpgradeRoomController>().Select(c => c.GetComponent<FirstPersonMover>()).ToList();
        Assert.Equal(2, clones.Count);
        Assert.Equal(2, Object.FindObjectsOfType<CloneUIIcon>().Length);

        Host.Seconds(2f); // the commentator has done talking about the new clone

        // The player kills the first clone, which removes one clone and one icon and brings the
        // commentator's line.
        clones[0].Kill(player());
        Host.Seconds(1.5f);
        Assert.Equal(1, Singleton<CloneManager>.Instance.GetNumClones());
        Assert.Single(Object.FindObjectsOfType<CloneUIIcon>());
        Assert.Contains("Subtitles: The human destroyed its own clone!", Host.Screen());

        rideLift();
        // An enemy kills the player. Within 5 s the remaining clone becomes the player, stops
        // being neutral, and leaves no clones or icons behind.
        player().Kill(Singleton<CharacterTracker>.Instance.GetEnemyCharacters()[0]);
        Host.Seconds(5f);
        Assert.Equal(clones[1], player());
        Assert.False(clones[1].IsNeutral);
        Assert.Equal(0, Singleton<CloneManager>.Instance.GetNumClones());
        Assert.Empty(Object.FindObjectsOfType<CloneUIIcon>());
        AssertNoExceptions();
    }

    [Fact]
    public void S1_CommentatorSpeechWithSubtitles()
    {
        var said = new List<string>();
        Text subtitles = Host.Find("Subtitles").GetComponent<Text>();
        // Records the subtitle text at the start of each spoken sentence, so said holds the
        // sentences in order.
        Singleton<GlobalEventManager>.Instance.AddEventListener("SpeechSentenceStarted", () => said.Add(subtitles.text));
        Host.Click("StoryButton");
        Host.Seconds(6f);
        Assert.Equal(new[] { "Welcome to the arena, folks!", "A fresh human mind in a fresh robot body." }, said);

        said.Clear();
        winRound();
        Host.Seconds(3f);
        // Play counts hold only the variants played so far, so exactly one victory key and one
        // Story2 intro key are present. The expected sentences are the victory variant's followed
        // by the intro's.
        string victory = playCounts().Keys.Single(name => name.StartsWith("GenericVictory"));
        string intro = playCounts().Keys.Single(name => name.StartsWith("LevelIntro-Story2"));
        Assert.Equal(Sentences[victory].Concat(Sentences[intro]), said);
        // Once the speech ends the subtitle is blank.
        Assert.Equal("", subtitles.text);

        // The next victory rotates to a variant not heard yet.
        said.Clear();
        winRound();
        Host.Seconds(3f);
        string nextVictory = playCounts().Keys.Single(name => name.StartsWith("GenericVictory") && name != victory);
        Assert.Equal(Sentences[nextVictory].Append("Floor spikes! Watch your step."), said);
        AssertNoExceptions();
    }

    // On a machine whose locale writes decimals with a comma, the speech data's delays are read as written.
    [Fact]
    public void S1_SpeechOnACommaDecimalMachine()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // de-DE writes decimals with a comma. The game restarts under it so the speech data is
        // loaded under that culture, and the finally block puts the old culture back.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Host.Start(SaveFolder);
            var said = new List<string>();
            Singleton<GlobalEventManager>.Instance.AddEventListener("SpeechSentenceStarted", () => said.Add(Host.Find("Subtitles").GetComponent<Text>().text));
            Host.Click("StoryButton");
            Host.Seconds(6f);
            // Both opening sentences are still spoken within 6 s.
            Assert.Equal(2, said.Count);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void SubtitlesTurnedOffInTheSettings()
    {
        var said = new List<string>();
        Text subtitles = Host.Find("Subtitles").GetComponent<Text>();
        // Each entry pairs the sentence being spoken with the subtitle text, so an empty part
        // after "|" shows that speech went on while subtitles were off.
        Singleton<GlobalEventManager>.Instance.AddEventListener("SpeechSentenceStarted", () => said.Add(Singleton<SpeechAudioManager>.Instance.GetCurrentSentence().SpeechText + "|" + subtitles.text));
        Host.Click("StoryButton");
        // Escape opens the menu. The two later presses close the settings and then the menu.
        Host.Press(KeyCode.Escape);
        Host.Click("EscSettingsButton");
        Host.Click("SubtitlesToggle");
        Host.Press(KeyCode.Escape);
        Host.Press(KeyCode.Escape);
        Host.Seconds(6f);
        Assert.Equal(new[] { "Welcome to the arena, folks!|", "A fresh human mind in a fresh robot body.|" }, said);

        // After a restart the options screen still shows subtitles off, so the setting was saved.
        Host.Start(SaveFolder);
        Host.Click("OptionsButton");
        Assert.False(Host.Find("SubtitlesToggle").GetComponent<Toggle>().isOn);
        AssertNoExceptions();
    }

    [Fact]
    public void S2_AnnouncerAndSoundEffects()
    {
        Host.Click("StoryButton");
        rideLift();
        Host.Click("TutorialOverlayOKButton");
        // Music is taken to be the one looping source on the AudioManager.
        AudioSource music = Singleton<AudioManager>.Instance.GetComponents<AudioSource>().Single(source => source.loop);
        Assert.True(music.isPlaying);
        Assert.StartsWith("CombatMusic", music.clip.name);

        // Killing the enemies stops the combat music and plays RoundVictory. 3 s later the
        // announcer and the victory music follow.
        killEnemies();
        Host.Frames(1);
        Assert.False(music.isPlaying);
        Assert.Contains(Singleton<AudioManager>.Instance.GetComponents<AudioSource>(), source => source.isPlaying && source.clip.name == "RoundVictory");
        Host.Seconds(3f);
        Assert.Equal("AnnounceVictory0", Host.Find("AnnouncerSpeaker").GetComponent<AudioSource>().clip.name);
        Assert.True(music.isPlaying);
        Assert.StartsWith("VictoryMusic", music.clip.name);

        // Other positional sounds may be playing (garbage robots): the welding one is found by its clip.
        Host.Animation("UpgradeRobot", "StartWelding");
        AudioSource welding = Object.FindObjectsOfType<AudioSource>().Single(source => source.clip != null && source.clip.name.StartsWith("Welding"));
        Assert.NotNull(welding.GetComponent<WorldAudioSource>());
        // The welding sound is placed at the robot's position.
        Assert.Equal(Host.Find("UpgradeRobot").transform.position, welding.transform.position);
        Host.Seconds(1.5f);
        // Back in the pool when the clip is over (the pool may already have handed it to another sound).
        Assert.False(welding.gameObject.activeSelf && welding.clip.name.StartsWith("Welding"));
        AssertNoExceptions();
    }

    /// <summary>
    /// Moves a story save to its last level and restarts so that level loads.
    /// </summary>
    [Fact]
    public void S3_SawBladeFailsToCutSpidertron()
    {
        // A saved story game at its last level: a saw blade and two Spidertrons (walkers).
        Host.Click("StoryButton");
        Singleton<GameDataManager>.Instance.SetCurrentLevelID("Story5");
        Host.Frames(1);
        Host.Start(SaveFolder);
        Host.Click("StoryButton");
        Host.Frames(1);
        MortarWalker walker = Object.FindObjectOfType<MortarWalker>();
        GameObject saw = Host.Find("SawBladeCutArea");
        GameObject chunk = walker.GetComponentInChildren<Chunk>().gameObject;

        // The first cut on a Spidertron brings the commentator's line and leaves the walker alive.
        Host.Touch(saw, chunk);
        Host.Frames(2);
        Assert.Contains("Subtitles: Spidertrons are immune to saw blades.", Host.Screen());
        Assert.True(walker.IsAlive());
        Host.Seconds(2f);
        // A second cut 2 s later says nothing, and the line's play count stays at 1.
        Host.Touch(saw, chunk);
        Host.Frames(2);
        Assert.DoesNotContain("Subtitles", Host.Screen());
        Assert.Equal(1, playCounts()["SpidertronIsImmuneToSawblades"]);
        AssertNoExceptions();
    }

    // The sentences of the speech variants these tests hear, as in Resources/Speech/Speech.tsv.
    private static readonly Dictionary<string, string[]> Sentences = new Dictionary<string, string[]>
    {
        ["GenericVictory1"] = new[] { "What a fight!" },
        ["GenericVictory2"] = new[] { "The human wins again!", "Impressive." },
        ["GenericVictory3"] = new[] { "Victory for the human." },
        ["LevelIntro-Story2-1"] = new[] { "Next up: the saw blade!", "Mind the blade, human." },
        ["LevelIntro-Story2-2"] = new[] { "The saw blade is spinning today." },
    };

    private static FirstPersonMover player()
    {
        return Singleton<CharacterTracker>.Instance.GetPlayer();
    }

    // The player steps into the lift, and the lift travels.
    private static void rideLift()
    {
        Host.Touch(Host.Find("Lift"), player().GetComponentInChildren<Collider>().gameObject);
        Host.Seconds(6f);
    }

    private static void killEnemies()
    {
        foreach (Character enemy in Singleton<CharacterTracker>.Instance.GetEnemyCharacters())
        {
            enemy.Kill(player());
        }
    }

    // Up to the arena, the round won (its enemies killed, as F5 has it) and down to the upgrade room.
    private static void winRound()
    {
        rideLift();
        Host.Click("TutorialOverlayOKButton");
        killEnemies();
        Host.Seconds(3f);
        rideLift();
    }

    // The saved play counts of the speech sequences.
    private Dictionary<string, int> playCounts()
    {
        // Maps each played speech sequence name to how often it has played, as stored in the save
        // folder.
        return JsonConvert.DeserializeObject<Dictionary<string, int>>(File.ReadAllText(Path.Combine(SaveFolder, "SequencePlayCounts.json")));
    }
}
