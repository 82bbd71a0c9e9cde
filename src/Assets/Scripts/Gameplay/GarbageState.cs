// None: not garbage (yet), e.g. a living character.
public enum GarbageState
{
	None,
	ReadyToCollect,
	BeingCollected,
	InGarbageShute,
	BeingSorted,
	Sorted
}
