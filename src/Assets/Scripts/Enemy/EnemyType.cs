/// <summary>
/// Five enemy kinds with implicit values, Swordsman 0 to HappyGarbageRobot 4.
/// </summary>
public enum EnemyType
{
    Swordsman,
    Bowman,
    MortarWalker,
    SummonWalker,
    HappyGarbageRobot
}
