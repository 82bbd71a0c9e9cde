/*
 * Marks a spawn location with the enemy type to spawn and its activation trigger.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
    public EnemyType EnemyType;
    public EnableAITrigger ActivationTrigger;
}
