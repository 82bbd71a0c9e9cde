/*
 * Plain data holders: LevelDescription names a level's ID, prefab, per-type enemy counts, progress
 * trigger, tags and difficulty tier.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyCount {
	public EnemyType EnemyType;
	public int Count;
}

public class LevelDescription {
    public string LevelID;
    public string PrefabName;
    public List<EnemyCount> EnemyCounts;
    public MetagameProgress ProgressTrigger;
    public List<LevelTags> LevelTags;
    public DifficultyTier DifficultyTier;
}
