/*
 * Catches living characters falling into this trigger: their velocity is zeroed, then the player
 * is moved to the upgrade room or arena restore point according to the lift target, and others
 * return to their spawn position.
 */
using UnityEngine;

public class FalloutCatcher : MonoBehaviour
{
	private void OnTriggerEnter(Collider otherCollider)
	{
		if (otherCollider.attachedRigidbody != null)
		{
			Character character = otherCollider.attachedRigidbody.GetComponent<Character>();
			if (character != null && character.IsAlive())
			{
				otherCollider.attachedRigidbody.velocity = Vector3.zero;
				if (character.IsPlayer)
				{
					ArenaLiftPosition liftTarget = Singleton<ArenaLiftManager>.Instance.GetLiftTarget();
					// Any other lift target leaves the player where it fell, with only its
					// velocity cleared.
					if (liftTarget == ArenaLiftPosition.UpgradeRoom)
					{
						character.transform.position = Singleton<GameFlowManager>.Instance.UpgradeRoomSpawnPoint.position;
					}
					else if (liftTarget == ArenaLiftPosition.Arena)
					{
						character.transform.position = Singleton<GameFlowManager>.Instance.ArenaPlayerRestorePosition.position;
					}
				}
				else
				{
					character.transform.position = character.GetSpawnPosition();
				}
			}
		}
	}
}
