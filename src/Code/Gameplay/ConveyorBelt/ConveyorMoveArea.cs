/*
 * Pushes garbage along the trigger's forward axis. Objects whose rigidbody carries a GarbageTarget
 * are added on entry and dropped on exit. Each frame they move at MoveSpeed times the multiplier
 * until they start being sorted.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConveyorMoveArea : MonoBehaviour
{
    public float MoveSpeed;

    /// <summary>
    /// Kept parallel to _garbageMoved: index i in both lists is the same object, so every add and
    /// every remove touches both lists.
    /// </summary>
    private List<Transform> _objectsMoved;
    private List<GarbageTarget> _garbageMoved;
    private float _speedMultiplier;

    private void Awake()
    {
        _objectsMoved = new List<Transform>();
        _garbageMoved = new List<GarbageTarget>();
        _speedMultiplier = 1.0f;
    }

    void OnTriggerEnter(Collider otherCollider)
    {
        if(otherCollider.attachedRigidbody != null)
        {
            GarbageTarget garbageTarget = otherCollider.attachedRigidbody.GetComponent<GarbageTarget>();
        
            // The Contains check stops a rigidbody with several colliders from being added once
            // for each collider.
            if(garbageTarget != null && !_garbageMoved.Contains(garbageTarget))
            {
                _objectsMoved.Add(otherCollider.attachedRigidbody.transform);
                _garbageMoved.Add(garbageTarget);
            }
        }
    }

    void OnTriggerExit(Collider otherCollider)
    {
        if(otherCollider.attachedRigidbody != null)
        {
            int index = _objectsMoved.IndexOf(otherCollider.attachedRigidbody.transform);

            if(index >= 0)
            {
                _objectsMoved.RemoveAt(index);
                _garbageMoved.RemoveAt(index);
            }
        }
    }

    void Update()
    {
        for(int i = _objectsMoved.Count - 1; i >= 0; i--)
        {
            if(_objectsMoved[i] != null)
            {
                if(_garbageMoved[i].State != GarbageState.BeingSorted)
                {
                    // Moves the transform directly, not through the rigidbody; MoveSpeed 2 with
                    // multiplier 0.5 gives 1 unit per second.
                    _objectsMoved[i].position += transform.forward * MoveSpeed * _speedMultiplier * Time.deltaTime;
                }
                else
                {
                    _objectsMoved.RemoveAt(i);
                    _garbageMoved.RemoveAt(i);
                }
            }
        }
    }

    public void SetSpeedMultiplier(float speedMultiplier)
    {
        _speedMultiplier = speedMultiplier;
    }
}
