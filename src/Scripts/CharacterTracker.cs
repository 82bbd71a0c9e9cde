/*
 * Central registry of characters. Each Character adds itself to the living list on Start, moves to
 * the dead list when it dies and leaves both when destroyed. Enemies are characters that are
 * neither the player nor neutral, and the tracker counts how many have been registered since the
 * last reset. The query methods search the living list for FirstPersonMover opponents by angle,
 * direction and distance.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterTracker : Singleton<CharacterTracker>
{
    private List<Character> _livingCharacters;
    private List<Character> _deadCharacters;

    private int _enemiesSpawned;
    private FirstPersonMover _player;

    public override void Awake()
    {
        base.Awake();
        _livingCharacters = new List<Character>();
        _deadCharacters = new List<Character>();
    }

    public void SetPlayer(FirstPersonMover player)
    {
        _player = player;
    }

    /// <summary>
    /// Returns -1 as a sentinel when no player is set, so any "closer than" test treats the
    /// position as in range.
    /// </summary>
    public float GetDistanceToPlayer(Vector3 position)
    {
        if (_player == null)
        {
            return -1f;
        }
        return (_player.transform.position - position).magnitude;
    }

    /// <summary>
    /// No duplicate check: registering a character twice lists it twice and counts it twice as an
    /// enemy.
    /// </summary>
    public void TrackLivingCharacter(Character character)
    {
        _livingCharacters.Add(character);
        if (!character.IsPlayer && !character.IsNeutral)
        {
            _enemiesSpawned++;
        }
        Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.CharacterAdded, character);
    }

    public void OnCharacterDied(Character character, Character killer)
    {
        _livingCharacters.Remove(character);
        _deadCharacters.Add(character);
        Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.CharacterKilled, character);
    }

    public void ResetEnemySpawnedCount()
    {
        _enemiesSpawned = 0;
    }

    public int GetEnemiesSpawnedCount()
    {
        return _enemiesSpawned;
    }

    /// <summary>
    /// Returns the internal list itself, so callers see later changes and any edit they make
    /// affects the tracker.
    /// </summary>
    public List<Character> GetDeadCharacters()
    { 
        return _deadCharacters;
    }

    /// <summary>
    /// Works for a character in neither list; each list drops only one occurrence.
    /// </summary>
    public void OnCharacterDestroyed(Character character)
    {
        if (_livingCharacters.Contains(character) == true)
        {
        _livingCharacters.Remove(character);
        }
        if (_deadCharacters.Contains(character) == true)
        {
            _deadCharacters.Remove(character);
        }
    }

    public FirstPersonMover GetPlayer()
    {
        return _player;
    }

    public bool IsPlayerAlive()
    {
        FirstPersonMover player = GetPlayer();
        if (player != null)
        {
            return player.IsAlive();
        }
        return false;
    }

    public Transform GetPlayerTransform()
    {
        FirstPersonMover player = GetPlayer();
        if (player != null)
        {
            return player.transform;
        }
        return null;
    }

    public bool HasLivingEnemies()
    {
        for (int i = 0; i < _livingCharacters.Count; i++)
        {
            if (!_livingCharacters[i].IsPlayer && !_livingCharacters[i].IsNeutral)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Builds a new list on each call, a snapshot that does not follow later deaths.
    /// </summary>
    public List<Character> GetEnemyCharacters()
    {
        List<Character> enemies = new List<Character>();
        for (int i = 0; i < _livingCharacters.Count; i++)
        {
            if (!_livingCharacters[i].IsPlayer && !_livingCharacters[i].IsNeutral)
            {
                enemies.Add(_livingCharacters[i]);
            }
        }
        return enemies;
    }

    /// <summary>
    /// Returns the opposing FirstPersonMover whose bearing from targetTransform is closest to that
    /// transform's yaw, within maxAngle degrees and with no distance limit. An opponent is any
    /// character whose IsPlayer differs, so neutral characters count as opponents of the player.
    /// Example: with maxAngle 30 and candidates 10 and 25 degrees off, the one at 10 wins. minAngle
    /// starts at 361, above any possible difference of at most 180.
    /// </summary>
    public FirstPersonMover GetEnemyAtClosestAngleInDirection(Character askingCharacter, Transform targetTransform, float maxAngle)
    {
        FirstPersonMover enemyInSights = null;
        float minAngle = 361f;

        for (int i = 0; i < _livingCharacters.Count; i++)
        {
            FirstPersonMover firstPersonMover = _livingCharacters[i] as FirstPersonMover;
            if (firstPersonMover == null || askingCharacter.IsPlayer == _livingCharacters[i].IsPlayer)
            {
                continue;
            }

            Vector3 currentDiff = firstPersonMover.transform.position - targetTransform.position;
            float angleDiffFromXTarget = Mathf.Abs(Mathf.DeltaAngle(WorldQueries.GetRotationYFromDirection(currentDiff), targetTransform.eulerAngles.y));
            if (angleDiffFromXTarget < maxAngle && angleDiffFromXTarget < minAngle)
            {
                minAngle = angleDiffFromXTarget;
                enemyInSights = firstPersonMover;
            }
        }

        return enemyInSights;
    }

    /// <summary>
    /// Returns the first upright opponent in list order, not the nearest one, that is within
    /// maxDistance and within 60 degrees of target's yaw plus angleYOffset.
    /// </summary>
    public FirstPersonMover GetLivingUprightEnemyInDirection(FirstPersonMover target, float maxDistance, float angleYOffset)
    { 
        for (int i = 0; i < _livingCharacters.Count; i++)
        {
            FirstPersonMover firstPersonMover = _livingCharacters[i] as FirstPersonMover;
            if (firstPersonMover == null || target == firstPersonMover || firstPersonMover.HasFallenDown() || target.IsPlayer == firstPersonMover.IsPlayer)
            {
                continue;
            }

            Vector3 currentDiff = firstPersonMover.transform.position - target.transform.position;
            if (currentDiff.magnitude <= maxDistance)
            {
                float currentDiffAngle = WorldQueries.GetRotationYFromDirection(currentDiff);
                float angleDiffFromXTarget = Mathf.DeltaAngle(target.transform.eulerAngles.y + angleYOffset, currentDiffAngle);

                if (Mathf.Abs(angleDiffFromXTarget) < 60f)
                {
                    return firstPersonMover;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Includes every side, and the character standing at position itself if it is upright.
    /// </summary>
    public List<FirstPersonMover> GetLivingUprightCharactersAround(Vector3 position, float range)
    {
        List<FirstPersonMover> characters = new List<FirstPersonMover>();
        for (int i = 0; i < _livingCharacters.Count; i++)
        {
            FirstPersonMover firstPersonMover = _livingCharacters[i] as FirstPersonMover;
            if (firstPersonMover == null || firstPersonMover.HasFallenDown())
            {
                continue;
            }

            Vector3 currentDiff = firstPersonMover.transform.position - position;
            if (currentDiff.magnitude <= range)
            {
                characters.Add(firstPersonMover);
            }
        }
        return characters;
    }
}
