/*
 * Whenever the last interval has passed and the SummonWalker has no spawn scheduled, it schedules
 * one after a random SummonInterval and waits that long.
 */
using UnityEngine;

public class AISummonWalker:AIController
{
	public MinMaxRange SummonInterval;
	private SummonWalker _summonWalker;
	private float _timeToSummon;

	void Start()
	{
		_summonWalker = GetComponent<SummonWalker>();
	}

	void Update()
	{
		if (Time.time > _timeToSummon && !_summonWalker.HasScheduledSpawn())
		{
			float nextSpawn = SummonInterval.GetRandomValue();
			_summonWalker.ScheduleNextSpawn(nextSpawn);
			_timeToSummon = Time.time + nextSpawn;
		}
	}
}
