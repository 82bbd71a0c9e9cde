using System.Collections.Generic;
using UnityEngine;
using PicaVoxel;

// Hides a volume's voxels, then brings them back a few at a time, lowest first, as construction cubes arrive.
// Voxels are claimed by cubes when they set off and spawned when they arrive.
public class VoxelVolumeConstructor : MonoBehaviour
{
    private List<VoxelAtPosition> _voxelsToSpawn = new List<VoxelAtPosition>();
    private int _numVoxelsClaimed;
    private int _numVoxelsSpawned;

    public void HideVolumeAndSetupSpawnData()
    {
        Frame frame = GetComponent<Volume>().GetCurrentFrame();

        for (int z = 0; z < frame.ZSize; z++)
        {
            for (int y = 0; y < frame.YSize; y++)
            {
                for (int x = 0; x < frame.XSize; x++)
                {
                    int index = frame.GetArrayIndex(x, y, z);
                    if (!frame.Voxels[index].Active)
                    {
                        continue;
                    }

                    Vector3 worldPosition = frame.GetVoxelWorldPosition(x, y, z);
                    _voxelsToSpawn.Add(new VoxelAtPosition
                    {
                        Voxel = frame.Voxels[index],
                        LocalWorldPosition = transform.InverseTransformPoint(worldPosition),
                        OriginalGlobalWorldPosition = worldPosition,
                        ArrayPosition = new PicaVoxelPoint(x, y, z)
                    });

                    frame.Voxels[index].State = VoxelState.Inactive;
                }
            }
        }

        _voxelsToSpawn.Sort(VoxelAtPosition.CompareWorldYAsc);
        frame.UpdateAllChunks();
    }

    public int GetNumVoxelsToSpawn()
    {
        return _voxelsToSpawn.Count - _numVoxelsSpawned;
    }

    public bool HasUnclaimedVoxels()
    {
        return _numVoxelsClaimed < _voxelsToSpawn.Count;
    }

    public bool HasUnspawnedVoxels()
    {
        return _numVoxelsSpawned < _voxelsToSpawn.Count;
    }

    // The centre of the next unclaimed voxels, where they are now in the world
    public Vector3 GetUnclaimedSpawnTarget(int count)
    {
        int end = Mathf.Min(_voxelsToSpawn.Count, _numVoxelsClaimed + count);

        Vector3 sum = Vector3.zero;
        for (int i = _numVoxelsClaimed; i < end; i++)
        {
            sum += transform.TransformPoint(_voxelsToSpawn[i].LocalWorldPosition);
        }
        return sum / (end - _numVoxelsClaimed);
    }

    public void ClaimVoxelsToSpawn(int count)
    {
        _numVoxelsClaimed = Mathf.Min(_voxelsToSpawn.Count, _numVoxelsClaimed + count);
    }

    // Brings back the next voxels in order, as a construction cube delivers them
    public void SpawnVoxels(int count)
    {
        Frame frame = GetComponent<Volume>().GetCurrentFrame();
        int end = Mathf.Min(_voxelsToSpawn.Count, _numVoxelsSpawned + count);

        for (int i = _numVoxelsSpawned; i < end; i++)
        {
            frame.SetVoxelAtArrayPosition(_voxelsToSpawn[i].ArrayPosition, _voxelsToSpawn[i].Voxel);
        }
        _numVoxelsSpawned = end;

        frame.UpdateAllChunks();
    }
}
