/*
 * Sends waves of random spikes across the arena. Start builds a grid of candidate points inside
 * this collider and inside any SpikeArea, storing one list per X step, called a row here. During a
 * wave, Update advances a row index at a steady rate and stabs each point of a newly reached row
 * with probability ChanceForSpike. A wave ends after the last row, and the next one starts
 * TimeBetweenWaves seconds later.
 */
using System.Collections.Generic;
using UnityEngine;

public class FloorSpikePlane : MonoBehaviour
{
    public FloorSpikeArea[] SpikeAreas;

    public float SpikePosOffsetX;
    public float SpikePosOffsetZ;
    public float TimeBetweenWaves;
    public float ChanceForSpike;
    public float TimeToTraverseArena;

    private float _timeToTriggerNextSpikeRow;
    private float _timeToTriggerNextWave;
    private bool _isWaveActive;
    private int _rowIndex;
    private float _rowIndexIncreasePerSecond;
    private float _rowIndexProgress;
    private List<List<Vector3>> _spikePositions;

    void Start()
    {
        _timeToTriggerNextWave = Time.time + TimeBetweenWaves;
        _spikePositions = new List<List<Vector3>>();

        Bounds bounds = GetComponent<Collider>().bounds;
        Bounds[] spikeAreaBounds = new Bounds[SpikeAreas.Length];

        for (int i = 0; i < SpikeAreas.Length; i++)
        {
            spikeAreaBounds[i] = SpikeAreas[i].GetComponent<Collider>().bounds;
        }

        // The offsets keep the grid away from the edges. Bounds x from -10 to 10 with an offset of
        // 2 give minX -8, maxX 8 and numX 8, so rows sit at x -8 through 6.
        float minX = bounds.min.x + SpikePosOffsetX;
        float maxX = bounds.max.x - SpikePosOffsetX;
        float minZ = bounds.min.z + SpikePosOffsetZ;
        float maxZ = bounds.max.z - SpikePosOffsetZ;

        int numX = Mathf.RoundToInt((maxX - minX) / SpikePosOffsetX);
        int numZ = Mathf.RoundToInt((maxZ - minZ) / SpikePosOffsetZ);

        for (int i = 0; i < numX; i++)
        {
            List<Vector3> row = new List<Vector3>();
            _spikePositions.Add(row);

            for (int j = 0; j < numZ; j++)
            {
                // Points are built at y 0, and Bounds.Contains tests all three axes, so a spike
                // area's bounds must span world height 0 to yield any point.
                Vector3 pos = new Vector3(minX + (i * SpikePosOffsetX), 0.0f, minZ + (j * SpikePosOffsetZ));

                if (isPositionContainedInSpikeAreas(spikeAreaBounds, pos))
                {
                    row.Add(pos);
                }
            }
        }

        // A wave crosses all numX rows in TimeToTraverseArena seconds.
        _rowIndexIncreasePerSecond = numX / TimeToTraverseArena;
    }

    private bool isPositionContainedInSpikeAreas(Bounds[] spikeAreaBounds, Vector3 pos)
    {
        for(int i = 0; i < spikeAreaBounds.Length; i++)
        {
            if(spikeAreaBounds[i].Contains(pos))
            {
                return true;
            }
        }

        return false;
    }

    void Update()
    {

        if (!_isWaveActive)
        {
            if (Time.time > _timeToTriggerNextWave)
            {
                _rowIndex = 0;
                _isWaveActive = true;
            }
            else
            {
                return;
            }
        }

        // Fractional progress carries over between frames. At 4 rows per second and 0.1 s frames,
        // progress goes 0.4, 0.8, 1.2, so the third frame advances one row and keeps 0.2.
        _rowIndexProgress += _rowIndexIncreasePerSecond * Time.deltaTime;
        int rowIndexIncrease = Mathf.FloorToInt(_rowIndexProgress);
        _rowIndexProgress -= rowIndexIncrease;

        for (int i = 0; i < rowIndexIncrease; i++)
        {
            _rowIndex++;
            if (_rowIndex >= _spikePositions.Count)
            {
                _isWaveActive = false;
                _timeToTriggerNextWave = Time.time + TimeBetweenWaves;
                break;
            }
            else
            {
                for (int j = 0; j < _spikePositions[_rowIndex].Count; j++)
                {
                    // A ChanceForSpike of 0.3 stabs about 30% of a row's points.
                    if (Random.Range(0.0f, 1.0f) < ChanceForSpike)
                    {
                        Singleton<FloorSpikeManager>.Instance.CreateFloorSpikeAt(_spikePositions[_rowIndex][j]);
                    }
                }
            }
        }
    }
}
