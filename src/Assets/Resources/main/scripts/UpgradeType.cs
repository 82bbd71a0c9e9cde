/// <summary>
/// Fifteen upgrade kinds with implicit values, EnergyCapacity 0 through Clone 14.
/// </summary>
public enum UpgradeType
{
    EnergyCapacity,
    EnergyRecharge,
    BowUnlock,
    ArrowWidth,
    AimTime,
    SeekingArrows,
    BlockSwords,
    BlockProjectiles,
    UnbalanceOpponent,
    GoodForm,
    KickUnlock,
    KickPower,
    GetUp,
    Jetpack,
    Clone
}
