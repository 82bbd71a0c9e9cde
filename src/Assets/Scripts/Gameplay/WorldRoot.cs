/*
 * Singleton whose transform takes back the player when the lift arrives.
 */
using UnityEngine;

public class WorldRoot : Singleton<WorldRoot> 
{
}
