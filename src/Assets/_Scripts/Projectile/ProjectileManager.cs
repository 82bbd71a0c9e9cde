/*
 * Owns the pools for arrows, mortar rounds, shrapnel and the blast effect, and hands out instances
 * from them. Arrows come out inactive, to be fired by their user. Mortar rounds get their owner.
 * Shrapnel flies at once without a fly-by sound. The blast returns to its pool after
 * MortarExplodeVFXDuration seconds.
 */
using UnityEngine;

public class ProjectileManager : Singleton<ProjectileManager>
{
	public float ArrowEnergyCost;
	
	public PooledPrefab ArrowPrefab;
	public PooledPrefab MortarProjectilePrefab;
	public PooledPrefab MortarShrapnelPrefab;
	public PooledPrefab MortarExplodeVFXPrefab;
	
	public float MortarExplodeVFXDuration;
	
	/// <summary>
	/// Read from the prefab's component, so no instance is needed.
	/// </summary>
	public float GetArrowVelocity()
	{
		return ArrowPrefab.Prefab.GetComponent<ArrowProjectile>().VelocityMagnitude;
	}
	
	public ArrowProjectile CreateInactiveArrow()
	{
		ArrowProjectile arrow = ArrowPrefab.InstantiateNewObject().GetComponent<ArrowProjectile>();
		arrow.SetInactive();
		return arrow;
	}
	
	public MortarProjectile CreateMortarProjectile(Character owner)
	{
		MortarProjectile mortarProjectile = MortarProjectilePrefab.InstantiateNewObject().GetComponent<MortarProjectile>();
		mortarProjectile.Initialize(owner);
		return mortarProjectile;
	}
	
	public void CreateMortarShrapnel(Vector3 position, Vector3 direction, Character owner)
	{
		BulletProjectile shrapnel = MortarShrapnelPrefab.InstantiateNewObject().GetComponent<BulletProjectile>();
		shrapnel.StartFlying(position, direction, false, owner);
	}
	
	public void CreateMortarExplodeVFX(Vector3 position)
	{
		Transform explodeVFX = MortarExplodeVFXPrefab.InstantiateNewObject();
		explodeVFX.position = position;
		explodeVFX.GetComponent<DestroyPooledAfterWait>().StartCountdown(MortarExplodeVFXDuration);
	}
	
	/// <summary>
	/// Blast effects are left to their own countdowns.
	/// </summary>
	public void DestroyAllProjectiles()
	{
		ArrowPrefab.DestroyAllObjects();
		MortarProjectilePrefab.DestroyAllObjects();
		MortarShrapnelPrefab.DestroyAllObjects();
	}
}
