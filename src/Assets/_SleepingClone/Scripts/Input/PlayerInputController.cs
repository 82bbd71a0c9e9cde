using UnityEngine;

// Turns the keyboard and mouse into the controls of the player's FirstPersonMover, every frame.
// While the game is paused or the cursor is free (menus), the player is left alone.
public class PlayerInputController : MonoBehaviour
{
    private FirstPersonMover _firstPersonMover;

    private void Awake()
    {
        _firstPersonMover = GetComponent<FirstPersonMover>();
    }

    // The player takes up the sword when its controls start (a clone, whose controls are off, is handed one).
    private void Start()
    {
        _firstPersonMover.SetEquippedWeaponType(WeaponType.Sword);
    }

    private void Update()
    {
        if (Singleton<TimeManager>.Instance.IsGamePaused() || Singleton<InputManager>.Instance.IsCursorEnabled())
        {
            return;
        }

        _firstPersonMover.SetUpKeyDown(Input.GetKey(KeyCode.W));
        _firstPersonMover.SetDownKeyDown(Input.GetKey(KeyCode.S));
        _firstPersonMover.SetLeftKeyDown(Input.GetKey(KeyCode.A));
        _firstPersonMover.SetRightKeyDown(Input.GetKey(KeyCode.D));
        _firstPersonMover.SetJumpKeyDown(Input.GetKeyDown(KeyCode.Space));
        _firstPersonMover.SetJetPackKeyDown(Input.GetKey(KeyCode.LeftShift));

        // Moving the mouse up looks up, which lowers the camera's tilt
        _firstPersonMover.SetHorizontalCursorMovement(Input.GetAxis("Mouse X"));
        _firstPersonMover.SetVerticalCursorMovement(-Input.GetAxis("Mouse Y"));
        _firstPersonMover.SetScrollWheelDelta(Input.GetAxis("Mouse ScrollWheel"));

        _firstPersonMover.SetAttackKeyDown(Input.GetMouseButtonDown(0));
        _firstPersonMover.SetAttackKeyUp(Input.GetMouseButtonUp(0));
        _firstPersonMover.SetAttackKeyHeld(Input.GetMouseButton(0));
        _firstPersonMover.SetSecondAttackKeyDown(Input.GetMouseButtonDown(1));
        _firstPersonMover.SetSecondAttackKeyUp(Input.GetMouseButtonUp(1));
        _firstPersonMover.SetSecondAttackKeyHeld(Input.GetMouseButton(1));

        // Weapons the player doesn't have are refused by SetEquippedWeaponType
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            _firstPersonMover.SetEquippedWeaponType(WeaponType.Sword);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            _firstPersonMover.SetEquippedWeaponType(WeaponType.Bow);
        }
    }
}
