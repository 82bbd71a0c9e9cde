/*
 * Destroys garbage that enters while in the InGarbageShute state; other objects, and garbage in
 * other states, pass through untouched.
 */
using UnityEngine;

public class DisposalArea : MonoBehaviour {
    void OnTriggerEnter(Collider otherCollider)
    {
        if (otherCollider.attachedRigidbody != null)
        {
            GarbageTarget garbage = otherCollider.attachedRigidbody.GetComponent<GarbageTarget>();

            if(garbage != null && garbage.State == GarbageState.InGarbageShute)
            {
                Destroy(garbage.gameObject);
            }
        }
    }
}
