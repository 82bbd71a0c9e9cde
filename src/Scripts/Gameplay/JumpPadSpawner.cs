/*
 * Sets the spawned jump pad's launch speed, looking on the instance first and then among its
 * children.
 */
using UnityEngine;

public class JumpPadSpawner : PrefabInstantiator 
{
    public float VelocityMagnitude;

    protected override void OnPrefabInstantiated(Transform instance)
    {
        JumpPad jumpPad = instance.GetComponent<JumpPad>();
        if (jumpPad == null)
        {
            jumpPad = instance.GetComponentInChildren<JumpPad>();
        }
        jumpPad.VelocityMagnitude = VelocityMagnitude;
    }
}
