// What blocking a strike with this upgrade does to the striker.
public enum BlockReaction {
	JustBlock,
	KnockAside,
	KnockAsideHard
}
