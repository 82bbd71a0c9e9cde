// Working replacement for the PicaVoxel voxel library: the voxels that Volume.Explode removed.
using System.Collections.Generic;

namespace PicaVoxel
{
    public class Batch
    {
        public List<BatchVoxel> Voxels = new List<BatchVoxel>();
    }

    public struct BatchVoxel
    {
        public PicaVoxelPoint ArrayPosition;
    }
}
