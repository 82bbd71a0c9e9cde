/*
 * Feedback prompt that appears only after the first level has been beaten. Before feedback is sent
 * the full panel shows; afterwards only the small button shows.
 */
using UnityEngine;

public class FeedbackOverlay : MonoBehaviour {
	public GameObject SmallFeedbackButton;
	public GameObject FeedbackPanel;

	public void ShowIfFirstLevelbeaten() {
		if ( Singleton<MetagameProgressManager>.Instance.HasBeatenFirstLevelOnce() ) {
			gameObject.SetActive( true );
			SmallFeedbackButton.gameObject.SetActive( Singleton<SettingsManager>.Instance.HasSentFeedback() );
			FeedbackPanel.gameObject.SetActive( !Singleton<SettingsManager>.Instance.HasSentFeedback() );
		}
		else {
			gameObject.SetActive( false );
		}
	}

	public void Hide() {
		gameObject.SetActive( false );
	}

	public void OnFeedbackButtonClicked() {
		LaunchFeedbackForm();
		// LaunchFeedbackForm has just set the sent flag, so this re-query swaps the panel for the
		// small button.
		SmallFeedbackButton.gameObject.SetActive( Singleton<SettingsManager>.Instance.HasSentFeedback() );
		FeedbackPanel.gameObject.SetActive( !Singleton<SettingsManager>.Instance.HasSentFeedback() );
	}

	public static void LaunchFeedbackForm() {
		Application.OpenURL( "https://forms.example/feedback" );
		Singleton<SettingsManager>.Instance.SetHasSentFeedback();
	}
}
