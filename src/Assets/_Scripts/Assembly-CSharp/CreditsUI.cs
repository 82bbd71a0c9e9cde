/*
 * Shows and hides the credits panel. Three buttons open external pages through
 * Application.OpenURL, and exit only hides the panel.
 */
using UnityEngine;

public class CreditsUI : MonoBehaviour {
	public void Hide() {
		this.gameObject.SetActive( false );
	}

	public void Show() {
		this.gameObject.SetActive( true );
	}

	public void OnFacebookButtonClicked() {
		Application.OpenURL( "http://www.facebook.com/examplestudio" );
	}

	public void OnTwitterButtonClicked() {
		Application.OpenURL( "http://www.twitter.com/examplestudio" );
	}

	public void OnWebsiteButtonClicked() {
		Application.OpenURL( "http://www.studio.example" );
	}

	public void OnExitButtonClicked() {
		Hide();
	}

}
