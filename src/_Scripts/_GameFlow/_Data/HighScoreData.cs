/// <summary>
/// One finished Endless or Twitch run, saved in the high score lists.
/// </summary>
public class HighScoreData {
    public HumanFactSet HumanFacts;
    public int LevelReached;

    public static int CompareByHighScoreDesc(HighScoreData a, HighScoreData b) {
        return b.LevelReached.CompareTo(a.LevelReached);
    }
}
