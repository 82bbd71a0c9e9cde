/*
 * Runs end-of-level garbage collection over a registry that GarbageTarget objects join and leave
 * themselves. Once a scheduled time passes, Update opens the shute, turns on forcefield repulsion
 * and spawns garbage robots, counting each one. Arrivals and kills count down, and at zero the
 * shute closes, with its closed callback switching repulsion off. DisableGarbageForcefield stops
 * both steps until ResetGarbageDoors.
 */
using UnityEngine;
using System.Collections.Generic;

public class GarbageManager : Singleton<GarbageManager>
{
	/// <summary>
	/// Duration after level complete before it tries to collect the garbage.
	/// </summary>
	public float EndLevelWaitBeforeCollecting;

	public GarbageShute Shute;
	/// <summary>
	/// Spawn locations for Garbage Robots that need to collect garbage.
	/// </summary>
	public Transform[] GarbageRobotSpawnLocations;
	public int MinNumGarbageRobots;
	public int MaxNumGarbageRobots;


	/// <summary>
	/// The points to which the missiles will go to after level complete.
	/// </summary>
	public Transform[] GarbageDropPoints;

	/// <summary>
	/// The points that the missiles go to when the shute opens and the level hasn't been completed.
	/// </summary>
	public Transform[] DoorClosedDropPoints;

	/// <summary>
	/// Force field to disable when Garbage collection eminent.
	/// </summary>
	public GarbageForceField GarbageForceField;

	/// <summary>
	/// List of all the conveyor belts in the level that take garbage towards the sorter
	/// </summary>
	public ConveyorBelt[] GarbageConveyorBelts;

	/// <summary>
	/// -1 means nothing is scheduled; Update only acts on a positive time.
	/// </summary>
	float _timeToStartGarbageCollection;
	List<GarbageTarget> _garbageTargets;
	/// <summary>
	/// Index of the last drop point handed out; it is advanced before each use.
	/// </summary>
	int _garbageDropIndex;
	
	int _numGarbageRobots;
	/// <summary>
	/// Set by DisableGarbageForcefield so collection neither closes the shute nor re-enables
	/// repulsion until ResetGarbageDoors.
	/// </summary>
	bool _closingDoorsDisabled;
	
	public override void Awake()
	{
		base.Awake();
		_timeToStartGarbageCollection = -1;
		_garbageTargets = new List<GarbageTarget>();
	}
	
	public void OnGarbageCreated(GarbageTarget garbageTarget)
	{
		_garbageTargets.Add(garbageTarget);
	}
	
	public void OnGarbageDestroyed(GarbageTarget garbageTarget)
	{
		_garbageTargets.Remove(garbageTarget);
	}
	
	public void ScheduleGarbageCollection()
	{
		_timeToStartGarbageCollection = Time.time + EndLevelWaitBeforeCollecting;
	}

	public void StartGarbageCollection()
	{
		_timeToStartGarbageCollection = Time.time;
	}

	public void OnRobotArrivedBack()
	{
		_numGarbageRobots--;
		
		// Using <= keeps the shute closing even if more arrivals or kills are reported than robots
		// were spawned.
		if (_numGarbageRobots <= 0 && !_closingDoorsDisabled)
		{
			Shute.CloseShute(onShuteClosed);
		}
	}
	
	void onShuteClosed()
	{
		GarbageForceField.SetRepulsionEnabled(false);
	}
	
	public void OnRobotKilled()
	{
		OnRobotArrivedBack();
	}

	public void ResetGarbageDoors()
	{
		Shute.ResetDoorsToClosed();
		_timeToStartGarbageCollection = -1;
		GarbageForceField.ResetForcefield();
		_closingDoorsDisabled = false;

		SetGarbageConveyorBeltSpeedMultiplier(1);
	}
	
	public void DisableGarbageForcefield()
	{
		_closingDoorsDisabled = true;
		GarbageForceField.DisableForcefieldWithAnimation();
	}
	
	void Update()
	{
		// StartGarbageCollection stores the current time, so this strict test fires on the next
		// frame in which Time.time has advanced.
		if (_timeToStartGarbageCollection > 0 &&
			Time.time > _timeToStartGarbageCollection)
		{
			Shute.OpenShute();
			if (!_closingDoorsDisabled)
			{
				GarbageForceField.SetRepulsionEnabled(true);
			}
			spawnGarbageRobots();
			_timeToStartGarbageCollection = -1;
		}
	}
	
