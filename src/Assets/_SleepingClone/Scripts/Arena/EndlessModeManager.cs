/*
 * Answers questions about the current level's difficulty tier, which it reads from LevelManager's
 * current level description each time it is asked.
 */
using UnityEngine;

public class EndlessModeManager : Singleton<EndlessModeManager>
{
    public DifficultyDescription[] DifficultyDescriptions;

    public DifficultyDescription GetCurrentDifficultyDescription()
    {
        DifficultyTier tier = Singleton<LevelManager>.Instance.GetCurrentLevelDescription().DifficultyTier;

        // The first entry listing the tier wins; null when none lists it.
        for (int i = 0; i < DifficultyDescriptions.Length; i++)
        {
            if (DifficultyDescriptions[i].Tier == tier)
            {
                return DifficultyDescriptions[i];
            }
        }

        return null;
    }

    // True while no endless level of the current level's tier has been won this run.
    public bool IsCurrentLevelFirstInDifficultyTier()
    {
        DifficultyTier tier = Singleton<LevelManager>.Instance.GetCurrentLevelDescription().DifficultyTier;
        LevelDescription[] levels = Singleton<LevelManager>.Instance.EndlessLevels;

        // The current level counts too. For example, on the second Silver level of a run, the
        // first Silver level has been won, so the result is false.
        for (int i = 0; i < levels.Length; i++)
        {
            if (levels[i].DifficultyTier == tier && Singleton<GameDataManager>.Instance.HasPlayedLevel(levels[i].LevelID))
            {
                return false;
            }
        }

        return true;
    }
}
