/// <summary>
/// A singleton with two debug flags for other code to read.
/// </summary>
public class DebugManager : Singleton<DebugManager>
{
	public bool HideUI;
	public bool ShowBodyPartSeams;
}
