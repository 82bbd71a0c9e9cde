// Working replacement for the PicaVoxel voxel library: a voxel volume with one frame.
using UnityEngine;

namespace PicaVoxel
{
    public enum CollisionMode
    {
        MeshColliderConvex
    }

    // Its one frame is the child object "Frame", made on demand; the chunk colliders are under the frame
    // (Volume/Frame/Chunks/Chunk).
    public class Volume : MonoBehaviour
    {
        public int XSize = 32;
        public int YSize = 32;
        public int ZSize = 32;
        public float VoxelSize = 0.1f;
        public Vector3 Pivot;
        public Material Material;
        public bool CollisionTrigger;
        public CollisionMode CollisionMode;

        private Frame _frame;

        // The frame child; when there is none, makes one of the volume's size, with every voxel inactive.
        public Frame GetCurrentFrame()
        {
            if (_frame == null || _frame.transform.parent != transform)
            {
                _frame = null;
                for (int i = 0; i < transform.childCount && _frame == null; i++)
                {
                    _frame = transform.GetChild(i).GetComponent<Frame>();
                }
                if (_frame == null)
                {
                    GameObject frameObject = new GameObject("Frame");
                    frameObject.transform.SetParent(transform, false);
                    _frame = frameObject.AddComponent<Frame>();
                    resizeFrame();
                }
                _frame.ParentVolume = this;
            }
            return _frame;
        }

        // Rebuilds the chunk colliders of the frame. A frame of another size than the volume's is first resized,
        // which clears its voxels.
        public void CreateChunks()
        {
            Frame frame = GetCurrentFrame();
            if (frame.XSize != XSize || frame.YSize != YSize || frame.ZSize != ZSize || frame.Voxels == null
                || frame.Voxels.Length != XSize * YSize * ZSize)
            {
                resizeFrame();
            }
            frame.BuildChunks(CollisionTrigger);
        }

        // Records the mode and gives the chunk colliders the current CollisionTrigger setting.
        public void ChangeCollisionMode(CollisionMode mode)
        {
            CollisionMode = mode;
            GetCurrentFrame().SetChunkTriggers(CollisionTrigger);
        }

        // Removes every active voxel whose centre is within radius of the world position and whose Value passes the
        // filter (GreaterThanOrEqualTo, the only operation: Value >= valueFilter).
        public Batch Explode(Vector3 position, float radius, int valueFilter, Exploder.ExplodeValueFilterOperation valueFilterOperation)
        {
            Frame frame = GetCurrentFrame();
            Batch batch = new Batch();
            for (int z = 0; z < frame.ZSize; z++)
            {
                for (int y = 0; y < frame.YSize; y++)
                {
                    for (int x = 0; x < frame.XSize; x++)
                    {
                        int index = frame.GetArrayIndex(x, y, z);
                        Voxel voxel = frame.Voxels[index];
                        if (!voxel.Active || voxel.Value < valueFilter
                            || (frame.GetVoxelWorldPosition(x, y, z) - position).magnitude > radius)
                        {
                            continue;
                        }
                        frame.Voxels[index].State = VoxelState.Inactive;
                        frame.SetChunkAtVoxelPositionDirty(x, y, z);
                        batch.Voxels.Add(new BatchVoxel { ArrayPosition = new PicaVoxelPoint(x, y, z) });
                    }
                }
            }
            return batch;
        }

        private void resizeFrame()
        {
            _frame.XSize = XSize;
            _frame.YSize = YSize;
            _frame.ZSize = ZSize;
            _frame.Voxels = new Voxel[XSize * YSize * ZSize];
        }
    }
}
