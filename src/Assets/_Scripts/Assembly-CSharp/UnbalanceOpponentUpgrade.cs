using UnityEngine;

public class UnbalanceOpponentUpgrade : UpgradeDescription {
	public BlockReaction BlockReaction;
	public BlockReaction StrikeReaction;
	public bool ContinueStrike;
	public float RecoveryMultiplier = 1f;
}
