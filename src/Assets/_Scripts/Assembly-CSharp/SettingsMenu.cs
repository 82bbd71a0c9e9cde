using UnityEngine;

public class SettingsMenu : MonoBehaviour {
	public void Show() {
		this.gameObject.SetActive( true );
	}

	public void Hide() {
		this.gameObject.SetActive( false );
	}

	public void OnBackClicked() {
		Hide();
	}
}
