/*
 * Instantiates enemy prefabs under the level's world root and looks up enemy prefabs by type or by
 * a text spawn ID, all from the Enemies configuration array. SpawnEnemy by type resolves a
 * configuration and then hands its prefab to the prefab overload. Spawn-ID lookups build a
 * lowercase-keyed cache on first use. GetEnemiesAndSpawnCostString applies the same filter as that
 * cache to list enemies with their costs.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyFactory : Singleton<EnemyFactory>
{
    public EnemyConfiguration[] Enemies;
    public FloorTriggerProbe FloorTriggerProbePrefab;
    public KickTriggerProbe KickTriggerProbePrefab;

    private Dictionary<string, Character> _enemyCharactersBySpawnID;

    /// <summary>
    /// Expects Enemies to hold a configuration with this enemy type, because the result of
    /// GetEnemyConfiguration is used without a null check.
    /// </summary>
    public Transform SpawnEnemy(EnemyType enemyType, Vector3 spawnPosition, Vector3 lookAtPoint)
    {
        var enemyConfiguration = GetEnemyConfiguration(enemyType);

        return SpawnEnemy(enemyConfiguration.EnemyPrefab, spawnPosition, lookAtPoint);
    }

    public Transform SpawnEnemy(Transform enemyPrefab, Vector3 spawnPosition, Vector3 lookAtPoint)
    {
        var instance = Instantiate(enemyPrefab);

        // The instance is parented without keeping world position, and the next two lines then set
        // its world position and facing directly.
        instance.SetParent(Singleton<LevelSpecificWorldRoot>.Instance.transform, false);
        instance.transform.position = spawnPosition;
        // Only yaw is set, so the enemy faces the horizontal direction from the spawn point toward
        // lookAtPoint with pitch and roll at zero.
        instance.transform.eulerAngles = new Vector3(0, WorldQueries.GetRotationYFromDirection(lookAtPoint - spawnPosition), 0);

        var character = instance.GetComponent<Character>();

        if(character != null)
        {
            character.SetSpawnPosition(spawnPosition);
        }

        return instance;
    }
    
    /// <summary>
    /// The lookup ignores case because both keys and the query are lowercased. The cache is built
    /// once, so later edits to Enemies are not picked up. An entry needs a non-empty SpawnID and a
    /// SpawnCost other than -1. When two prefabs share a lowercased ID, the later one in the array
    /// wins. Returns null when the ID is not found.
    /// </summary>
    public Character GetEnemyPrefabFromSpawnID(string spawnID)
    {
        if(_enemyCharactersBySpawnID == null)
        {
            _enemyCharactersBySpawnID = new Dictionary<string, Character>();

            for(int i = 0; i < Enemies.Length; i++)
            {
                if (Enemies[i].EnemyPrefab != null)
                {
                    Character character = Enemies[i].EnemyPrefab.GetComponent<Character>();

                    if(character != null && !string.IsNullOrEmpty(character.SpawnID) && character.SpawnCost != -1)
                    {
                        _enemyCharactersBySpawnID[character.SpawnID.ToLower()] = character;
                    }
                }
            }
        }

        if(_enemyCharactersBySpawnID.ContainsKey(spawnID.ToLower()))
        {
            return _enemyCharactersBySpawnID[spawnID.ToLower()];
        }
        
        return null;
    }

    /// <summary>
    /// Builds a string such as "Enemies: a (3), b (5), other (betting only)". Entries come in array
    /// order and duplicates are kept.
    /// </summary>
    public string GetEnemiesAndSpawnCostString()
    {
        string result = "Enemies: ";

        for (int i = 0; i < Enemies.Length; i++)
        {
            if (Enemies[i].EnemyPrefab != null)
            {
                Character character = Enemies[i].EnemyPrefab.GetComponent<Character>();

                if (character != null && !string.IsNullOrEmpty(character.SpawnID) && character.SpawnCost != -1)
                {
                    // A separator is added only after the first entry, detected by the string
                    // having grown past its prefix. The closing ", other" text is appended even
                    // when nothing qualified.
                    if(result.Length > "Enemies: ".Length)
                    {
                        result += ", ";
                    }

                    result += $"{character.SpawnID.ToLower()} ({character.SpawnCost})";
                }
            }
        }

        result += ", other (betting only)";

        return result;
    }

    /// <summary>
    /// Returns null when no configuration has this type; a matching configuration is expected to
    /// have a prefab.
    /// </summary>
    public Character GetEnemyPrefab(EnemyType enemyType)
    {
        var config = GetEnemyConfiguration(enemyType);

        if (config != null)
        {
            return config.EnemyPrefab.GetComponent<Character>();
        }

        return null;
    }

    /// <summary>
    /// A linear search that returns the first configuration with a matching type, or null.
    /// </summary>
    private EnemyConfiguration GetEnemyConfiguration(EnemyType enemyType)
    {
        for (int i = 0; i < Enemies.Length; i++)
        {
            if (Enemies[i].EnemyType == enemyType)
            {
                return Enemies[i];
            }
        }

        return null;
    }
}
