/// <summary>
/// Holds one watcher's coin count as plain data, with no attached logic.
/// </summary>
public class TwitchWatcherInfo {
	public int Coins;
}
