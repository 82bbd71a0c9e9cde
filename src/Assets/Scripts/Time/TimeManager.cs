/*
 * Computes Unity's global time scale from three inputs: a base scale, a temporary distortion that
 * expires after a number of real seconds, and a pause flag. Every setter recomputes the result
 * through refreshActualTimeScale.
 */
using UnityEngine;

public class TimeManager : Singleton<TimeManager>
{
	private bool _hasDistortedTimeScale;
	private float _distortedTimeScale;
	private float _timeUntilTimescaleRestored;
	private float _lastRealTimeSinceStartup;
	private bool _isGamePaused;

	public float PausedTimeScale;

	private float _baseTimeScale = 1f;

	public void SetTimeScaleForSeconds(float timeScale, float waitBeforeRestore)
	{
		_hasDistortedTimeScale = true;
		_distortedTimeScale = timeScale;
		_timeUntilTimescaleRestored = waitBeforeRestore;

		refreshActualTimeScale();
	}

	public bool IsGamePaused()
	{
		return _isGamePaused;
	}

	public void OnGamePaused()
	{
		_isGamePaused = true;

		refreshActualTimeScale();
	}

	public void OnGameUnPaused()
	{
        // Unpausing is ignored after a crash, so the game stays at the paused scale.
        if (Singleton<ErrorManager>.Instance != null && Singleton<ErrorManager>.Instance.HasCrashed()) {
            return;
        }
		_isGamePaused = false;

		refreshActualTimeScale();
	}

    public void RestoreTimeScale() {
        _hasDistortedTimeScale = false;
        refreshActualTimeScale();
    }

    private void Update()
    {
        if (_hasDistortedTimeScale)
        {
            // Real time is used so the distortion countdown runs at the same pace however slow the
            // scale is.
            float deltaRealtime = Time.realtimeSinceStartup - _lastRealTimeSinceStartup;
            _timeUntilTimescaleRestored -= deltaRealtime;

            if (_timeUntilTimescaleRestored <= 0)
            {
                _hasDistortedTimeScale = false;
                refreshActualTimeScale();
            }
        }

        // Updated every frame, even with no distortion, so the first countdown step after
        // SetTimeScaleForSeconds covers only the time since the previous frame.
        _lastRealTimeSinceStartup = Time.realtimeSinceStartup;
    }


    private void refreshActualTimeScale()
    {
        if (_isGamePaused)
        {
            // While paused, a distortion of 0.1 or less leaves the current scale untouched;
            // otherwise the paused scale applies.
            if (!_hasDistortedTimeScale || _distortedTimeScale > 0.1f)
            {
                Time.timeScale = PausedTimeScale;
            }
            
        }
        else
        {
            if (_hasDistortedTimeScale)
            {
                // The distortion multiplies the base: 0.2 over a base of 0.5 gives 0.1.
                Time.timeScale = _distortedTimeScale * _baseTimeScale;
            }
            else
            {
                Time.timeScale = _baseTimeScale;
            }
        }
    }

	public void SetBaseTimeScale(float baseTimeScale)
	{
		_baseTimeScale = baseTimeScale;
		refreshActualTimeScale();
	}

	public bool HasModifiedBaseTimeScale()
	{
		return _baseTimeScale != 1f;
	}
}
