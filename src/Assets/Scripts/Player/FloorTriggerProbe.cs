/*
 * Reports floor contact to its owning mover while it overlaps Environment-tagged colliders. It
 * keeps itself pinned under the owner's floor collider and destroys itself once the owner dies.
 * Nothing is reported until Initialize supplies the owner, because every path checks for a null
 * owner first.
 */
using System;
using UnityEngine;

public class FloorTriggerProbe : MonoBehaviour
{
    private FirstPersonMover _owner;
    private Collider _floorCollider;

    public void Initialize(FirstPersonMover owner, Collider floorCollider) {
        _owner = owner;
        _floorCollider = floorCollider;
    }

    /// <summary>
    /// Forwarding stay to enter reports contact on every physics step of an overlap, not only on
    /// the first one.
    /// </summary>
    private void OnTriggerStay(Collider collider)
    {
        OnTriggerEnter(collider);
    }
    
    private void OnTriggerEnter(Collider collider) {
        if (collider.tag == Tags.Environment && _owner != null && _owner.IsAlive()) {
            _owner.OnTouchedFloor();
        }
    }

    private void Update() {
        if (_owner != null && !_owner.IsAlive()) {
            Destroy(gameObject);
        }

        // Places the probe at the floor collider's horizontal center and at the lowest point of
        // its bounds, so the trigger tracks the bottom of that collider.
        if (_floorCollider != null) {
            transform.position = new Vector3(_floorCollider.transform.position.x, 
                _floorCollider.bounds.min.y, _floorCollider.transform.position.z);
        }
    }
}
