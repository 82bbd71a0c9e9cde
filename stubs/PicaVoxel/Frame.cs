// Working replacement for the PicaVoxel voxel library: a frame of a volume, holding its voxels.
using System.Collections.Generic;
using UnityEngine;

namespace PicaVoxel
{
    // A voxel (x, y, z) has its centre at ((x + 0.5, y + 0.5, z + 0.5) * VoxelSize - Pivot) in the frame's local
    // space; world positions go through the frame's transform.
    public class Frame : MonoBehaviour
    {
        public Volume ParentVolume;
        public int XSize;
        public int YSize;
        public int ZSize;

        // Index x + XSize * (y + YSize * z).
        public Voxel[] Voxels;

        public int GetArrayIndex(int x, int y, int z)
        {
            return x + XSize * (y + YSize * z);
        }

        public int GetArrayIndex(PicaVoxelPoint point)
        {
            return GetArrayIndex(point.X, point.Y, point.Z);
        }

        public Vector3 GetVoxelWorldPosition(int x, int y, int z)
        {
            float size = ParentVolume.VoxelSize;
            Vector3 local = new Vector3((x + 0.5f) * size, (y + 0.5f) * size, (z + 0.5f) * size) - ParentVolume.Pivot;
            return transform.TransformPoint(local);
        }

        public PicaVoxelPoint GetVoxelArrayPosition(Vector3 worldPos)
        {
            return GetVoxelArrayPositionFromLocalPos(transform.InverseTransformPoint(worldPos));
        }

        public PicaVoxelPoint GetVoxelArrayPositionFromLocalPos(Vector3 localPos)
        {
            Vector3 inVoxels = (localPos + ParentVolume.Pivot) / ParentVolume.VoxelSize;
            return new PicaVoxelPoint(Mathf.FloorToInt(inVoxels.x), Mathf.FloorToInt(inVoxels.y), Mathf.FloorToInt(inVoxels.z));
        }

        // Null when the position is outside the frame.
        public Voxel? GetVoxelAtArrayPosition(int x, int y, int z)
        {
            if (!isInside(x, y, z))
            {
                return null;
            }
            return Voxels[GetArrayIndex(x, y, z)];
        }

        public Voxel? GetVoxelAtArrayPosition(PicaVoxelPoint point)
        {
            return GetVoxelAtArrayPosition(point.X, point.Y, point.Z);
        }

        public Voxel? GetVoxelAtLocalPosition(Vector3 localPos)
        {
            return GetVoxelAtArrayPosition(GetVoxelArrayPositionFromLocalPos(localPos));
        }

        public Voxel? GetVoxelAtWorldPosition(Vector3 worldPos)
        {
            return GetVoxelAtArrayPosition(GetVoxelArrayPosition(worldPos));
        }

        // Outside the frame: nothing happens.
        public void SetVoxelAtArrayPosition(int x, int y, int z, Voxel voxel)
        {
            if (!isInside(x, y, z))
            {
                return;
            }
            Voxels[GetArrayIndex(x, y, z)] = voxel;
            SetChunkAtVoxelPositionDirty(x, y, z);
        }

        public void SetVoxelAtArrayPosition(PicaVoxelPoint point, Voxel voxel)
        {
            SetVoxelAtArrayPosition(point.X, point.Y, point.Z, voxel);
        }

        public void SetVoxelStateAtArrayPosition(PicaVoxelPoint point, VoxelState state)
        {
            if (!isInside(point.X, point.Y, point.Z))
            {
                return;
            }
            Voxels[GetArrayIndex(point)].State = state;
            SetChunkAtVoxelPositionDirty(point.X, point.Y, point.Z);
        }

        public void SetChunkAtVoxelPositionDirty(int x, int y, int z)
        {
            Transform chunks = transform.Find("Chunks");
            if (chunks == null || !isInside(x, y, z))
            {
                return;
            }
            int index = x / Chunk.Size + chunkCount(XSize) * (y / Chunk.Size + chunkCount(YSize) * (z / Chunk.Size));
            if (index < chunks.childCount)
            {
                chunks.GetChild(index).GetComponent<Chunk>().IsDirty = true;
            }
        }

        // The chunks are brought up to date now: nothing renders, so this clears their dirty flags.
        public void UpdateAllChunks()
        {
            foreach (Chunk chunk in getChunks())
            {
                chunk.IsDirty = false;
            }
        }

        public void UpdateAllChunksNextFrame()
        {
            foreach (Chunk chunk in getChunks())
            {
                chunk.IsDirty = true;
            }
        }

        // Replaces the "Chunks" child with one chunk object per 16x16x16 block of voxels, each with a BoxCollider
        // around its voxels. The chunks are ordered by x, then y, then z, as the voxels are.
        internal void BuildChunks(bool collisionTrigger)
        {
            Transform old = transform.Find("Chunks");
            if (old != null)
            {
                old.gameObject.SetActive(false);
                old.SetParent(null, false);
                Destroy(old.gameObject);
            }

            Transform chunks = new GameObject("Chunks").transform;
            chunks.SetParent(transform, false);
            float size = ParentVolume.VoxelSize;
            for (int z = 0; z < chunkCount(ZSize); z++)
            {
                for (int y = 0; y < chunkCount(YSize); y++)
                {
                    for (int x = 0; x < chunkCount(XSize); x++)
                    {
                        GameObject chunk = new GameObject("Chunk");
                        chunk.transform.SetParent(chunks, false);
                        chunk.transform.localPosition = new Vector3(x, y, z) * (Chunk.Size * size) - ParentVolume.Pivot;

                        Vector3 extent = new Vector3(
                            Mathf.Min(Chunk.Size, XSize - x * Chunk.Size),
                            Mathf.Min(Chunk.Size, YSize - y * Chunk.Size),
                            Mathf.Min(Chunk.Size, ZSize - z * Chunk.Size)) * size;
                        // The box covers the whole block of voxels whether they are active or not,
                        // and a changed voxel only marks the chunk dirty, so the collider keeps
                        // its shape after Explode. PicaVoxel itself gives chunks mesh colliders
                        // built from their voxels, as the MeshColliderConvex collision mode names.
                        BoxCollider collider = chunk.AddComponent<BoxCollider>();
                        collider.size = extent;
                        collider.center = extent * 0.5f;
                        collider.isTrigger = collisionTrigger;
                        chunk.AddComponent<Chunk>();
                    }
                }
            }
        }

        internal void SetChunkTriggers(bool collisionTrigger)
        {
            foreach (Chunk chunk in getChunks())
            {
                chunk.GetComponent<BoxCollider>().isTrigger = collisionTrigger;
            }
        }

        private List<Chunk> getChunks()
        {
            var found = new List<Chunk>();
            Transform chunks = transform.Find("Chunks");
            for (int i = 0; chunks != null && i < chunks.childCount; i++)
            {
                found.Add(chunks.GetChild(i).GetComponent<Chunk>());
            }
            return found;
        }

        private bool isInside(int x, int y, int z)
        {
            return x >= 0 && y >= 0 && z >= 0 && x < XSize && y < YSize && z < ZSize;
        }

        private static int chunkCount(int voxels)
        {
            return (voxels + Chunk.Size - 1) / Chunk.Size;
        }
    }
}
