/// <summary>
/// Jetpack tuning values: energy drain, velocity, activation threshold, acceleration, and gravity
/// and time-scale options. EnergyToDrain defaults to 1.
/// </summary>
public class JetpackUpgrade : UpgradeDescription {
	public float EnergyDrainPerSecond;
	public float EnergyToDrain = 1f;
	public float TravelVelocity;
	public float MinEnergyToActivate;
	public float AccelerationTime;
	public bool DisableGravity;
	public bool DistortTimeScale;
	public float NewTimeScale;
}
