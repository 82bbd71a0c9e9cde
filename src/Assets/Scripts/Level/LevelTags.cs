/// <summary>
/// Level markers; after winning a FinalLevel, the player does not return to the elevator.
/// </summary>
public enum LevelTags
{
    None,
    FinalLevel
}
