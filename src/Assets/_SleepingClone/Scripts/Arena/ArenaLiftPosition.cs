/// <summary>
/// The three places the lift can be set to or sent to.
/// </summary>
public enum ArenaLiftPosition
{
    StartArea,
    UpgradeRoom,
    Arena
}
