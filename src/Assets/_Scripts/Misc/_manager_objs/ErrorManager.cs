/*
 * Listens to Unity's log stream from Awake until OnDestroy. Only Exception-type messages count,
 * and after the first one, _hasCrashed blocks any further window or pause.
 * LogExceptionWithoutPausingGame logs at Error level, which the handler ignores.
 */
using System;
using UnityEngine;

// Shows the ErrorWindow and pauses the game at the first unhandled exception.
public class ErrorManager : Singleton<ErrorManager>
{
	private bool _hasCrashed;

	public override void Awake()
	{
		base.Awake();
		Application.logMessageReceived += onLogMessageReceived;
	}

	private void OnDestroy()
	{
		Application.logMessageReceived -= onLogMessageReceived;
	}

	public bool HasCrashed()
	{
		return _hasCrashed;
	}

	public void LogExceptionWithoutPausingGame(Exception ex)
	{
		Debug.LogError(ex.ToString());
	}

	private void onLogMessageReceived(string condition, string stackTrace, LogType type)
	{
		if (type != LogType.Exception || _hasCrashed)
		{
			return;
		}

		_hasCrashed = true;
		Singleton<GameUIRoot>.Instance.ErrorWindow.Show(condition + "\n" + stackTrace);
		Singleton<TimeManager>.Instance.OnGamePaused();
		Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();
	}
}
