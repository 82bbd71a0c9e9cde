/// <summary>
/// Eight directions, four straight then four diagonal, valued 0 to 7.
/// </summary>
public enum FacingDirection
{
	Forward,
	Back,
	Left,
	Right,
	ForwardLeft,
	ForwardRight,
	BackLeft,
	BackRight
}
