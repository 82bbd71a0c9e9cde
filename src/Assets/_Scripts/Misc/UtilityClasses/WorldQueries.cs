using UnityEngine;

// Angles in degrees, as transform.eulerAngles gives them (compare with Mathf.DeltaAngle).
public static class WorldQueries
{
	// The yaw that makes Vector3.forward point along the direction.
	public static float GetRotationYFromDirection(Vector3 direction)
	{
		return Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
	}
	
	// The pitch that makes Vector3.forward point along the direction; positive looks down.
	public static float GetRotationXFromDirection(Vector3 direction)
	{
		float horizontalLength = Mathf.Sqrt(direction.x * direction.x + direction.z * direction.z);
		return -Mathf.Atan2(direction.y, horizontalLength) * Mathf.Rad2Deg;
	}
	
	public static Vector3 GetDirectionFromYRotation(float yRotation)
	{
		return new Vector3(Mathf.Sin(yRotation * Mathf.Deg2Rad), 0f, Mathf.Cos(yRotation * Mathf.Deg2Rad));
	}
}
