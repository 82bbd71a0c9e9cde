/*
 * Holds the controllers AIManager registers with it. The first time a player's mover enters
 * through a rigidbody, or a player-owned projectile does when EnableForProjectiles is set, it
 * enables them all, clears their waiting flags and destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnableAITrigger:MonoBehaviour
{
	public bool EnableForProjectiles;
	private List<AIController> _controllersToActivate;

	void Awake()
	{
		_controllersToActivate = new List<AIController>();
	}

	public void AddControllerToActivate(AIController controller)
	{
		_controllersToActivate.Add(controller);
	}

	public void OnTriggerEnter(Collider collider)
	{
		if (shouldActivate(collider))
		{
			for (int i = 0; i < _controllersToActivate.Count; i++)
			{
				_controllersToActivate[i].enabled = true;
				_controllersToActivate[i].SetWaitingOnTrigger(false);
			}
			Destroy(gameObject);
		}
	}

	private bool shouldActivate(Collider collider)
	{
		// Colliders without an attached rigidbody never activate, since both checks read
		// components from it.
		if (collider.attachedRigidbody == null)
		{
			return false;
		}
		
		if (EnableForProjectiles)
		{
			Projectile projectile = collider.attachedRigidbody.GetComponent<Projectile>();

			if (projectile != null && projectile.IsOwnedByPlayer())
			{
				return true;
			}
		}

		FirstPersonMover mover = collider.attachedRigidbody.GetComponent<FirstPersonMover>();
		if (mover != null && mover.IsPlayer)
		{
			return true;
		}
		return false;
	}
}
