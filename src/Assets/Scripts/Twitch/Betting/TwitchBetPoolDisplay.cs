/*
 * Lists the current killer bet totals as ranked rows, one per killer ID, kept in a dictionary by
 * name. Rows are refreshed when a bet is placed and removed when bets are settled. They are also
 * removed on a game restart unless the current mode is Twitch. The listeners and the dictionary
 * are created on the first Show, so the other handlers rely on Show having run once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TwitchBetPoolDisplay : MonoBehaviour
{
    public GameObject KillerBetLabel;
    public TwitchBetAlternativeDisplay BetAlternativePrefab;
    public RectTransform topBetDisplayAnchor;
    public Vector2 betDisplaySpacing;

    private Dictionary<string, TwitchBetAlternativeDisplay> _betDisplays;
    private bool _hasAddedListeners;

    public void Hide() {
        gameObject.SetActive(false);
    }

    public void Show() {
        gameObject.SetActive(true);

        // The guard stops repeated Show calls from registering the handlers more than once.
        if (!_hasAddedListeners) {
            _hasAddedListeners = true;
            _betDisplays = new Dictionary<string, TwitchBetAlternativeDisplay>();
            Singleton<GlobalEventManager>.Instance.AddEventListener(GlobalEvents.TwitchKillerBetPlaced, refreshBetDisplays);
            Singleton<GlobalEventManager>.Instance.AddEventListener(GlobalEvents.TwitchKillerBetSettled, clearDisplays);
            Singleton<GlobalEventManager>.Instance.AddEventListener(GlobalEvents.GameRestarted, onGameRestarted);
        }

        refreshBetDisplays();
    }

    private void onGameRestarted() {
        // In Twitch mode the rows are kept across a restart and go only when bets settle.
        if (Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Twitch) {
            return;
        }

        clearDisplays();
    }

    private void clearDisplays() {
        foreach (TwitchBetAlternativeDisplay display in _betDisplays.Values) {
            Destroy(display.gameObject);
        }
        _betDisplays.Clear();

        KillerBetLabel.SetActive(false);
    }

    private void refreshBetDisplays() {
        List<TwitchBetAlternative> killerBets = Singleton<TwitchBettingManager>.Instance.GetKillerBetAmounts();
        for (int i = 0; i < killerBets.Count; i++) {
            TwitchBetAlternativeDisplay display = getOrCreateBetDisplay(killerBets[i].BetName);
            display.SetBetAmount(killerBets[i].BetAmount);
            // Totals arrive sorted largest first, so row i sits i spacings from the top anchor.
            // With a spacing of (0,-40), the third row sits 80 below the anchor.
            display.MoveTo(topBetDisplayAnchor.anchoredPosition + betDisplaySpacing*i);
        }

        // The heading shows only while at least one killer has bets.
        KillerBetLabel.SetActive(killerBets.Count > 0);
    }

    private TwitchBetAlternativeDisplay getOrCreateBetDisplay(string betName) {
        if (_betDisplays.ContainsKey(betName)) {
            return _betDisplays[betName];
        }

        TwitchBetAlternativeDisplay newDisplay = Instantiate(BetAlternativePrefab);
        newDisplay.transform.SetParent(transform, worldPositionStays:false);
        newDisplay.Initialize(betName);
        _betDisplays[betName] = newDisplay;

        return newDisplay;
    }
}
