/*
 * Keeps the list of enemy AI controllers it has disabled. Spawned enemies start disabled; those
 * whose spawn point has an activation trigger are handed to that trigger and flagged as waiting.
 * ActivateEnemyAI re-enables every listed controller that is not waiting and not destroyed, then
 * empties the list, leaving waiting controllers to EnableAITrigger.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIManager:Singleton<AIManager>
{
	private List<AIController> _disabledAIControllers;

	public override void Awake()
	{
		base.Awake();
		_disabledAIControllers = new List<AIController>();
	}

	public void OnEnemySpawnedFromSpawnPoint(Transform spawnedEnemy, SpawnPoint spawnPoint)
	{
		AIController controller = spawnedEnemy.GetComponent<AIController>();
		if (controller != null)
		{
			controller.enabled = false;
			_disabledAIControllers.Add(controller);
			if (spawnPoint.ActivationTrigger != null)
			{
				spawnPoint.ActivationTrigger.AddControllerToActivate(controller);
				controller.SetWaitingOnTrigger(true);
			}
		}
	}

	public void DeactivateEnemyAI()
	{
		List<Character> enemies = Singleton<CharacterTracker>.Instance.GetEnemyCharacters();
		for (int i = 0; i < enemies.Count; i++)
		{
			AIController controller = enemies[i].GetComponent<AIController>();
			if (controller != null)
			{
				controller.enabled = false;
				_disabledAIControllers.Add(controller);
			}
		}
	}

	public void ActivateEnemyAI()
	{
		for (int i = 0; i < _disabledAIControllers.Count; i++)
		{
			// Destroyed Unity objects compare equal to null, so controllers destroyed after being
			// listed are skipped.
			if (_disabledAIControllers[i] != null && !_disabledAIControllers[i].IsWaitingOnTrigger())
			{
				_disabledAIControllers[i].enabled = true;
			}
		}
		// Waiting controllers are dropped from the list here too; only their trigger enables them
		// afterwards.
		_disabledAIControllers.Clear();
	}

	public void OnAIControllerDestroyed(AIController controller)
	{
		if (_disabledAIControllers.Contains(controller))
		{
			_disabledAIControllers.Remove(controller);
		}
	}
}
