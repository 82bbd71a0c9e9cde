/*
 * Title menu. Show resets the credits, stream setup and new-version subpanels, sets the version
 * label, starts the remote version check and plays a riser. Its buttons hand off to
 * GameFlowManager, SettingsMenu, the credits panel or the stream setup screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitleScreenUI : MonoBehaviour {
	public CreditsUI CreditsUI;
	public TwitchSetupScreen TwitchSetupUI;
	public Text VersionLabel;
	public NewVersionPanel NewVersionPanel;

	public void PlayExplosionAudio() {
		Singleton<AudioManager>.Instance.PlayClipGlobal( Singleton<AudioLibrary>.Instance.MortarExplosion[0], 0f );
	}

	public void PlayCloneDroneAudio() {
		Singleton<AudioManager>.Instance.PlayClipGlobal( Singleton<AudioLibrary>.Instance.CloneDroneIntro, 0f );
	}

	public void Show() {
		gameObject.SetActive( true );
		CreditsUI.Hide();
		TwitchSetupUI.Hide();

		VersionLabel.text = "Version: " + Singleton<VersionNumberManager>.Instance.GetVersionString();
		// The panel is hidden first, so it reappears only if its RemoteVersionLoaded callback
		// finds a newer version.
		NewVersionPanel.Hide();
		NewVersionPanel.ShowIfNewerVersion();
		Singleton<AudioManager>.Instance.PlayClipGlobal( Singleton<AudioLibrary>.Instance.CloneDroneRiser, 0f );
	}

	public void Hide() {
		gameObject.SetActive( false );
	}

	public void OnPlayStoryButtonClicked() {
		Singleton<GameFlowManager>.Instance.StartStoryModeGame();
	}

	public void OnPlayEndlessButtonClicked() {
		Singleton<GameFlowManager>.Instance.StartEndlessModeGame();
	}

	public void OnOptionsButtonClicked() {
		Singleton<GameUIRoot>.Instance.SettingsMenu.Show();
	}

	public void OnExitButtonClicked() {
		// Same exit sequence as EscMenu: event, analytics, then quit.
		Singleton<GlobalEventManager>.Instance.Dispatch( GlobalEvents.ExitGame );
		Singleton<AnalyticsManager>.Instance.OnExitGame();
		Application.Quit();
	}

	public void OnCreditsButtonClicked() {
		CreditsUI.Show();
	}

	public void OnTwitchButtonClicked() {
		TwitchSetupUI.Show();
	}
}
