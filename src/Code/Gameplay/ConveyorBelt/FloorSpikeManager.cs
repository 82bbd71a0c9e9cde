/*
 * Takes a spike from the pool, moves it to a world position and starts its stab.
 */
using UnityEngine;

public class FloorSpikeManager : Singleton<FloorSpikeManager>
{
    public PooledPrefab FloorSpikePool;

    public void CreateFloorSpikeAt(Vector3 position)
    {
        Transform spikeTransform = FloorSpikePool.InstantiateNewObject(false);
        spikeTransform.position = position;
        spikeTransform.GetComponent<FloorSpike>().StabUp();
    }
}
