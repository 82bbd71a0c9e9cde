/*
 * Holds one game mode's saved progress: clone count, current level, upgrade levels, skill points,
 * human facts and the levels beaten this playthrough. It also carries an unsaved dirty flag that
 * GameDataManager polls to decide when to write the record.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Implements a YAGNI approach: to be added to only when needed.
/// </summary>
public class GameData {
    public int NumClones;
    public int NumLevelsWon;
    public string CurentLevelID;
    public Dictionary<UpgradeType, int> PlayerUpgrades;
    public int AvailableSkillPoints;
    public HumanFactSet HumanFacts;
    public List<string> LevelIDsBeatenThisPlaythrough;
    public List<string> LevelPrefabsBeatenThisPlaythrough;
    private bool _isDirty = false;

    /// <summary>
    /// Only the collections are recreated here, as empty instances, so later Add and Contains calls
    /// on them do not meet null.
    /// </summary>
    public void RepairAnyMissingFields() {
        if (PlayerUpgrades == null) {
            PlayerUpgrades = new Dictionary<UpgradeType, int>();
        }
        if (LevelIDsBeatenThisPlaythrough == null) {
            LevelIDsBeatenThisPlaythrough = new List<string>();
        }
        if (LevelPrefabsBeatenThisPlaythrough == null) {
            LevelPrefabsBeatenThisPlaythrough = new List<string>();
        }
    }
    public void SetDirty(bool value) {
        _isDirty = value;
    }
    public bool IsDirty() {
        return _isDirty;
    }
}
