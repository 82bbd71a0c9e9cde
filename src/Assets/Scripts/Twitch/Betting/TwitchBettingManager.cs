/*
 * Runs viewer betting on which killer ends the player's run. Chat commands are validated and coins
 * are deducted. Each stake is recorded per killer ID and viewer, saved under the key KillerBets,
 * and announced by an event so the pool display refreshes. On settling, the whole pot goes to the
 * viewers who backed the actual killer in proportion to their stakes; the win screen is shown and
 * all bets are wiped. Initialize must run first to register the chat listener and load the saved
 * bets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TwitchBettingManager : Singleton<TwitchBettingManager>
{
    public string EnvironmentKillerID;
    public int MinBet;
    private bool _hasAddedChatListener;
    private Dictionary<string, List<TwitchBet>> _killerBets;

    public void Initialize() {
        // Runs once, and only when the chat client exists; without the client, the bet dictionary
        // stays null.
        if (!_hasAddedChatListener && TwitchChatClient.singleton != null) {
            _hasAddedChatListener = true;
            TwitchChatClient.singleton.AddChatListener(onTwitchChatMessage);

            if (!Singleton<DataRepository>.Instance.TryLoad("KillerBets", out _killerBets)) {
                _killerBets = new Dictionary<string, List<TwitchBet>>();
            }
        }
    }

    private void saveKillerBets() {
        Singleton<DataRepository>.Instance.Save(_killerBets, "KillerBets");
    }

    private void onTwitchChatMessage(ref TwitchChatter.TwitchChatMessage msg) {
        if (msg.chatMessagePlainText.ToLower().StartsWith("!betkiller")) {
            // An empty separator array splits on whitespace, so "!betkiller abc 50" gives three
            // parts. Doubled spaces add empty entries and change the count.
            string[] split = msg.chatMessagePlainText.ToLower().Split("".ToCharArray());
            
            // Checks run in this order: usage, enemy, number, minimum, balance. Any failure
            // replies in chat and records nothing.
            if (split.Length != 3) {
                Singleton<TwitchManager>.Instance
                    .SendChatMessage(msg.userName + " Command usage: !betkiller [enemyType] [coinAmount]");
                return;
            }
            string enemyType = split[1];

            // The token is already lower case, and the environment ID skips the enemy lookup.
            if (enemyType != EnvironmentKillerID) {
                Character characterOfType = Singleton<EnemyFactory>.Instance.GetEnemyPrefabFromSpawnID(enemyType);
                if (characterOfType == null) {
                    Singleton<TwitchManager>.Instance
                        .SendChatMessage(msg.userName + " No such enemy: " + enemyType);
                    return;
                }
            }

            int amountToBet = 0;
            if (!int.TryParse(split[2], out amountToBet)) {
                Singleton<TwitchManager>.Instance
                    .SendChatMessage(msg.userName + " Command usage: !betkiller [enemyType] [coinAmount]");
                return;
            }

            if (amountToBet < MinBet) {
                Singleton<TwitchManager>.Instance
                    .SendChatMessage(msg.userName + " Minimum bet: " + MinBet + " Danger Coins.");
                return;
            }

            int userCoins = Singleton<TwitchCurrencyManager>.Instance.GetNumCoins(msg.userName);
            if (userCoins < amountToBet) {
                Singleton<TwitchManager>.Instance
                    .SendChatMessage(msg.userName + " Bet too big: " + amountToBet + ", You have: " + userCoins);
                return;
            }

            // Deduct coins and place bet!
            Singleton<TwitchCurrencyManager>.Instance.DeductCoins(msg.userName, amountToBet);
            // Coins are taken when the bet is placed, so a later payout returns the stake together
            // with the winnings.
            IncreaseBetOnCharacterID(msg.userName, enemyType, amountToBet);

            Singleton<TwitchManager>.Instance.SendChatMessage(msg.userName + " DxCat Bet Placed! DxCat");
        }
    }

    /// <summary>
    /// Deducts no coins; it only records the stake. A viewer's repeated bets on one killer merge
    /// into one entry, matched case-insensitively, and the first spelling of the name is kept.
    /// </summary>
    public void IncreaseBetOnCharacterID(string username, string killerCharacterID, int betAmount) {
        List<TwitchBet> betsOnThatKiller = null;

        if (!_killerBets.ContainsKey(killerCharacterID)) {
            betsOnThatKiller = new List<TwitchBet>();
            _killerBets[killerCharacterID] = betsOnThatKiller;
        }
        else {
            betsOnThatKiller = _killerBets[killerCharacterID];
        }

        TwitchBet existingBet = null;
        for (int i = 0; i < betsOnThatKiller.Count; i++) {
            if (betsOnThatKiller[i].UserName.ToLower() == username.ToLower()) {
                existingBet = betsOnThatKiller[i];
                break;
            }
        }

        if (existingBet == null) {
            existingBet = new TwitchBet();
            existingBet.UserName = username;
            existingBet.BetAmount = betAmount;
            betsOnThatKiller.Add(existingBet);
        }
        else {
            existingBet.BetAmount += betAmount;
        }

        // Saves and announces after every bet, so the stored copy and the pool display both
        // reflect the latest stake.
        saveKillerBets();

        Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.TwitchKillerBetPlaced);
    }

    /// <summary>
    /// Sums each killer's stakes into one entry and returns the entries largest first, in the order
    /// the pool display ranks its rows.
    /// </summary>
    public List<TwitchBetAlternative> GetKillerBetAmounts() {
        List<TwitchBetAlternative> bets = new List<TwitchBetAlternative>();

        foreach (KeyValuePair<string,List<TwitchBet>> pair in _killerBets) {
            TwitchBetAlternative newBet = new TwitchBetAlternative();
            newBet.BetName = pair.Key;
            newBet.BetAmount = 0;

            for (int i = 0; i < pair.Value.Count; i++) {
                newBet.BetAmount += pair.Value[i].BetAmount;
            }

            bets.Add(newBet);
        }

        bets.Sort(TwitchBetAlternative.CompareBetAmountDesc);
        return bets;
    }

    public float SettleKillerBetAndGetUIWaitTime(Character playerKiller) {
        // The killer ID is the spawn ID in lower case, matching the lowered chat token. A null
        // killer means the environment.
        string killName = playerKiller != null ? playerKiller.SpawnID.ToLower() : EnvironmentKillerID;
        if (_killerBets == null) {
            return 0;
        }

        int totalCoinsBet = 0;
        int totalCoinsOnWinner = 0;

        foreach (List<TwitchBet> betsOnKiller in _killerBets.Values) {
            for (int i = 0; i < betsOnKiller.Count; i++) {
                totalCoinsBet += betsOnKiller[i].BetAmount;
            }
        }

        if (totalCoinsBet == 0) {
            return 0;
        }

        float uiWaitTime = 0f;

        // If nobody backed this killer, the method returns before paying or clearing, so all
        // stakes stay in place.
        if (!_killerBets.ContainsKey(killName)) {
            return 0f;
        }
        List<TwitchBet> winners = _killerBets[killName];

        for (int i = 0; i < winners.Count; i++) {
            totalCoinsOnWinner += winners[i].BetAmount;
        }

        List<TwitchBet> winAmounts = new List<TwitchBet>();
        for (int i = 0; i < winners.Count; i++) {
            // Payouts split the whole pot by share. With a pot of 300 and stakes of 50 and 150 on
            // the winner (200 in total), the payouts are 75 and 225. Rounding each share
            // separately can make the sum differ slightly from the pot.
            float winnerProportionWithoutHouseFees = winners[i].BetAmount/(float) totalCoinsOnWinner;
            int winAmount = Mathf.RoundToInt(winnerProportionWithoutHouseFees*totalCoinsBet);
            winAmounts.Add(new TwitchBet() {
                BetAmount = winAmount,
                UserName = winners[i].UserName,
            });

            Singleton<TwitchCurrencyManager>.Instance.IncreaseCoinsForWatcher(winners[i].UserName, winAmount);
        }

        // The estimate uses the same payout count that the win screen receives, so the returned
        // wait matches the screen's timing.
        uiWaitTime = Singleton<GameUIRoot>.Instance.TwitchBetWinUI.GetTotalTimeEstimate(winAmounts.Count);
        Singleton<GameUIRoot>.Instance.TwitchBetWinUI.Show(winAmounts, killName, totalCoinsBet);

        // Clearing happens after paying and is then saved, so the next round starts from an empty
        // pool both in memory and in storage.
        _killerBets.Clear();
        saveKillerBets();

        Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.TwitchKillerBetSettled);

        return uiWaitTime;
    }
}
