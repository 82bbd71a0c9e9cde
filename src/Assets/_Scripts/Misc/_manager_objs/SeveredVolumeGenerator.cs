/*
 * Builds the free-flying copy of a severed voxel piece. It takes an instance from a pooled prefab,
 * strips every child except a Volume, and copies the original volume's size, pivot, material and
 * transform. It then fills an empty frame with the given voxels and launches the rigidbody.
 * Initialize pre-creates pool instances in the background.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PicaVoxel;

public class SeveredVolumeGenerator : Singleton<SeveredVolumeGenerator>
{
	public float SeveredPartVelocity;
	
	public PooledPrefab SeveredBodyPartPrefab;
	
	public void Initialize()
	{
		StartCoroutine(CreateInitialPoolObjects());
	}
	
	private IEnumerator CreateInitialPoolObjects()
	{
		// Pool instances are created one every 0.1 s after a 0.5 s delay, each parented under the
		// level root and returned to the pool at once, which spreads the cost over time.
		yield return new WaitForSeconds(0.5f);
		
		for (int i = 0; i < SeveredBodyPartPrefab.MaxCount; ++i)
		{
			Transform newBodyPartTransform = SeveredBodyPartPrefab.InstantiateNewObject(true);
			newBodyPartTransform.SetParent(Singleton<LevelSpecificWorldRoot>.Instance.transform, false);
			SeveredBodyPartPrefab.DestroyObject(newBodyPartTransform.gameObject, true);
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	public Transform CreateVolumeCopy(Volume original, List<VoxelAtPosition> voxelsToCreate, Vector3 impactDirection, int numTimesCut)
	{
		Transform newBodyPartTransform = SeveredBodyPartPrefab.InstantiateNewObject(false);
		Volume newVolume = null;
		for (int i = 0; i < newBodyPartTransform.childCount; ++i)
		{
			Transform child = newBodyPartTransform.GetChild(i);
			
			Volume volume = child.GetComponent<Volume>();
			if (volume != null)
			{
				// If several children carry a Volume, the last one is used.
				newVolume = volume;
			}
			else
			{
				GameObject.Destroy(child.gameObject);
			}
		}
		
		newBodyPartTransform.SetParent(Singleton<LevelSpecificWorldRoot>.Instance.transform, false);
		
		newBodyPartTransform.gameObject.name += original.gameObject.name;
		
		newBodyPartTransform.GetComponent<GarbageTarget>().State = GarbageState.ReadyToCollect;
		
		newVolume.VoxelSize = original.VoxelSize;
		newVolume.XSize = original.XSize;
		newVolume.YSize = original.YSize;
		newVolume.ZSize = original.ZSize;
		newVolume.Pivot = original.Pivot;
		newVolume.Material = original.Material;
		
		newBodyPartTransform.position = original.transform.position;
		// lossyScale keeps the original's overall world scale even though the copy sits under a
		// different parent.
		newBodyPartTransform.localScale = original.transform.lossyScale;
		newBodyPartTransform.rotation = original.transform.rotation;
		
		var frame = newVolume.GetCurrentFrame();
		frame.XSize = newVolume.XSize;
		frame.YSize = newVolume.YSize;
		frame.ZSize = newVolume.ZSize;
		// A zeroed array sized XSize * YSize * ZSize leaves every voxel empty, so only the listed
		// voxels appear; chunks are created before any voxels are written.
		frame.Voxels = new Voxel[(frame.XSize * frame.YSize * frame.ZSize)];
		frame.transform.localPosition = original.GetCurrentFrame().transform.localPosition;
		
		newVolume.CreateChunks();
		
		for (int i = 0; i < voxelsToCreate.Count; ++i)
		{
			frame.SetVoxelAtArrayPosition(voxelsToCreate[i].ArrayPosition, voxelsToCreate[i].Voxel);
		}
		
		MechBodyPart originalPart = original.GetComponent<MechBodyPart>();
		MechBodyPart newPart = newVolume.GetComponent<MechBodyPart>();
		if (newPart != null && originalPart != null)
		{
			newPart.CanBeDamagedByEnvironment = originalPart.CanBeDamagedByEnvironment;
			newPart.SetNumTimesCut(originalPart.GetNumTimesCut());
		}
		
		Rigidbody rigidbody = newBodyPartTransform.GetComponent<Rigidbody>();
		rigidbody.isKinematic = false;
		// A fixed upward 7 is added to the scaled impact direction: (1, 0, 0) with
		// SeveredPartVelocity 5 gives (5, 7, 0).
		rigidbody.velocity = impactDirection * SeveredPartVelocity + new Vector3(0.0f, 7.0f, 0.0f);
		
		newBodyPartTransform.GetComponent<PlaySoundOnHitGround>().SetClip(Singleton<AudioLibrary>.Instance.BodyPartsHitGround);
		
		return newBodyPartTransform;
	}
}
