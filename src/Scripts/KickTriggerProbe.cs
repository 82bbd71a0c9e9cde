/*
 * Trigger on a character's lower leg that reports hits on rigidbody colliders to its owner while
 * the owner is alive, and hides itself once the owner dies.
 */
using UnityEngine;

public class KickTriggerProbe : MonoBehaviour
{
    private FirstPersonMover _owner;

    public void Initialize(FirstPersonMover owner)
    {
        _owner = owner;
    }

    private void OnTriggerEnter(Collider collider)
    {
        // Nothing is forwarded before Initialize sets the owner.
        if (gameObject.activeSelf  && 
            _owner != null         && 
            _owner.IsAlive()       && 
            collider.attachedRigidbody != null)
        {
            _owner.OnKickProbeCollidedWith(collider);
        }
    }

    private void Update()
    {
        if (_owner != null && _owner.IsAlive() == false)
        {
            gameObject.SetActive(false);
        }
    }
}
