// Working replacement for the PicaVoxel voxel library: one chunk of a frame, a child object with a BoxCollider.
using UnityEngine;

namespace PicaVoxel
{
    // A child object of the frame's "Chunks" object with a BoxCollider around its voxels (Volume/Frame/Chunks/Chunk).
    // Nothing renders, so a chunk keeps only its dirty flag.
    public class Chunk : MonoBehaviour
    {
        // Voxels along each side of a chunk.
        internal const int Size = 16;

        // True when a voxel of the chunk changed since the chunks were last updated (Frame.UpdateAllChunks).
        public bool IsDirty;
    }
}
