/*
 * Pairs a voxel with its array index and its local and original world positions.
 */
using UnityEngine;
using PicaVoxel;

public class VoxelAtPosition
{
	public Voxel Voxel;
	public Vector3 LocalWorldPosition;
	public Vector3 OriginalGlobalWorldPosition;
	public PicaVoxelPoint ArrayPosition;
	
	/// <summary>
	/// Sort comparer for ascending original world Y: lower voxels come first, and equal Y values
	/// tie.
	/// </summary>
	public static int CompareWorldYAsc(VoxelAtPosition v1, VoxelAtPosition v2)
	{
		if (v2.OriginalGlobalWorldPosition.y > v1.OriginalGlobalWorldPosition.y)
		{
			return -1;
		}
		else if (v2.OriginalGlobalWorldPosition.y < v1.OriginalGlobalWorldPosition.y)
		{
			return 1;
		}
		else
		{
			return 0;
		}
	}
}
