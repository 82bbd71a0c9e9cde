/*
 * Holds the total coins bet on one killer ID, with a comparer that sorts larger totals first.
 */
using UnityEngine;

public class TwitchBetAlternative
{
    public string BetName;
    public int BetAmount;

    /// <summary>
    /// Amounts 50 and 200 sort as 200, then 50.
    /// </summary>
    public static int CompareBetAmountDesc(TwitchBetAlternative bet1, TwitchBetAlternative bet2) {
        if (bet2.BetAmount > bet1.BetAmount) {
            return 1;
        }

        if (bet2.BetAmount < bet1.BetAmount) {
            return -1;
        }

        return 0;
    }
}
