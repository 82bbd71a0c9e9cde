/// <summary>
/// Upgrade data holding a time scale and an energy drain per second.
/// </summary>
public class AimTimeUpgrade : UpgradeDescription {
	public float NewTimeScale;
	public float EnergyDrainPerSecond;
}
