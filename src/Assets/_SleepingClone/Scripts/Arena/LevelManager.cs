/*
 * Chooses, spawns and clears arena levels. The current level is an ID held by GameDataManager,
 * looked up in StoryLevels in story mode and in EndlessLevels otherwise. ResetCurrentLevelToStart
 * and PickNextLevel set that ID. SpawnCurrentLevel loads its prefab under LevelSpecificWorldRoot
 * and places the enemies, and CleanUpLevel removes them.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelManager : Singleton<LevelManager>
{
    // Played in order.
    public LevelDescription[] StoryLevels;
    // Picked by difficulty tier; Twitch mode plays these too.
    public LevelDescription[] EndlessLevels;

    private GameObject _spawnedLevel;
    private LevelDescription _lastSpawnedLevelDescription;

    public void SpawnCurrentLevel()
    {
        // An ID matching no level of the current mode restarts the run, clearing the levels won.
        if (GetCurrentLevelDescription() == null)
        {
            ResetCurrentLevelToStart();
        }

        LevelDescription description = GetCurrentLevelDescription();

        // The scene registers each level prefab under its PrefabName.
        GameObject levelPrefab = Resources.Load(description.PrefabName) as GameObject;
        _spawnedLevel = Instantiate(levelPrefab);
        _spawnedLevel.transform.SetParent(Singleton<LevelSpecificWorldRoot>.Instance.transform, false);
        // Kept apart from the current ID, which can move on while this level is still in play.
        _lastSpawnedLevelDescription = description;

        Singleton<CharacterTracker>.Instance.ResetEnemySpawnedCount();
        spawnEnemies(description);

        Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.LevelSpawned);
    }

    // Each EnemyCount takes that many of the level's spawn points of its enemy type.
    private void spawnEnemies(LevelDescription description)
    {
        // Spawn points are gathered once; each EnemyCount then filters them by enemy type.
        SpawnPoint[] spawnPoints = _spawnedLevel.GetComponentsInChildren<SpawnPoint>();

        for (int i = 0; i < description.EnemyCounts.Count; i++)
        {
            EnemyCount enemyCount = description.EnemyCounts[i];
            List<SpawnPoint> matchingSpawnPoints = new List<SpawnPoint>();
            for (int j = 0; j < spawnPoints.Length; j++)
            {
                if (spawnPoints[j].EnemyType == enemyCount.EnemyType)
                {
                    matchingSpawnPoints.Add(spawnPoints[j]);
                }
            }

            // Uses the first Count matching points in the order GetComponentsInChildren returns
            // them, so the level needs at least Count points of that type; extra points stay
            // empty.
            for (int j = 0; j < enemyCount.Count; j++)
            {
                Transform spawnTransform = matchingSpawnPoints[j].transform;
                Transform enemy = Singleton<EnemyFactory>.Instance.SpawnEnemy(enemyCount.EnemyType, spawnTransform.position, spawnTransform.position + spawnTransform.forward);
                Singleton<AIManager>.Instance.OnEnemySpawnedFromSpawnPoint(enemy, matchingSpawnPoints[j]);
            }
        }
    }

    // Removes the level and its living enemies; garbage is left to the GarbageManager.
    public void CleanUpLevel()
    {
        // Destroy is deferred, so the level stays in the scene until the end of this frame.
        Destroy(_spawnedLevel);

        // Only the characters the tracker lists as enemies are destroyed; the player is kept.
        List<Character> enemies = Singleton<CharacterTracker>.Instance.GetEnemyCharacters();
        for (int i = 0; i < enemies.Count; i++)
        {
            Destroy(enemies[i].gameObject);
        }
    }

    public void ResetCurrentLevelToStart()
    {
        Singleton<GameDataManager>.Instance.ClearLevelsWon();

        // Story restarts at StoryLevels[0]; other modes draw an endless level, as PickNextLevel
        // does.
        if (isStoryMode())
        {
            Singleton<GameDataManager>.Instance.SetCurrentLevelID(StoryLevels[0].LevelID);
        }
        else
        {
            Singleton<GameDataManager>.Instance.SetCurrentLevelID(pickEndlessLevel().LevelID);
        }
    }

    public void PickNextLevel()
    {
        if (isStoryMode())
        {
            // Finds the current level's index by reference. For example, from index 2 the next ID
            // is that of StoryLevels[3], so a level must follow the current one.
            int index = System.Array.IndexOf(StoryLevels, GetCurrentLevelDescription());
            Singleton<GameDataManager>.Instance.SetCurrentLevelID(StoryLevels[index + 1].LevelID);
        }
        else
        {
            Singleton<GameDataManager>.Instance.SetCurrentLevelID(pickEndlessLevel().LevelID);
        }
    }

    // The lowest tier that has levels not yet won this run, and a random one of those;
    // once every endless level has been won, a random level of the highest tier.
    private LevelDescription pickEndlessLevel()
    {
        // One pass keeps only unplayed levels of the lowest tier seen so far: a lower tier empties
        // the list, an equal one joins it, and a higher one is skipped. Tiers compare by their
        // order in DifficultyTier.
        List<LevelDescription> candidates = new List<LevelDescription>();
        for (int i = 0; i < EndlessLevels.Length; i++)
        {
            LevelDescription level = EndlessLevels[i];
            if (Singleton<GameDataManager>.Instance.HasPlayedLevel(level.LevelID))
            {
                continue;
            }
            // For example, unplayed Silver A, Bronze B, Silver C and Bronze D give [A], then [B],
            // then [B] with C skipped, then [B, D].
            if (candidates.Count > 0 && level.DifficultyTier < candidates[0].DifficultyTier)
            {
                candidates.Clear();
            }
            if (candidates.Count == 0 || level.DifficultyTier == candidates[0].DifficultyTier)
            {
                candidates.Add(level);
            }
        }

        // Once every level is played, the same pass is run for the highest tier, ignoring played
        // state.
        if (candidates.Count == 0)
        {
            for (int i = 0; i < EndlessLevels.Length; i++)
            {
                LevelDescription level = EndlessLevels[i];
                if (candidates.Count > 0 && level.DifficultyTier > candidates[0].DifficultyTier)
                {
                    candidates.Clear();
                }
                if (candidates.Count == 0 || level.DifficultyTier == candidates[0].DifficultyTier)
                {
                    candidates.Add(level);
                }
            }
        }

        // The int Random.Range excludes its max, so any index from 0 to Count-1 can come out;
        // EndlessLevels must not be empty.
        return candidates[Random.Range(0, candidates.Count)];
    }

    public void MarkCurrentLevelAsWon()
    {
        Singleton<GameDataManager>.Instance.MarkCurrentLevelAsWon();
    }

    public bool HasPassedFirstLevel()
    {
        // True once GameDataManager counts at least one won level.
        return Singleton<GameDataManager>.Instance.GetNumberOfLevelsWon() > 0;
    }

    // A final level ends the story where it is won.
    public bool ShouldReturnToElevatorAfterVictory()
    {
        // Reads the last spawned level, so a level must have been spawned first.
        return !_lastSpawnedLevelDescription.LevelTags.Contains(LevelTags.FinalLevel);
    }

    public LevelDescription GetCurrentLevelDescription()
    {
        string levelID = Singleton<GameDataManager>.Instance.GetCurrentLevelID();
        // Any mode other than Story, including None, looks in EndlessLevels.
        LevelDescription[] levels = isStoryMode() ? StoryLevels : EndlessLevels;

        for (int i = 0; i < levels.Length; i++)
        {
            if (levels[i].LevelID == levelID)
            {
                return levels[i];
            }
        }

        // Null when the ID matches no level in that array.
        return null;
    }

    public LevelDescription GetLastSpawnedLevelDescription()
    {
        return _lastSpawnedLevelDescription;
    }

    public string GetLastSpawnedLevelID()
    {
        // Asked by the error window at any time, also before a level was spawned.
        return _lastSpawnedLevelDescription != null ? _lastSpawnedLevelDescription.LevelID : null;
    }

    private bool isStoryMode()
    {
        return Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Story;
    }
}
