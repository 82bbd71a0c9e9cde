/*
 * Marker transform whose position, rotation and TargetFieldOfView the arena camera snaps or pans
 * to.
 */
using UnityEngine;

public class ArenaCameraTarget : MonoBehaviour 
{
    public float TargetFieldOfView;
}
