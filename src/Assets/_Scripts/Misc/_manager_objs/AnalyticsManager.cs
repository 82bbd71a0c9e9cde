using UnityEngine;

// No analytics service can be reached: the events are written to the log.
public class AnalyticsManager : Singleton<AnalyticsManager>
{
	public void LogTwitchChatInfo(string channelName, int numChatters, int numChattersDigits)
	{
		Debug.Log("Analytics: TwitchChatInfo channel=" + channelName + " chatters=" + numChatters + " digits=" + numChattersDigits);
	}

	public void LogWWWError(string error, string url)
	{
		Debug.Log("Analytics: WWWError " + error + " url=" + url);
	}

	public void OnExitGame()
	{
		Debug.Log("Analytics: ExitGame");
	}
}
