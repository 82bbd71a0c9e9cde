// Working replacement for the PicaVoxel voxel library: the exploder component, kept for its value filter operations.
using UnityEngine;

namespace PicaVoxel
{
    public class Exploder : MonoBehaviour
    {
        public enum ExplodeValueFilterOperation
        {
            GreaterThanOrEqualTo
        }
    }
}
