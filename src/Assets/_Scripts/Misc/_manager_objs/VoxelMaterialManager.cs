/*
 * Advances every configured glow pulse once per frame from Update.
 */
using UnityEngine;
using PicaVoxel;

public class VoxelMaterialManager : Singleton<VoxelMaterialManager>
{
	public VoxelMaterialGlowPulse[] PulsingMaterials;

	private void Update()
	{
		for (int i = 0; i < PulsingMaterials.Length; ++i)
		{
			PulsingMaterials[i].UpdateGlowValue();
		}
	}
}
