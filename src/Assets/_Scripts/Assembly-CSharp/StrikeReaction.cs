// What a strike with this upgrade does to the one who blocks it.
public enum StrikeReaction {
	JustWithstand,
	KnockAway
}
