/*
 * Holds one viewer's stake, and is also reused to carry that viewer's payout.
 */
using UnityEngine;

public class TwitchBet
{
    public string UserName;
    public int BetAmount;
}
