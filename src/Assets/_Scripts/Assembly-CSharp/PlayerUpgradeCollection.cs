/// <summary>
/// Fills the inherited level map from UpgradeManager's player upgrade dictionary.
/// </summary>
public class PlayerUpgradeCollection : UpgradeCollection {

	public override void InitializeUpgrades() {
		_upgradeLevels = Singleton<UpgradeManager>.Instance.GetPlayerUpgradeDictionary();
	}
}
