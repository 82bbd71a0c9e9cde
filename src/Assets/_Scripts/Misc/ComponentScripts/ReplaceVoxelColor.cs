/*
 * On Start, recolors the attached voxel volume's current frame, replacing every active voxel whose
 * color matches Old with an active voxel colored New.
 */
using UnityEngine;
using PicaVoxel;

public class ReplaceVoxelColor : MonoBehaviour
{
	public Color Old;
	public Color New;
	
	// Use this for initialization
	void Start ()
	{
		ReplaceColors(this.GetComponent<Volume>(), Old, New);
	}
	
	public static void ReplaceColors(Volume volume, Color oldColor, Color newColor)
	{
		var frame = volume.GetCurrentFrame();
		
		// Every match is overwritten with this single voxel, so fields besides Color and State
		// take their defaults.
		Voxel newVoxel = new Voxel();
		newVoxel.Color = newColor;
		newVoxel.State = VoxelState.Active;

		bool didChangeAnyColors = false;
		
		for (int x = 0; x < frame.XSize; x++)
		{
			for (int y = 0; y < frame.YSize; y++)
			{
				for (int z = 0; z < frame.ZSize; z++)
				{
					Voxel? currentVoxel = frame.GetVoxelAtArrayPosition(x, y, z);
					if (currentVoxel != null && currentVoxel.Value.Active)
					{
						Color currentColor = currentVoxel.Value.Color;
						// Only r, g and b are compared, each within 0.01, so alpha is ignored; an
						// old r of 0.5 matches 0.505 but not 0.52.
						if (Mathf.Abs(currentColor.r - oldColor.r) < 0.01f && Mathf.Abs(currentColor.g - oldColor.g) < 0.01f && Mathf.Abs(currentColor.b - oldColor.b) < 0.01f)
						{
							frame.SetVoxelAtArrayPosition(x, y, z, newVoxel);
							didChangeAnyColors = true;
						}
					}
				}
			}
		}
		
		if (didChangeAnyColors)
		{
			frame.UpdateAllChunks();
		}
	}
}
