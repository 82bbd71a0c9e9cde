/*
 * It declares no members; everything it offers comes from Singleton<LevelSpecificWorldRoot>.
 */
using UnityEngine;

public class LevelSpecificWorldRoot : Singleton<LevelSpecificWorldRoot> 
{
}
