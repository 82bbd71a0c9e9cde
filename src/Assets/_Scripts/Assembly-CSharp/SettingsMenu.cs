using UnityEngine;
using UnityEngine.UI;

public class SettingsMenu : MonoBehaviour {
	public GameObject ResetProgressButton;
	public Toggle SubtitlesToggle;

	public void Show() {
		this.gameObject.SetActive( true );

		// The reset needs a running game: at the title screen, where Options opens this menu too, it is not offered.
		ResetProgressButton.SetActive( !Singleton<GameUIRoot>.Instance.TitleScreenUI.gameObject.activeSelf );
		SubtitlesToggle.isOn = Singleton<SettingsManager>.Instance.ShouldShowSubtitles();
	}

	public void Hide() {
		this.gameObject.SetActive( false );
	}

	public void OnBackClicked() {
		Hide();
	}

	public void OnResetProgressClicked() {
		Singleton<GameFlowManager>.Instance.ResetMetagameProgress();
	}

	public void OnSubtitlesChanged() {
		Singleton<SettingsManager>.Instance.SetShowSubtitles( SubtitlesToggle.isOn );
	}
}
