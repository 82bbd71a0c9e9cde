// None: only a new target's default. GarbageManager.DestroyAllGarbage destroys every target that is not Sorted, so a
// living character is given Sorted.
public enum GarbageState
{
	None,
	ReadyToCollect,
	BeingCollected,
	InGarbageShute,
	BeingSorted,
	Sorted
}
