/*
 * Opens and closes the garbage shute by driving its door and conveyor movers, showing a static
 * door while closed.
 */
using UnityEngine;

public class GarbageShute : MonoBehaviour
{
	public TwoPositionMover DoorMover;
	public TwoPositionMover ConveyorBeltMover;
	public GameObject StaticDoor;
	
	System.Action _shuteClosedCallback;
	
	void Start()
	{
		ResetDoorsToClosed();
	}
	
	public void OpenShute()
	{
		StaticDoor.SetActive(false);
		DoorMover.gameObject.SetActive(true);
		DoorMover.MoveToEndPosition();
		ConveyorBeltMover.MoveToEndPosition();
	}
	
	public void ResetDoorsToClosed()
	{
		DoorMover.SetToStartPosition();
		ConveyorBeltMover.SetToStartPosition();
		// Also fires any pending close callback.
		onDoorClosed();
	}
	
	public void CloseShute(System.Action onShuteClosed)
	{
		// onDoorClosed, passed to the door mover, calls this once and then clears it.
		_shuteClosedCallback = onShuteClosed;
		
		DoorMover.MoveToStartPosition(onDoorClosed);
		ConveyorBeltMover.MoveToStartPosition();
	}
	
	void onDoorClosed()
	{
		StaticDoor.SetActive(true);
		DoorMover.gameObject.SetActive(false);
		if (_shuteClosedCallback != null)
		{
			_shuteClosedCallback();
			_shuteClosedCallback = null;
		}
	}
}
