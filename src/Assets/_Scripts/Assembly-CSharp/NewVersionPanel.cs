/*
 * Shows a notice when VersionNumberManager finds a newer remote version. ShowIfNewerVersion
 * subscribes once to RemoteVersionLoaded and then starts the load. The callback fills the two
 * version labels and picks the major or minor body text.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewVersionPanel : MonoBehaviour {
	public Text LocalVersionLabel;
	public Text RemoteVersionLabel;
	public Text NewVersionBody;

	public string MajorVersionText;
	public string MinorVersionText;

	public void Hide() {
		gameObject.SetActive( false );
	}

	public void ShowIfNewerVersion() {
		// The listener is added before the load starts so a completion dispatched during
		// LoadRemoteVersion is not missed.
		Singleton<GlobalEventManager>.Instance.AddEventListenerOnce( GlobalEvents.RemoteVersionLoaded, onRemoteVersionLoaded );
		Singleton<VersionNumberManager>.Instance.LoadRemoteVersion();
	}

	void onRemoteVersionLoaded() {
		if ( Singleton<VersionNumberManager>.Instance.HasNewerMajorVersion() || Singleton<VersionNumberManager>.Instance.HasNewerMinorVersion() ) {
			gameObject.SetActive( true );
			LocalVersionLabel.text = Singleton<VersionNumberManager>.Instance.GetVersionString();
			RemoteVersionLabel.text = Singleton<VersionNumberManager>.Instance.GetRemoteVersion();
			// A major change takes precedence; "|||" in the inspector text becomes a line break.
			if ( Singleton<VersionNumberManager>.Instance.HasNewerMajorVersion() ) {
				NewVersionBody.text = MajorVersionText.Replace( "|||", System.Environment.NewLine );
			}
			else {
				NewVersionBody.text = MinorVersionText.Replace( "|||", System.Environment.NewLine );
			}
		}
	}

	public void OnDownloadButtonClicked() {
		Application.OpenURL( "https://downloads.example/game" );
	}

	public void OnBlogVersionClicked() {
		Application.OpenURL( "http://game.example/blog/" );
	}
}
