using UnityEngine;

// Turns its object continuously, in degrees per second around its own axes.
public class Rotator : MonoBehaviour
{
	public Vector3 RotationSpeed;
	
	public void SetRotationSpeed(Vector3 speed)
	{
		RotationSpeed = speed;
	}
	
	void Update()
	{
		transform.Rotate(RotationSpeed * Time.deltaTime);
	}
}
