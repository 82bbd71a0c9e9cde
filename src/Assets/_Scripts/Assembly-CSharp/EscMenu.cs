/*
 * Pause menu. Showing it pauses time through TimeManager and may reveal the feedback overlay.
 * Hiding it unpauses, hides the overlay unless the title screen is up, and recomputes cursor
 * visibility.
 */
using UnityEngine;

public class EscMenu : MonoBehaviour {
	public void Show() {
		this.gameObject.SetActive( true );
		Singleton<GameUIRoot>.Instance.FeedbackOverlay.ShowIfFirstLevelbeaten();

		Singleton<TimeManager>.Instance.OnGamePaused();
	}

	public void Hide() {
		this.gameObject.SetActive( false );
		if ( !Singleton<GameUIRoot>.Instance.TitleScreenUI.gameObject.activeSelf ) {
			Singleton<GameUIRoot>.Instance.FeedbackOverlay.Hide();
		}

		Singleton<TimeManager>.Instance.OnGameUnPaused();
		Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();
	}

	public void OnExitGameClicked() {
		// The exit event and analytics call run before Application.Quit so their listeners act
		// first.
		Singleton<GlobalEventManager>.Instance.Dispatch( GlobalEvents.ExitGame );
		Singleton<AnalyticsManager>.Instance.OnExitGame();
		Application.Quit();
	}

	public void OnMainMenuClicked() {
		Application.LoadLevel( "Gameplay" );
	}

	public void OnSettingsClicked() {
		Singleton<GameUIRoot>.Instance.SettingsMenu.Show();
	}

	public void OnReturnToGameClicked() {
		Hide();
	}
}
