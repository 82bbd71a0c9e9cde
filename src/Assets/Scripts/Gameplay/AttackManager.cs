/*
 * Singleton that spawns sword block and hit effects at a world position and hands out attack IDs
 * from one counter.
 */
using UnityEngine;

public class AttackManager : Singleton<AttackManager>
{
    public float VoxelCutDuration;
	public Transform SwordBlockVFXPrefab;
 	public Transform SwordHitVFXPrefab;
    public Color HitColor;
	public float KickEneryCost = 1f;

	int _globalAttackCounter;

	public void CreateSwordBlockVFX(Vector3 position)
	{
		Transform swordVFX = Instantiate(SwordBlockVFXPrefab);
		swordVFX.position = position;
	}
	
	public void CreateSwordHitVFX(Vector3 position)
	{
		Transform swordVFX = Instantiate(SwordHitVFXPrefab);
		swordVFX.position = position;
	}

	public int GetNextAttackID()
	{
		// Post-increment, so the first ID is 0, then 1, 2 and so on.
		return _globalAttackCounter++;
	}
}
