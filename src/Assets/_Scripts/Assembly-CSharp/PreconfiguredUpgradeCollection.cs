/*
 * Builds the level map from an inspector-set list of upgrade types and levels.
 */
using System.Collections.Generic;

public class PreconfiguredUpgradeCollection : UpgradeCollection {
	public UpgradeTypeAndLevel[] Upgrades;

	public override void InitializeUpgrades() {
		_upgradeLevels = new Dictionary<UpgradeType, int>();
		for ( int i = 0; i < Upgrades.Length; ++i ) {
			// Indexer assignment means a repeated type keeps its last listed level.
			_upgradeLevels[Upgrades[i].UpgradeType] = Upgrades[i].Level;
		}
	}
}
