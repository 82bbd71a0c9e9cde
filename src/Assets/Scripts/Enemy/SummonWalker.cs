/*
 * Character that builds another robot voxel by voxel. After ScheduleNextSpawn, Update creates idle
 * construction cubes during the wait. ConstructionTime before the spawn moment it instantiates the
 * summoned prefab, and 0.1 s later hides that prefab's voxel volumes behind VoxelVolumeConstructor
 * components. It then launches cubes at a rate that fills every volume in about ConstructionTime,
 * lowest target first. When nothing is left to spawn, it enables the robot's AI and clears the
 * schedule. A _voxelsToSpawnPerSecond of -1 means no construction is under way.
 */
using System.Collections.Generic;
using UnityEngine;
using PicaVoxel;

#pragma warning disable 618

public class SummonWalker : Character
{
    public FirstPersonMover PrefabToSummon;
    public float ConstructionTime;
    public Transform SpawnPoint;
    public Transform ConstructionCubeSpawnPoint;
    public PooledPrefab ConstructionCubePrefab;
    public int NumConstructionCubesToSpawn;
    public int VoxelsSpawnedPerCube;
    public Light SpawnLight;
    public float SpawnLightIntensityPerActiveObject;
    public Vector3 CubeSpawnOffset;

    private float _timeToStartConstruction;
    private float _timeToSpawnCube;
    private float _constructionCubeInitialSpawnInterval;
    private List<ConstructionCube> _idleCubes;
    private List<VoxelVolumeConstructor> _constructors;
    private FirstPersonMover _objectUnderConstruction;
    private float _voxelsToSpawnPerSecond;
    private int _bonusVoxelsFromLastFrame;
    private bool _hasScheduledSpawn;

    protected override void Start()
    {
        base.Start();

        _idleCubes = new List<ConstructionCube>();
        _constructors = new List<VoxelVolumeConstructor>();

        // Rigidbody rotation stays frozen for one second after Start and is then freed so the body
        // can tip.
        Invoke(nameof(enableRigidbodyRotation), 1);
    }

    private void enableRigidbodyRotation()
    {
        GetComponent<Rigidbody>().freezeRotation = false;
    }

    /// <summary>
    /// For example, waitTime 10, ConstructionTime 4 and 5 cubes give a construction start 6 s from
    /// now and a cube every 1.2 s. If waitTime is shorter than ConstructionTime, construction
    /// starts at once. Calling again resets the timing but keeps existing cubes.
    /// </summary>
    public void ScheduleNextSpawn(float waitTime)
    {
        _voxelsToSpawnPerSecond = -1;

        float spawnStart = Time.time + waitTime;
        _timeToStartConstruction = spawnStart - ConstructionTime;
        _constructionCubeInitialSpawnInterval = (_timeToStartConstruction - Time.time) / NumConstructionCubesToSpawn;
        _timeToSpawnCube = Time.time + _constructionCubeInitialSpawnInterval;
        _bonusVoxelsFromLastFrame = 0;
        _hasScheduledSpawn = true;
    }

    public bool HasScheduledSpawn()
    {
        return _hasScheduledSpawn;
    }

    /// <summary>
    /// Removes the light, stops the animator, destroys every pooled construction cube and kills a
    /// half-built robot with the same killer.
    /// </summary>
    protected override void onDeath(Character killer)
    {
        base.onDeath(killer);

        Destroy(SpawnLight.gameObject);
        GetComponent<Animator>().enabled = false;

        ConstructionCubePrefab.DestroyAllObjects();

        if (_objectUnderConstruction != null)
        {
            _objectUnderConstruction.Kill(killer);
        }
    }

