/*
 * Checks the game's first two steps from a fresh start: booting to the title screen, including the
 * reset dialog that appears when the saved settings file can't be parsed, and starting a Story
 * game on its first level with the player at the start room.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class FlowTests : GameTest
{
    [Fact]
    public void F1_BootToTitleScreen()
    {
        Assert.True(Host.Find("TitleScreenUI").activeSelf);
        Assert.Contains("VersionLabel: Version: 0.9.2", Host.Screen());
        Assert.False(Host.Find("SaveDataResetDialog").activeSelf);

        // Writing unreadable JSON and starting again over the same folder makes the settings load
        // fail, so the dialog appears and names Settings.
        File.WriteAllText(Path.Combine(SaveFolder, "Settings.json"), "{ broken");
        Host.Start(SaveFolder);
        Assert.True(Host.Find("SaveDataResetDialog").activeSelf);
        Assert.Contains("Settings", Host.Screen());
        AssertNoExceptions();
    }

    [Fact]
    public void F2_StartStoryGame()
    {
        Host.Click("StoryButton");
        Host.Frames(2);

        FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
        Assert.False(Host.Find("TitleScreenUI").activeSelf);
        Assert.Equal("Story1", Singleton<LevelManager>.Instance.GetLastSpawnedLevelID());
        Assert.Equal(2, Singleton<CharacterTracker>.Instance.GetEnemyCharacters().Count);
        Assert.Equal(ArenaLiftPosition.StartArea, Singleton<ArenaLiftManager>.Instance.GetLiftTarget());
        // The spawn is checked within half a unit, not for exact equality.
        Assert.True((player.transform.position - Host.Find("StartRoomSpawnPoint").transform.position).magnitude < 0.5f);
        Assert.Contains(Singleton<GameDataManager>.Instance.GetHumanFacts().GetFullName(), Host.Screen());
        AssertNoExceptions();
    }
}
