using UnityEngine;

public class SawBladeSpawner : MonoBehaviour
{
	/// <summary>
	/// If true, the blade will back when the level is over. If false, the blade will continue to go back and forth at the end of the level.
	/// </summary>
    public bool StopAtEndOfLevel = true;

	public float MoveTime;
	public float OffsetFraction;
	public Transform MoveToTransform;
	public SawBlade SawBladePrefab;
	
	void Start()
	{
		SawBlade newSawBlade = Instantiate(SawBladePrefab);
		// The world position is set explicitly next, so the parent's transform does not matter.
		newSawBlade.transform.SetParent(transform.parent, false);
		newSawBlade.transform.position = transform.position;
		newSawBlade.transform.eulerAngles = transform.eulerAngles;
		
		// SetMoveValues reads the current position as its start, so it must come after placement.
		newSawBlade.SetMoveValues(MoveToTransform.position, MoveTime, OffsetFraction);
        newSawBlade.SetDisableStopAtEndOfLevel(!StopAtEndOfLevel);
		// The spawner only places the blade and then removes itself.
		Destroy(gameObject);
	}

}
