/*
 * Drives the stream-mode setup panel. Show sends the user to the login screen until TwitchManager
 * reports a connection. showSetupScreen, reached directly or through OnLoginSuccess, then shows
 * the game setup panel and the sidebar and loads the saved name, vote toggle and slider. Later
 * control changes are written back to TwitchManager, except within 0.1 seconds of entering the
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class TwitchSetupScreen : MonoBehaviour {
	public TwitchLoginScreen LoginScreen;
	public GameObject GameSetupScreen;
	public Text UsernameLabel;
	public Text SubscribersGuaranteedPercentageLabel;

	public Slider SubscribersGuaranteedSelectionSlider;
	public Toggle AudienceVotesOnUpgradesToggle;

	/// <summary>
	/// Time.time when showSetupScreen last ran; both change handlers measure from it to ignore the
	/// setup's own control assignments.
	/// </summary>
	float _setupScreenEnterTime;

	public void Show() {
		this.gameObject.SetActive( true );

		if ( Singleton<TwitchManager>.Instance.IsConnected() ) {
			showSetupScreen();
		}
		else {
			LoginScreen.Show();
			GameSetupScreen.SetActive( false );
		}
	}

	public void OnExitButtonClicked() {
		Singleton<TwitchManager>.Instance.LogOut();
		Hide();
		Singleton<GameUIRoot>.Instance.TwitchModeSidebar.Hide();
	}

	public void Hide() {
		this.gameObject.SetActive( false );
	}

	public void OnLogOutButtonClicked() {
		Singleton<TwitchManager>.Instance.LogOut();
		GameSetupScreen.SetActive( false );
		LoginScreen.Show();
	}

	public void OnLoginSuccess() {
		showSetupScreen();
	}

	void showSetupScreen() {
		LoginScreen.Hide();
		GameSetupScreen.SetActive( true );
		Singleton<GameUIRoot>.Instance.TwitchModeSidebar.Show();
		_setupScreenEnterTime = Time.time;

		UsernameLabel.text = Singleton<TwitchManager>.Instance.GetUserName();
		AudienceVotesOnUpgradesToggle.isOn = Singleton<TwitchManager>.Instance.GetAudienceVotesOnUpgrades();
		SubscribersGuaranteedSelectionSlider.value = Singleton<TwitchManager>.Instance.GetSubscribersGuaranteedSelection();
	}

	public void OnAudienceVotesOnUpgradeChanged() {
		// Assignments made in showSetupScreen happen in the same frame, where this difference is
		// 0, so a change fired by them is not written back to TwitchManager.
		if ( Time.time - _setupScreenEnterTime > 0.1f ) {
			Singleton<TwitchManager>.Instance.SetAudienceVotesOnUpgrades( AudienceVotesOnUpgradesToggle.isOn );
		}
	}

	public void OnSubscribersGuaranteedSelectionChanged() {
		if ( Time.time - _setupScreenEnterTime > 0.1f ) {
			Singleton<TwitchManager>.Instance.SetSubscribersGuaranteedSelection( SubscribersGuaranteedSelectionSlider.value );
		}

		// The label updates even inside the window so it matches the loaded value; a slider value
		// of 0.5 shows "50%".
		SubscribersGuaranteedPercentageLabel.text = Mathf.RoundToInt( 100f * SubscribersGuaranteedSelectionSlider.value ) + "%";
	}

	public void OnStartGameClicked() {
		Singleton<GameFlowManager>.Instance.StartTwitchModeGame();
	}

}
