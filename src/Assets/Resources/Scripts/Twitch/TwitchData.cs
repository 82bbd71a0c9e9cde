using UnityEngine;

/// <summary>
/// Generic bit of data for twitch mode
/// </summary>
public class TwitchData
{
    /// <summary>
    /// Stored under the "TwitchData" key by TwitchManager, which fills in defaults on first run.
    /// </summary>
    public bool AudienceVotesOnUpgrades;
    public float SubscribersGuaranteedSelection;
}
