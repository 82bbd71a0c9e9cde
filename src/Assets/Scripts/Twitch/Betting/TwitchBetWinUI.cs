/*
 * Plays the bet payout screen. After an initial wait it spawns up to MaxBetWinsToShow username
 * popups at random spots, each sized by its win relative to the largest. The popups are spaced so
 * the whole run fits within MaxTimeToShowBetWins; the screen then waits, clears the popups and
 * hides itself. With no winners, a no-winner banner scales in instead. GetTotalTimeEstimate
 * repeats the same timing math so callers can tell how long the screen lasts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


public class TwitchBetWinUI : MonoBehaviour
{
    public Text PrizePoolNumberLabel;
    public Text WinningBetIDLabel;
    public RectTransform UsernameContainer;
    public ITweenMover NoWinnerDisplay;
    public ITweenHash NoWinnersScaleHash;
    public TwitchBetWinUsername UsernamePrefab;
    public float WaitTimeBeforeDistributingPrizePool;
    public float WaitTimeAfterDistributingPrizePool;
    public float MaxTimeToShowBetWins;
    public int MaxBetWinsToShow;
    public float MaxWaitTimeBetweenWinDisplays;

    public float MaxScale;
    public float MinScaleMultiplier = 0.25f;
    private int _coinsNotDistributed;
    
    public void Show(List<TwitchBet> winAmounts, string winningBetID, int totalPrizePool) {
        // The object is activated before the coroutine starts, because Unity cannot run a
        // coroutine on an inactive object. Deactivating it in Hide also stops the sequence.
        gameObject.SetActive(true);

        WinningBetIDLabel.text = winningBetID;
        _coinsNotDistributed = totalPrizePool;
        PrizePoolNumberLabel.text = totalPrizePool.ToString();
        NoWinnerDisplay.gameObject.SetActive(false);

        StartCoroutine(ShowWinners(winAmounts));
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Example with MaxTimeToShowBetWins 6, MaxWaitTimeBetweenWinDisplays 1 and MaxBetWinsToShow
    /// 10: three bets wait min(1, 2) = 1 each, for 3 s. Twelve bets are capped at 10 and wait 0.6
    /// each, for 6 s. Both fixed waits are then added. With zero bets the float division gives
    /// infinity, the minimum picks the cap, and the product is zero.
    /// </summary>
    public float GetTotalTimeEstimate(int numBets) {
        int numBetWinsToShow = Mathf.Min(numBets, MaxBetWinsToShow);
        float waitTimeBetweenWinDisplays = Mathf.Min(MaxWaitTimeBetweenWinDisplays, MaxTimeToShowBetWins/numBetWinsToShow);
        return WaitTimeBeforeDistributingPrizePool + WaitTimeAfterDistributingPrizePool 
            + waitTimeBetweenWinDisplays*numBetWinsToShow;
    }

    private IEnumerator ShowWinners(List<TwitchBet> winAmounts) {
        yield return new WaitForSeconds(WaitTimeBeforeDistributingPrizePool);

        int numBetWinsToShow = Mathf.Min(winAmounts.Count, MaxBetWinsToShow);
        float waitTimeBetweenWinDisplays = Mathf.Min(MaxWaitTimeBetweenWinDisplays, MaxTimeToShowBetWins/numBetWinsToShow);

        if (numBetWinsToShow == 0) {
            NoWinnerDisplay.gameObject.SetActive(true);
            NoWinnerDisplay.transform.localScale = Vector3.one*4f;
            NoWinnerDisplay.ScaleTo(Vector3.one, NoWinnersScaleHash);
        }
        else {
            int maxWinAmount = 0;
            for (int i = 0; i < winAmounts.Count; i++) {
                if (winAmounts[i].BetAmount > maxWinAmount) {
                    maxWinAmount = winAmounts[i].BetAmount;
                }
            }

            for (int i = 0; i < MaxBetWinsToShow && i < numBetWinsToShow; i++) {
                // Entries are shown in the order given, and only the first numBetWinsToShow of
                // them appear.
                TwitchBet bet = winAmounts[i];

                // The scale is relative to the largest win, floored at MinScaleMultiplier: with a
                // top win of 200, a win of 20 gives 0.1 and is raised to 0.25.
                float targetScaleMultiplier = bet.BetAmount/(float) maxWinAmount;
                if (targetScaleMultiplier < MinScaleMultiplier) {
                    targetScaleMultiplier = MinScaleMultiplier;
                }

                TwitchBetWinUsername username = Instantiate(UsernamePrefab);
                username.transform.SetParent(UsernameContainer, false);

                // Picks a random spot within half the container's width and half its height of its
                // anchor.
                username.GetComponent<RectTransform>().anchoredPosition = new Vector2(
                        UnityEngine.Random.Range(-UsernameContainer.rect.width/2f, UsernameContainer.rect.width/2f),
                        UnityEngine.Random.Range(-UsernameContainer.rect.height/2f, UsernameContainer.rect.height/2f));

                username.Show(bet.UserName, MaxScale* targetScaleMultiplier, bet.BetAmount);
                yield return new WaitForSeconds(waitTimeBetweenWinDisplays);
            }
        }

        // The popups are children of UsernameContainer, so destroying its children removes them
        // all before the next showing.
        yield return new WaitForSeconds(WaitTimeAfterDistributingPrizePool);
        TransformUtils.DestroyAllChildren(UsernameContainer);
        Hide();
    }
}
