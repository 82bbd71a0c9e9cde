using System;

// The parameters of one ITweenMover tween: it waits Delay seconds, then travels for TimeToTravel seconds.
[Serializable]
public struct ITweenHash
{
	public float Delay;
	public float TimeToTravel;
	
	public float GetTotalTime()
	{
		return Delay + TimeToTravel;
	}
}
