/*
 * Keeps three independent GameData records, one each for story, endless and Twitch modes, plus
 * endless and Twitch high-score lists, all loaded from DataRepository by Initialize. Every public
 * accessor goes through getCurrentGameData, which picks the record for GameFlowManager's current
 * mode, so the same call reads or writes different progress depending on mode. Setters only mark
 * the record dirty; Update writes each dirty record and clears its flag. High-score lists are not
 * dirty-tracked and are saved as soon as they change. Initialize must run before any accessor,
 * since the fields start null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// NOTE: This implementation uses automatic saving; generally you would want to introduce 
// a more explicit form of saving, but YAGNI!

/// <summary>
/// Manages all the game data in a centralized location.
/// Automatically saves changed data each frame, so that we have persistent state after the game closes!
/// Depends on the DataRepository.
/// 
/// Follows a YAGNI approach: we'll introduce functionality as we need it, but no sooner.
/// </summary>
public class GameDataManager : Singleton<GameDataManager> {

    private GameData _storyModeData;
    private GameData _endlessModeData;
    private GameData _twitchModeData;
	private List<HighScoreData> _endlessHighScores;
    private List<HighScoreData> _twitchHighScores;

    public void Initialize() {
        // A loaded record goes through RepairAnyMissingFields because a save can hold null
        // collections. A missing save gets a fresh record whose dirty flag makes the next Update
        // write it.
        if (Singleton<DataRepository>.Instance.TryLoad<GameData>("StoryModeData", out _storyModeData)) {
            _storyModeData.RepairAnyMissingFields();
        } else {
            _storyModeData = createNewGameData();
        }
        if (Singleton<DataRepository>.Instance.TryLoad<GameData>("EndlessModeData", out _endlessModeData)) {
            _endlessModeData.RepairAnyMissingFields();
        } else {
            _endlessModeData = createNewGameData();
        }
		if (Singleton<DataRepository>.Instance.TryLoad<GameData>("TwitchModeData", out _twitchModeData)) {
			_twitchModeData.RepairAnyMissingFields();
		} else {
			_twitchModeData = createNewGameData();
		}
		// Missing high-score lists are created empty and saved at once, since these lists have no
		// dirty flag for Update to pick up.
		if (!Singleton<DataRepository>.Instance.TryLoad<List<HighScoreData>>("EndlessHighScores", out _endlessHighScores)) {
            _endlessHighScores = new List<HighScoreData>();
			Singleton<DataRepository>.Instance.Save(_endlessHighScores, "EndlessHighScores");
		}
		if (!Singleton<DataRepository>.Instance.TryLoad<List<HighScoreData>>("TwitchHighScores", out _twitchHighScores)) {
			_twitchHighScores = new List<HighScoreData>();
			Singleton<DataRepository>.Instance.Save(_twitchHighScores, "TwitchHighScores");
		}
	}

	/// <returns>A new game data.</returns>
	private GameData createNewGameData() {
		GameData gameData = new GameData();
		gameData.NumClones = 0;
		gameData.NumLevelsWon = 0;
		gameData.AvailableSkillPoints = 0;
		// Upgrades and human facts come from their own managers, so those singletons must be
		// usable before Initialize creates new data.
		gameData.PlayerUpgrades = Singleton<UpgradeManager>.Instance.CreateDefaultPlayerUpgrades();
		gameData.HumanFacts = Singleton<HumanFactsManager>.Instance.GetRandomFactSet();
		gameData.LevelIDsBeatenThisPlaythrough = new List<string>();
		gameData.LevelPrefabsBeatenThisPlaythrough = new List<string>();
		gameData.SetDirty(true);
		return gameData;
	}

    /// <summary>
    /// Automatically save changed game data to persistent storage each frame.
    /// </summary>
    private void Update() {
        // Several setter calls in one frame lead to a single save. The null checks cover frames
        // before Initialize has run.
        if (_storyModeData != null && _storyModeData.IsDirty()) {
            Singleton<DataRepository>.Instance.Save(_storyModeData, "StoryModeData");
            _storyModeData.SetDirty(false);
        }
        if (_endlessModeData != null && _endlessModeData.IsDirty()) {
            Singleton<DataRepository>.Instance.Save(_endlessModeData, "EndlessModeData");
            _endlessModeData.SetDirty(false);
        }
        if (_twitchModeData != null && _twitchModeData.IsDirty()) {
            Singleton<DataRepository>.Instance.Save(_twitchModeData, "TwitchModeData");
            _twitchModeData.SetDirty(false);
        }
    }

	// --- Access Data --- //

	private GameData getCurrentGameData() {
		// Any other mode logs an error and returns null.
		if (Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Story) {
			return _storyModeData;
		} else if (Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Endless) {
			return _endlessModeData;
		} else if (Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Twitch) {
			return _twitchModeData;
		}
        Debug.LogError("getCurrentGameData - Game Mode not set!");
        return null;
    }

    private void setDirty() {
		getCurrentGameData().SetDirty(true);
	}

	public void SetNumClones(int numClones) {
		getCurrentGameData().NumClones = numClones;
		setDirty();
	}

	public void IncreaseNumClones(int numToAdd) {
		getCurrentGameData().NumClones += numToAdd;
		setDirty();
	}

	public int GetNumClones() {
		return getCurrentGameData().NumClones;
	}

	/// <summary>
	/// Appends the current ID and the current level's prefab name side by side. Repeats are kept,
	/// so winning the same level twice adds two entries to each list.
	/// </summary>
	public void MarkCurrentLevelAsWon() {
		GameData data = getCurrentGameData();
		data.LevelIDsBeatenThisPlaythrough.Add(data.CurentLevelID);
		data.LevelPrefabsBeatenThisPlaythrough.Add(Singleton<LevelManager>.Instance.GetCurrentLevelDescription().PrefabName);
		setDirty();
	}

	public void ClearLevelsWon() {
		getCurrentGameData().LevelIDsBeatenThisPlaythrough = new List<string>();
		getCurrentGameData().LevelPrefabsBeatenThisPlaythrough = new List<string>();
        setDirty();
	}

    /// <summary>
    /// Checks only the beaten list, so a level that was entered but not won returns false.
    /// </summary>
    public bool HasPlayedLevel(string levelID) {
        return getCurrentGameData().LevelIDsBeatenThisPlaythrough.Contains(levelID);
    }

	public void SetCurrentLevelID(string levelID) {
		getCurrentGameData().CurentLevelID = levelID;
		setDirty();
	}

	public string GetCurrentLevelID() {
		return getCurrentGameData().CurentLevelID;
	}

    /// <summary>
    /// Counts entries with repeats included: beating levels A, B and A again gives 3.
    /// </summary>
    public int GetNumberOfLevelsWon() {
        return getCurrentGameData().LevelIDsBeatenThisPlaythrough.Count;
    }

    /// <summary>
    /// Counts matching prefab names in the beaten list one by one; with entries [X, Y, X] and
    /// prefabName X this returns 2.
    /// </summary>
    public int GetNumTimesPlayedLevelPrefab(string prefabName) {
        List<string> prefabNames = getCurrentGameData().LevelPrefabsBeatenThisPlaythrough;
        int timesPlayed = 0;
        for (int i = 0; i < prefabNames.Count; ++i) {
            if (prefabNames[i] == prefabName) {
                timesPlayed++;
            }
        }
        return timesPlayed;
    }

    public int GetNumTimesPlayedLevel(string levelID) {
        int timesPlayed = 0;
        List<string> ids = getCurrentGameData().LevelIDsBeatenThisPlaythrough;
        for (int i = 0; i < ids.Count; ++i) {
            if (ids[i] == levelID) {
                timesPlayed++;
            }
        }
        return timesPlayed;
    }

    public void ResetPlayerUpgrades() {
        getCurrentGameData().PlayerUpgrades = Singleton<UpgradeManager>.Instance.CreateDefaultPlayerUpgrades();
		setDirty();
	}

	public void SetAvailableSkillPoints(int value) {
		getCurrentGameData().AvailableSkillPoints = value;
		setDirty();
		// The event fires after the value is stored, so listeners that call
		// GetAvailableSkillPoints see the new amount.
		Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.AvailableSkillPointsChanged);
	}

	public int GetAvailableSkillPoints() {
        return getCurrentGameData().AvailableSkillPoints;
    }

    /// <summary>
    /// Returns the live dictionary. Edits made through it are not marked dirty, whereas
    /// SetUpgradeLevel marks the record for saving.
    /// </summary>
    public Dictionary<UpgradeType, int> GetPlayerUpgradeDictionary() {
        return getCurrentGameData().PlayerUpgrades;
    }

    public void SetUpgradeLevel(UpgradeType upgradeType, int level) {
        // The indexer adds the key if it is absent or overwrites its level.
        getCurrentGameData().PlayerUpgrades[upgradeType] = level;
		setDirty();
	}

    public void SetHumanFacts(HumanFactSet humanFacts) {
        getCurrentGameData().HumanFacts = humanFacts;
        setDirty();
        Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.HumanFactsGenerated);
    }

    public HumanFactSet GetHumanFacts() {
        return getCurrentGameData().HumanFacts;
    }

	/// <summary>
	/// Builds an entry from a copy of the current human facts and the level reached, which is one
	/// past the levels won, so 4 wins records level 5. The entry goes into the current mode's list,
	/// which is re-sorted with CompareByHighScoreDesc and saved. In story mode nothing is stored,
	/// but the entry is still returned.
	/// </summary>
	public HighScoreData SaveCurrentEndlessOrTwitchDataAsHighScore() {
		HighScoreData highScoreData = new HighScoreData();
		highScoreData.HumanFacts = getCurrentGameData().HumanFacts.Copy();
		highScoreData.LevelReached = GetNumberOfLevelsWon() + 1;
		if (Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Endless) {
			_endlessHighScores.Add(highScoreData);
			_endlessHighScores.Sort(HighScoreData.CompareByHighScoreDesc);
			Singleton<DataRepository>.Instance.Save<List<HighScoreData>>(_endlessHighScores, "EndlessHighScores");
		} else if (Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Twitch) {
			_twitchHighScores.Add(highScoreData);
			_twitchHighScores.Sort(HighScoreData.CompareByHighScoreDesc);
			Singleton<DataRepository>.Instance.Save<List<HighScoreData>>(_twitchHighScores, "TwitchHighScores");
		}
		return highScoreData;
	}

	/// <summary>
	/// The entry returned by SaveCurrentEndlessOrTwitchDataAsHighScore is the same object held in
	/// the list, so edits a caller makes to it can be persisted by this method.
	/// </summary>
	public void SaveHighScoreDataWithoutModifyingIt() {
		if (Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Endless) {
			Singleton<DataRepository>.Instance.Save<List<HighScoreData>>(_endlessHighScores, "EndlessHighScores");
		} else if (Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Twitch) {
			Singleton<DataRepository>.Instance.Save<List<HighScoreData>>(_twitchHighScores, "TwitchHighScores");
		}
	}

	/// <summary>
	/// Returns the live list, so callers see later additions. Story mode logs an error and gets
	/// null.
	/// </summary>
	public List<HighScoreData> GetHighScores() {
		if (Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Endless) {
			return _endlessHighScores;
		} else if (Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Twitch) {
			return _twitchHighScores;
		}
		Debug.LogError("Unsupported game mode!");
		return null;
	}

}
