/*
 * Upgrade data choosing block and strike reactions, whether a strike continues, and a recovery
 * multiplier that defaults to 1.
 */
using UnityEngine;

public class UnbalanceOpponentUpgrade : UpgradeDescription {
	public BlockReaction BlockReaction;
	public StrikeReaction StrikeReaction;
	public bool ContinueStrike;
	public float RecoveryMultiplier = 1f;
}
