/*
 * Serializable pairing of an EnemyType value with an enemy prefab Transform.
 */
using System;
using UnityEngine;

[Serializable]
public class EnemyConfiguration
{
    public EnemyType EnemyType;
	public Transform EnemyPrefab;
}
