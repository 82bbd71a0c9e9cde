/*
 * Tracks whether the mouse cursor is free and applies it to Unity's Cursor: unlocked and visible
 * when enabled, locked and hidden otherwise.
 */
using UnityEngine;

public class InputManager : Singleton<InputManager>
{
    /// <summary>
    /// Starts false, but Cursor is not changed until SetCursorEnabled is first called.
    /// </summary>
    bool _cursorEnabled = false;
    
    public bool IsCursorEnabled()
    {
        return _cursorEnabled;
    }

    public void SetCursorEnabled(bool value)
    {
        _cursorEnabled = value;
        
        if( _cursorEnabled )
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
        else
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
            // Sent on every disable call, even when the cursor was already disabled.
            Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.CursorDisabled);
        }
    }
}
