/// <summary>
/// Upgrade carrying one int Value, which GetUpgradedInt returns as a float.
/// </summary>
public class SingleValueUpgrade : UpgradeDescription {
	public int Value;
}
