using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// F8: GameDataManager saves a game's data through DataRepository under persistentDataPath and reads it back at the
// next start; an unreadable save file is recovered from its last good copy or reported.
public class F8_SaveAndLoadTests : IDisposable
{
    private readonly string _saveFolder = Path.Combine(Path.GetTempPath(), "F8_" + Guid.NewGuid().ToString("N"));

    public F8_SaveAndLoadTests()
    {
        Engine.Reset();
        Directory.CreateDirectory(_saveFolder);
        Application.persistentDataPath = _saveFolder;
    }

    public void Dispose()
    {
        Engine.Reset();
        Directory.Delete(_saveFolder, true);
    }

    [Fact]
    public void F8_SaveAndLoad()
    {
        GameDataManager gameData = startGame(GameMode.Story);
        int skillPointEvents = 0;
        Singleton<GlobalEventManager>.Instance.AddEventListener("AvailableSkillPointsChanged", () => skillPointEvents++);
        Engine.RunFrame();

        Singleton<UpgradeManager>.Instance.IncreaseSkillPoints();
        gameData.SetUpgradeLevel(UpgradeType.Jetpack, 1);
        gameData.SetCurrentLevelID("Level3");
        gameData.IncreaseNumClones(2);
        string humanName = gameData.GetHumanFacts().GetFullName();
        Engine.RunFrame();
        setGameMode(GameMode.Endless);
        gameData.SaveCurrentEndlessOrTwitchDataAsHighScore();

        Assert.Equal(1, skillPointEvents);
        Assert.DoesNotContain("Dirty", File.ReadAllText(Path.Combine(_saveFolder, "StoryModeData.json")));

        Engine.Reset();
        gameData = startGame(GameMode.Story);
        Assert.Equal(1, gameData.GetAvailableSkillPoints());
        Assert.Equal(1, gameData.GetPlayerUpgradeDictionary()[UpgradeType.Jetpack]);
        Assert.Equal(1, gameData.GetPlayerUpgradeDictionary()[UpgradeType.EnergyCapacity]);
        Assert.Equal("Level3", gameData.GetCurrentLevelID());
        Assert.Equal(2, gameData.GetNumClones());
        Assert.Equal(humanName, gameData.GetHumanFacts().GetFullName());
        setGameMode(GameMode.Endless);
        Assert.Single(gameData.GetHighScores());
        Assert.Equal(1, gameData.GetHighScores()[0].LevelReached);
        Assert.Empty(Singleton<DataRepository>.Instance.GetLoadedDataCorruptWithNoRecovery());
    }

    [Fact]
    public void F8_UnreadableSaveIsRecoveredOrReported()
    {
        GameDataManager gameData = startGame(GameMode.Story);
        Engine.RunFrame();
        gameData.SetAvailableSkillPoints(3);
        Engine.RunFrame();

        Engine.Reset();
        File.WriteAllText(Path.Combine(_saveFolder, "StoryModeData.json"), "{ \"NumClones\": ");
        gameData = startGame(GameMode.Story);
        Assert.Equal(3, gameData.GetAvailableSkillPoints());
        Assert.Empty(Singleton<DataRepository>.Instance.GetLoadedDataCorruptWithNoRecovery());

        Engine.Reset();
        foreach (string file in Directory.GetFiles(_saveFolder, "StoryModeData*"))
        {
            File.WriteAllText(file, "not json");
        }
        gameData = startGame(GameMode.Story);
        Assert.Equal(new List<string> { "StoryModeData" }, Singleton<DataRepository>.Instance.GetLoadedDataCorruptWithNoRecovery());
        Assert.Equal(0, gameData.GetAvailableSkillPoints());
    }

    // The managers that GameDataManager's loading and saving reach, with the game in the given mode, initialized as
    // GameFlowManager.Start does.
    private static GameDataManager startGame(GameMode mode)
    {
        var managers = new GameObject("Managers");
        managers.AddComponent<GlobalEventManager>();
        managers.AddComponent<DataRepository>();
        var upgrades = managers.AddComponent<UpgradeManager>();
        upgrades.PlayerStartUpgrades = new List<UpgradeTypeAndLevel> { new UpgradeTypeAndLevel { UpgradeType = UpgradeType.EnergyCapacity } };
        var humanFacts = managers.AddComponent<HumanFactsManager>();
        humanFacts.SpreadsheetPathUnderAssets = "Data/HumanFacts";
        humanFacts.AgeRange = new MinMaxRange { Min = 20f, Max = 60f };
        humanFacts.FavouriteColors = new[] { new HumanFavouriteColor { ColorName = "Red", ColorValue = Color.red } };
        // GameFlowManager.Start would boot the whole game; only its game mode is needed here.
        managers.AddComponent<GameFlowManager>().enabled = false;
        setGameMode(mode);
        var gameData = managers.AddComponent<GameDataManager>();

        humanFacts.Initialize();
        gameData.Initialize();
        return gameData;
    }

    private static void setGameMode(GameMode mode)
    {
        typeof(GameFlowManager).GetField("_gameMode", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(Singleton<GameFlowManager>.Instance, mode);
    }
}
