// The names are the speaker column of the speech spreadsheets.
public enum SpeakerNames
{
    Commentator,
    Commentatron,
    AnalysisBot,
    Announcer,
    Emperor,
    Ghost,
    Enemy
}
