/// <summary>
/// Stages of metagame progress; None is first and is the default value.
/// </summary>
public enum MetagameProgress
{
    None,
    FirstLevelBeaten,
    EmperorArrived
}
