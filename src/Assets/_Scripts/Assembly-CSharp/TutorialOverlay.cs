/*
 * Tutorial card that pauses time while shown. OK deactivates it before refreshing the cursor and
 * unpausing, whereas Hide only deactivates it.
 */
using UnityEngine;

public class TutorialOverlay : MonoBehaviour {
	public void OnOKClicked() {
		gameObject.SetActive( false );
		Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();
		Singleton<TimeManager>.Instance.OnGameUnPaused();
	}

	public void Hide() {
		gameObject.SetActive( false );
	}

	public void Show() {
		gameObject.SetActive( true );
		Singleton<TimeManager>.Instance.OnGamePaused();
		Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();
	}
}
