// The names build speech sequence names: "Difficulty" + tier, "EndlessVictory" + tier, "EndlessDefeat" + tier.
public enum DifficultyTier
{
    None,
    Bronze,
    Silver,
    Gold,
    Diamond
}
