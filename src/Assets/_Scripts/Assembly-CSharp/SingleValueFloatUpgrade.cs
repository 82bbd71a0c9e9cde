/// <summary>
/// Upgrade carrying one float Value, read by GetUpgradedFloat with a fallback default.
/// </summary>
public class SingleValueFloatUpgrade : UpgradeDescription {
	public float Value;
}
