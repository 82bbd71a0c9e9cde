/*
 * Turns the !clone, !spawn and !enemies chat commands into game actions paid for with viewer coins
 * from TwitchCurrencyManager. Each command runs its checks in order, replies in chat with the
 * first one that fails, and spends coins only after all of them pass. Spawns are limited to one
 * per viewer per round and MaxEnemiesPerRound in total, tracked in a dictionary that is cleared on
 * each LevelSpawned event. Accepted spawns go to an audience member. A pending count, lowered by
 * OnSpawnedEnemyFromAudience, tells other code whether spawns are still in flight.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Handles moderating the spawning of enemies from chat
/// </summary>
public class TwitchEnemySpawnManager : Singleton<TwitchEnemySpawnManager>
{
    /// <summary>
    /// Coin price of one clone, compared with the sender's balance before anything is deducted.
    /// </summary>
    public int CloneCost;
    public int MaxClones;
    /// <summary>
    /// Cap on viewers who may spawn between LevelSpawned events. Each viewer spawns at most one
    /// enemy, so this also caps enemies.
    /// </summary>
    public int MaxEnemiesPerRound;
    public Collider ReinforcementSpawnArea;
    public PooledPrefab TwitchEnemyNameTagPool;

    bool _hasAddedChatListener;
    /// <summary>
    /// Spawns handed to the audience but not yet reported back through OnSpawnedEnemyFromAudience.
    /// </summary>
    int _numEnemiesWaitingToSpawn;
    // username -> spawned
    Dictionary<string, bool> _usersWhoSpawnedEnemiesThisRound;

    public void Initialize()
    {
        // The flag prevents a second chat listener on repeat calls. The dictionary is created only
        // here, so spawn commands need Initialize to have run.
        if (!_hasAddedChatListener && TwitchChatClient.singleton != null)
        {
            _hasAddedChatListener = true;
            TwitchChatClient.singleton.AddChatListener(onTwitchChatMessage);

            _usersWhoSpawnedEnemiesThisRound = new Dictionary<string, bool>();

            Singleton<GlobalEventManager>.Instance.AddEventListener(GlobalEvents.LevelSpawned, onLevelSpawned);
        }
    }

    void onTwitchChatMessage(ref TwitchChatter.TwitchChatMessage msg)
    {
        // The text is lowercased before matching, so "!CLONE" works here, unlike the currency
        // manager's case-sensitive commands.
        if (msg.chatMessagePlainText.ToLower().StartsWith("!clone"))
        {
            // !clone
            string[] inputs = msg.chatMessagePlainText.ToLower().Split(" ".ToCharArray());

            // The first token must be exactly "!clone"; longer words sharing the prefix are
            // ignored with no reply.
            if (inputs[0] != "!clone") { return; }

            // not enough coins
            int coins = Singleton<TwitchCurrencyManager>.Instance.GetNumCoins(msg.userName);
            if (coins < CloneCost)
            {
                // Checked before the clone cap, so a viewer short of coins hears about cost even
                // when clones are maxed.
                Singleton<TwitchManager>.Instance.SendChatMessage(msg.userName + " Clone Cost: " + CloneCost + ", You have: " + coins);
                return;
            }

            // already at max
            if (Singleton<CloneManager>.Instance.GetNumClones() >= MaxClones)
            {
                Singleton<TwitchManager>.Instance.SendChatMessage(msg.userName + " Max clones reached!");
                return;
            }

            // all good, spawn the clone!
            Singleton<TwitchCurrencyManager>.Instance.DeductCoins(msg.userName, CloneCost);
            Singleton<CloneManager>.Instance.CreateClone(false);
            Singleton<TwitchManager>.Instance.SendChatMessage(msg.userName + " <3 CLONE CREATED! <3");
            Singleton<GameUIRoot>.Instance.TwitchCloneCreatedUI.Show(msg.userName);
        }
        else if (msg.chatMessagePlainText.ToLower().StartsWith("!spawn"))
        {
            // !spawn [enemy]
            string[] inputs = msg.chatMessagePlainText.ToLower().Split(" ".ToCharArray());
            // Needs exactly the command and one enemy id. Extra spaces create extra tokens and
            // fail this check.
            if (inputs.Length != 2)
            {
                Singleton<TwitchManager>.Instance.SendChatMessage(msg.userName + " Command usage: !spawn [enemyType]");
                return;
            }

            // safety check to handle case where audience typed in spawn after final wave defeated
            if (Singleton<ArenaLiftManager>.Instance.GetLiftTarget() != ArenaLiftPosition.Arena ||
                Singleton<GameFlowManager>.Instance.HasWonRound() ||
                !Singleton<GameFlowManager>.Instance.IsInCombat() ||
                Singleton<GameFlowManager>.Instance.HasLostRound())
            {
                // Blocks spawning unless the lift is at the arena and the round is in combat,
                // neither won nor lost.
                Singleton<TwitchManager>.Instance.SendChatMessage("Spawning disabled right now.");
                return;
            }

            // invalid enemy type
            Character enemyPrefab = Singleton<EnemyFactory>.Instance.GetEnemyPrefabFromSpawnID(inputs[1]);
            if (enemyPrefab == null)
            {
                Singleton<TwitchManager>.Instance.SendChatMessage(msg.userName + " No such enemy: " + inputs[1]);
                return;
            }

            // not enough coins
            int coins = Singleton<TwitchCurrencyManager>.Instance.GetNumCoins(msg.userName);
            // Cost comes from the enemy prefab, so each enemy type has its own price.
            if (coins < enemyPrefab.SpawnCost)
            {
                Singleton<TwitchManager>.Instance.SendChatMessage(msg.userName + " Cost: " + enemyPrefab.SpawnCost + ", You have: " + coins);
                return;
            }

            // already spawned
            if (_usersWhoSpawnedEnemiesThisRound.ContainsKey(msg.userName.ToLower()))
            {
                Singleton<TwitchManager>.Instance.SendChatMessage(msg.userName + " You can only spawn one enemy per round!");
                return;
            }

            // too many enemies this round
            if (_usersWhoSpawnedEnemiesThisRound.Count >= MaxEnemiesPerRound)
            {
                // The dictionary holds one entry per spawning viewer, so its Count is the number
                // of enemies spawned this round.
                Singleton<TwitchManager>.Instance.SendChatMessage(msg.userName + " Max enemies spawned this level! (" + MaxEnemiesPerRound + ")");
                return;
            }

            // all good, spawn the enemy!
            _usersWhoSpawnedEnemiesThisRound[msg.userName.ToLower()] = true;

            // determine enemy's position
            Vector3 spawnMin = ReinforcementSpawnArea.bounds.min;
            Vector3 spawnMax = ReinforcementSpawnArea.bounds.max;
            // Picks a random x and z inside the spawn collider's bounds, starting at y = 200. The
            // downward raycast drops the point onto the first surface hit; if nothing is hit, it
            // stays at 200.
            Vector3 enemyPosition = new Vector3(Random.Range(spawnMin.x, spawnMax.x), 200, Random.Range(spawnMin.z, spawnMax.z));
            RaycastHit hit;
            if (Physics.Raycast(enemyPosition, -Vector3.up, out hit))
            {
                enemyPosition = hit.point;
            }

            // Raised before the hand-off, so IsWaitingToSpawnEnemies reports true at once.
            _numEnemiesWaitingToSpawn++;

            // find someone in the audience to do the spawning. we do this so audience members get to see the naming theming
            Singleton<AudienceRoot>.Instance.MakeRandomAudienceMemberSpawnEnemy(enemyPrefab, enemyPosition + new Vector3(0,5,0), msg.userName);

            // deduct their coins
            Singleton<TwitchCurrencyManager>.Instance.DeductCoins(msg.userName, enemyPrefab.SpawnCost);

            // place a bet as spawning in enemies is a gamble
            Singleton<TwitchBettingManager>.Instance.IncreaseBetOnCharacterID(msg.userName, inputs[1], enemyPrefab.SpawnCost / 2);

            // Sent after the deduction so it shows the new balance. The automatic bet above is
            // half the spawn cost by integer division, so a cost of 15 bets 7.
            Singleton<TwitchManager>.Instance.SendChatMessage(msg.userName + " Spawning " + inputs[1] + "! Coins remaining: " + Singleton<TwitchCurrencyManager>.Instance.GetNumCoins(msg.userName));
        }
        else if (msg.chatMessagePlainText.ToLower().StartsWith("!enemies"))
        {
            // !enemies
            Singleton<TwitchManager>.Instance.SendChatMessage(Singleton<EnemyFactory>.Instance.GetEnemiesAndSpawnCostString());
        }
    }

    public void OnSpawnedEnemyFromAudience()
    {
        // Lowers the pending count raised by each accepted !spawn.
        _numEnemiesWaitingToSpawn--;
    }

    public bool IsWaitingToSpawnEnemies()
    {
        return _numEnemiesWaitingToSpawn > 0;
    }

    /// <summary>
    /// Clears the per-round record, so every viewer may spawn again in the new level.
    /// </summary>
    void onLevelSpawned()
    {
        _usersWhoSpawnedEnemiesThisRound.Clear();
    }
}
