// Working replacement for the PicaVoxel voxel library: the voxel particle system, which only counts particles.
using UnityEngine;

namespace PicaVoxel
{
    // Particles draw nothing.
    public class VoxelParticleSystem : MonoBehaviour
    {
        public static VoxelParticleSystem Instance { get; private set; }

        public int SpawnedCount { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        public void SpawnSingle(Vector3 worldPos, Voxel voxel, float size, Vector3 velocity)
        {
            SpawnedCount++;
        }
    }
}
