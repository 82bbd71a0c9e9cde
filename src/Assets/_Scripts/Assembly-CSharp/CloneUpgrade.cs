/// <summary>
/// When this upgrade is credited, it asks CloneManager to create one clone, passing true.
/// </summary>
public class CloneUpgrade : UpgradeDescription {
	public override void OnUpgradeCredited() {
		Singleton<CloneManager>.Instance.CreateClone( true );
	}
}
