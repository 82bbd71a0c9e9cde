/*
 * Marks a region whose collider bounds FloorSpikePlane uses to allow spike positions.
 */
using UnityEngine;

public class FloorSpikeArea : MonoBehaviour
{
    public void OnTriggerEnter(Collider otherCollider)
    { 
    }

    public void OnTriggerExit(Collider otherCollider)
    {
    }

    private void Update()
    {     
    }
}
