/*
 * A trigger on the lift that tells the game flow when the living player steps in; its tween
 * settings are read by ArenaLiftManager.
 */
using UnityEngine;

public class ArenaLift : MonoBehaviour
{
    public ITweenHash MoveUpHash;
    public ITweenHash MoveDownHash;

    private void OnTriggerEnter(Collider otherCollider)
    {
        if (otherCollider.attachedRigidbody == null)
        {
            return;
        }

        FirstPersonMover firstPersonMover = otherCollider.attachedRigidbody.GetComponent<FirstPersonMover>();
        if (firstPersonMover != null && firstPersonMover.IsPlayer && firstPersonMover.IsAlive())
        {
            Singleton<GameFlowManager>.Instance.OnPlayerEnteredLift();
        }
    }
}