	void spawnGarbageRobots()
	{
		// The robot count follows the enemies spawned, clamped to the range; with Min 1 and Max 3,
		// five enemies give 3 and none gives 1. Min is applied last, so it wins if it exceeds Max.
		int numEnemiesSpawned = Singleton<CharacterTracker>.Instance.GetEnemiesSpawnedCount();
		numEnemiesSpawned = Mathf.Min(MaxNumGarbageRobots, numEnemiesSpawned);
		numEnemiesSpawned = Mathf.Max(MinNumGarbageRobots, numEnemiesSpawned);
		
		_numGarbageRobots = 0;
		// A copy lets each robot take a different spawn location, drawn at random without
		// replacement.
		List<Transform> spawnLocationsLeft = new List<Transform>(GarbageRobotSpawnLocations);
		
		for (int i = 0; i < numEnemiesSpawned; i++)
		{
			GarbageTarget target = GetNextAvailableGarbageTarget();
			
			if (target != null)
			{
				int index = Random.Range(0, spawnLocationsLeft.Count);
				Transform spawnLocation = spawnLocationsLeft[index];
				spawnLocationsLeft.RemoveAt(index);
				
				Transform spawned = Singleton<EnemyFactory>.Instance.SpawnEnemy(EnemyType.HappyGarbageRobot, spawnLocation.position, Vector3.zero);
				spawned.GetComponent<AIGarbageRobotController>().AssignTarget(target);
				_numGarbageRobots++;
			}
			else
			{
				print ("No target found! Won't spawn robot.");
			}
		}
	}
	
	public Transform GetFlyBackTarget()
	{
		return GarbageRobotSpawnLocations[Random.Range(0,GarbageRobotSpawnLocations.Length)];
	}
	
	/// <summary>
	/// Returns the first registered garbage in ReadyToCollect whose y is above -100, or null when
	/// none qualifies.
	/// </summary>
	public GarbageTarget GetNextAvailableGarbageTarget()
	{
		
		for (int i = 0; i < _garbageTargets.Count; i++)
		{
			if (_garbageTargets[i].State == GarbageState.ReadyToCollect)
			{
				if (_garbageTargets[i].transform.position.y > -100)
				{
					return _garbageTargets[i];
				}
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// The distance test includes the radius itself.
	/// </summary>
	public List<GarbageTarget> GetUnclaimedGarbageAround(Vector3 pickUpPosition, float radiusToPickUpGarbage)
	{
		List<GarbageTarget> targets = new List<GarbageTarget>();
		for (int i = 0; i < _garbageTargets.Count; i++)
		{
			if (_garbageTargets[i].State == GarbageState.ReadyToCollect)
			{
				if ((_garbageTargets[i].transform.position - pickUpPosition).magnitude <= radiusToPickUpGarbage)
				{
					targets.Add(_garbageTargets[i]);
				}
			}
		}
		
		return targets;
	}
	
	public void DestroyAllGarbage()
	{
		for (int i = 0; i < _garbageTargets.Count; i++)
		{
			// Sorted garbage is kept; every other state is destroyed through DestroyInstance.
			if (_garbageTargets[i].State != GarbageState.Sorted)
			{
				_garbageTargets[i].DestroyInstance();
			}
		}

		Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.AllGarbageDestroyed);
	}
	
	public void MoveUnclaimedGarbageToGarbageRoom()
	{
		for (int i = 0; i < _garbageTargets.Count; i++)
		{
			if (_garbageTargets[i].State == GarbageState.ReadyToCollect || 
				_garbageTargets[i].State == GarbageState.BeingCollected)
			{
				// Reparenting with the world position kept detaches the garbage from any robot
				// carrying it.
				_garbageTargets[i].transform.SetParent(Singleton<GarbageWorldRoot>.Instance.transform, true);
				
				// Drop points are chosen by list index modulo their count; with three points,
				// garbage at index 4 goes to point 1.
				Transform dropTransform = DoorClosedDropPoints[i % DoorClosedDropPoints.Length];
				_garbageTargets[i].transform.position = dropTransform.position;
				_garbageTargets[i].SetCarrier(null);
			}
		}
	}
	
	public Transform GetTargetGarbageDropTransform()
	{
		// Incrementing before reading means that, with three points, calls from a fresh start
		// return 1, 2, 0, 1.
		_garbageDropIndex++;
		if (_garbageDropIndex >= GarbageDropPoints.Length)
		{
			_garbageDropIndex = 0;
		}
		
		return GarbageDropPoints[_garbageDropIndex];
	}

	public void SetGarbageConveyorBeltSpeedMultiplier(float speedMultiplier)
	{
		for (int i = 0; i < GarbageConveyorBelts.Length; i++)
		{
			GarbageConveyorBelts[i].SetSpeedMultiplier(speedMultiplier);
		}
	}
}
