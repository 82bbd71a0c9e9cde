/*
 * Crash dialog that shows the error text and a context line built from the version, level and lift
 * managers that exist. Its exit button quits the application.
 */
using UnityEngine;
using UnityEngine.UI;

public class ErrorWindow : MonoBehaviour {
	public Text stackTraceLabel;
	public Text contextInfoLabel;

	public void Hide() {
		this.gameObject.SetActive( false );
	}

	public void Show( string errorMessage ) {
		this.gameObject.SetActive( true );
		stackTraceLabel.text = errorMessage;
		contextInfoLabel.text = string.Empty;

		// Each part is added only when that manager's Instance is non-null; with all three present
		// the line reads version | level ID | lift target.
		if ( Singleton<VersionNumberManager>.Instance != null ) {
			contextInfoLabel.text += Singleton<VersionNumberManager>.Instance.GetVersionString() + " | ";
		}

		if ( Singleton<LevelManager>.Instance != null ) {
			contextInfoLabel.text += Singleton<LevelManager>.Instance.GetLastSpawnedLevelID() + " | ";
		}

		if ( Singleton<ArenaLiftManager>.Instance != null ) {
			contextInfoLabel.text += Singleton<ArenaLiftManager>.Instance.GetLiftTarget().ToString();
		}
	}

	public void OnExitClicked() {
		Application.Quit();
	}
}
