/// <summary>
/// Upgrade data holding a covered angle and a flag to deflect toward the nearest target.
/// </summary>
public class BlockProjectilesUpgrade : UpgradeDescription {
	public float CoveredAngleFromCenter;
	public bool DeflectAtNearestTarget;
}
