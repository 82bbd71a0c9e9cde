/// <summary>
/// The kind of weapon; it also names a dropped weapon's object, e.g. DroppedSword.
/// </summary>
public enum WeaponType
{
	None,
	Sword,
	Bow
}
