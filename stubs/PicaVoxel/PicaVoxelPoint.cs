// Working replacement for the PicaVoxel voxel library: the array position of a voxel in a frame.
namespace PicaVoxel
{
    public class PicaVoxelPoint
    {
        public int X;
        public int Y;
        public int Z;

        public PicaVoxelPoint(int x, int y, int z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }
}
