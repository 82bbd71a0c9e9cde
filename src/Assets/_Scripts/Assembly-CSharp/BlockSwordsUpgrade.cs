/// <summary>
/// Upgrade data holding one scale factor for the block area, with no behavior.
/// </summary>
public class BlockSwordsUpgrade : UpgradeDescription {
	public float BlockAreaScale;
}
