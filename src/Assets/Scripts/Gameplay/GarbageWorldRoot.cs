/*
 * Singleton whose transform parents garbage released by the sorter or manager.
 */
using UnityEngine;

public class GarbageWorldRoot : Singleton<GarbageWorldRoot> 
{
}
