/*
 * Holds the up key of the FirstPersonMover on the same object for as long as it is on the floor
 * from a kick, and releases it otherwise. The component removes itself once the mover is missing
 * or no longer neutral.
 */
using UnityEngine;

public class CloneUpgradeRoomController : MonoBehaviour
{
    FirstPersonMover _firstPersonMover;

	// Use this for initialization
	void Awake ()
    {
        _firstPersonMover = GetComponent<FirstPersonMover>();
	}
	
	// Update is called once per frame
	void Update ()
    {
        if(_firstPersonMover == null || _firstPersonMover.IsNeutral == false)
        {
            Destroy(this);
            return;
        }

		if(_firstPersonMover.IsOnFloorFromKick())
        {
            _firstPersonMover.SetUpKeyDown(true);
        }
        else
        {
            _firstPersonMover.SetUpKeyDown(false);
        }

	}
}