    protected override void Update()
    {
        base.Update();

        if (!IsAlive())
        {
            return;
        }

        // Light brightness tracks the number of active cubes, for example 4 × 0.5 = 2, and is
        // updated even when no spawn is scheduled.
        SpawnLight.intensity = ConstructionCubePrefab.GetNumActiveObjects() * SpawnLightIntensityPerActiveObject;

        if(!_hasScheduledSpawn)
        {
            return;
        }

        // Spawn a construction cube and put it in a queue for later use
        if (Time.time > _timeToSpawnCube && _objectUnderConstruction == null && _idleCubes.Count < NumConstructionCubesToSpawn)
        {
            // Cubes are only pre-spawned before the summoned object exists, up to
            // NumConstructionCubesToSpawn idle ones.
            var cube = spawnConstructionCube();

            cube.EnterIdleMode(ConstructionCubeSpawnPoint);
            _idleCubes.Add(cube);

            _timeToSpawnCube = Time.time + _constructionCubeInitialSpawnInterval;

            // Fill speed grows with how full the pool is. It is 0.33 with an empty pool; with 2 of
            // 8 cubes, 0.25^1.5 = 0.125 gives about 0.955; a full pool gives 5.33. Every idle cube
            // gets the new value.
            float newSpeedOfFill = 0.33f + 5.0f * Mathf.Pow((float)_idleCubes.Count / NumConstructionCubesToSpawn, 1.5f);

            for (int i = 0; i < _idleCubes.Count; i++)
            {
                _idleCubes[i].SetAccelerationMultiplier(newSpeedOfFill);
            }
        }

        // Once enough time has passed, create the object that'll be constructed
        if (Time.time > _timeToStartConstruction && _objectUnderConstruction == null)
        {
            // From here on the object is non-null, which also stops further cube pre-spawning.
            _objectUnderConstruction = Instantiate(PrefabToSummon);
            _objectUnderConstruction.transform.SetParent(Singleton<LevelSpecificWorldRoot>.Instance.transform, true);
            _objectUnderConstruction.transform.position = SpawnPoint.position + new Vector3(2000, 2000, 2000); // Move far, far away to avoid topple-triggering 

            GetComponent<Animator>().Play("Summon", 0, 0);

            // After 0.1 s the robot moves into place with its AI off, and each of its Volumes gets
            // a constructor that hides it. The total voxel count over ConstructionTime gives the
            // launch rate, for example 1200 voxels over 4 s is 300 per second. Until this runs,
            // the rate stays -1, so the launch and finish steps wait.
            Singleton<DelegateScheduler>.Instance.Schedule(delegate
            {
                _objectUnderConstruction.transform.position = SpawnPoint.position;

                var aiController = _objectUnderConstruction.GetComponent<AIController>();

                if (aiController != null)
                {
                    aiController.enabled = false;
                }

                var volumes = _objectUnderConstruction.transform.GetComponentsInChildren<Volume>();

                for (int i = 0; i < volumes.Length; i++)
                {
                    var constructor = volumes[i].gameObject.AddComponent<VoxelVolumeConstructor>();

                    constructor.HideVolumeAndSetupSpawnData();
                    _constructors.Add(constructor);
                }

                int numVoxelsToSpawn = 0;

                for (int i = 0; i < _constructors.Count; i++)
                {
                    numVoxelsToSpawn += _constructors[i].GetNumVoxelsToSpawn();
                }

                _voxelsToSpawnPerSecond = numVoxelsToSpawn / ConstructionTime;

            }, 0.1f);
        }

        // Using _voxelsToSpawnPerSecond as the control factor, determine which units should launch towards the construction site
        if (_voxelsToSpawnPerSecond > 0 && hasConstructorsWithUnclaimedVoxels())
        {
            // Rounding remainders carry over so the long-run rate holds. At 300 per second and 60
            // fps with 4 voxels per cube: 5 voxels gives 1 cube and carries 1, then 6 gives 2
            // cubes and carries -2. A negative carry trims the next frame.
            int numVoxelsToShoot = Mathf.RoundToInt(Time.deltaTime * _voxelsToSpawnPerSecond) + _bonusVoxelsFromLastFrame;
            int numCubesToShoot = Mathf.RoundToInt((float)numVoxelsToShoot / VoxelsSpawnedPerCube);
            _bonusVoxelsFromLastFrame = numVoxelsToShoot - (numCubesToShoot * VoxelsSpawnedPerCube);

            for (int i = 0; i < numCubesToShoot; i++)
            {
                var constructorWithUnclaimedSpawnTargets = getConstructorWithUnclaimedVoxels();

                if (constructorWithUnclaimedSpawnTargets != null)
                {
                    // Reuses an idle pooled cube or makes a new one; removing a new cube from
                    // _idleCubes does nothing.
                    var cube = getOrCreateFreeCube();
                    _idleCubes.Remove(cube);

                    // The target is read before claiming, so the cube flies to the voxels it has
                    // just claimed.
                    var flyTarget = constructorWithUnclaimedSpawnTargets.GetUnclaimedSpawnTarget(VoxelsSpawnedPerCube);
                    constructorWithUnclaimedSpawnTargets.ClaimVoxelsToSpawn(VoxelsSpawnedPerCube);
                    cube.FlyToPositionAndSpawnVoxels(flyTarget, constructorWithUnclaimedSpawnTargets, VoxelsSpawnedPerCube);
                }
            }
        }

        // Once all voxels are spawned, enable the AI controller that was built into the spawned prefab
        if (_voxelsToSpawnPerSecond > 0 && _objectUnderConstruction != null && !hasConstructorsWithVoxelsLeftToSpawn())
        {
            // Finishes only once every constructor has spawned all its voxels, not just claimed
            // them. The summoned prefab must have an AIController at this point. Clearing the
            // schedule leaves Update idle until the next ScheduleNextSpawn.
            _objectUnderConstruction.GetComponent<AIController>().enabled = true;
            _objectUnderConstruction = null;
            _voxelsToSpawnPerSecond = -1;

            for (int i = 0; i < _constructors.Count; i++)
            {
                Destroy(_constructors[i]);
            }
            _constructors.Clear();

            _hasScheduledSpawn = false;
        }
    }

