// Working replacement for the PicaVoxel voxel library: one voxel of a frame and its state.
using UnityEngine;

namespace PicaVoxel
{
    public enum VoxelState
    {
        // The default of an empty voxel; Volume.Explode also leaves removed voxels in this state.
        Inactive,
        Active,
        // What the game sets when it removes a voxel.
        Cleared
    }

    public struct Voxel
    {
        public VoxelState State;
        public Color Color;
        public byte Value;

        public bool Active => State == VoxelState.Active;
    }
}
