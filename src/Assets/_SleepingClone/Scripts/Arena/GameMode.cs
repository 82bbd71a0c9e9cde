/// <summary>
/// The mode being played; only Story uses StoryLevels, others use EndlessLevels.
/// </summary>
public enum GameMode
{
    None,
    Story,
    Endless,
    Twitch
}