    private bool hasConstructorsWithVoxelsLeftToSpawn()
    {
        for (int i = 0; i < _constructors.Count; i++)
        {
            if (_constructors[i].HasUnspawnedVoxels())
            {
                return true;
            }
        }

        return false;
    }

    private bool hasConstructorsWithUnclaimedVoxels()
    {
        for (int i = 0; i < _constructors.Count; i++)
        {
            if (_constructors[i].HasUnclaimedVoxels())
            {
                return true;
            }
        }

        return false;
    }

    // Return a constructor that has unclaimed voxels whose next spawn target is lowest
    private VoxelVolumeConstructor getConstructorWithUnclaimedVoxels()
    {
        VoxelVolumeConstructor constructorToUse = null;
        float lowestHeight = float.MaxValue;

        for (int i = 0; i < _constructors.Count; i++)
        {
            if (_constructors[i].HasUnclaimedVoxels())
            {
                // Compares the height of each constructor's next target. On a tie the earlier
                // constructor is kept, and null is returned when none has unclaimed voxels.
                float constructorMinHeight = _constructors[i].GetUnclaimedSpawnTarget(VoxelsSpawnedPerCube).y;

                if (constructorMinHeight < lowestHeight)
                {
                    lowestHeight = constructorMinHeight;
                    constructorToUse = _constructors[i];
                }
            }
        }

        return constructorToUse;
    }

    /// <summary>
    /// Returns the first pooled cube that reports idle; otherwise it makes a fresh cube that is not
    /// added to the pool.
    /// </summary>
    private ConstructionCube getOrCreateFreeCube()
    {
        for (int i = 0; i < _idleCubes.Count; i++)
        {
            if (_idleCubes[i].IsIdle())
            {
                return _idleCubes[i];
            }
        }

        return spawnConstructionCube();
    }

    private ConstructionCube spawnConstructionCube()
    {
        // Cubes come from the pool, are parented to the walker keeping world position, and are
        // scattered within ±CubeSpawnOffset on each axis around the spawn point.
        var cubeObject = ConstructionCubePrefab.InstantiateNewObject(false);
        var cube = cubeObject.GetComponent<ConstructionCube>();
        cube.transform.SetParent(transform, true);

        cube.transform.position = ConstructionCubeSpawnPoint.position + new Vector3(
            UnityEngine.Random.Range(-CubeSpawnOffset.x, CubeSpawnOffset.x),
            UnityEngine.Random.Range(-CubeSpawnOffset.y, CubeSpawnOffset.y),
            UnityEngine.Random.Range(-CubeSpawnOffset.z, CubeSpawnOffset.z));

        return cube;
    }
}
