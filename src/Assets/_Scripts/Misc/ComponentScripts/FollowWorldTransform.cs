using UnityEngine;

// Keeps a screen-space UI element over a point in the world, as the main camera sees it.
public class FollowWorldTransform : MonoBehaviour
{
	public Transform TargetTransform;
	public Vector3 WorldOffset;
	
	void LateUpdate()
	{
		UpdatePosition();
	}
	
	public void UpdatePosition()
	{
		transform.position = Camera.main.WorldToScreenPoint(TargetTransform.position + WorldOffset);
	}
}
