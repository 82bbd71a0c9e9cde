/*
 * Result dialog. A win shows the win title and colors with the restart button hidden; a loss shows
 * the lose title and colors with the button visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class WinLoseDialog : MonoBehaviour {
	public Color WinTextColor;
	public Color WinBGColor;
	public Color LoseTextColor;
	public Color LoseBGColor;

	public Text TitleLabel;
	public Image BG;
	public Button Button;

	public void Hide() {
		this.gameObject.SetActive( false );
	}

	public void ShowWin() {
		this.gameObject.SetActive( true );
		TitleLabel.text = "YOU WIN! :D";
		TitleLabel.color = WinTextColor;
		BG.color = WinBGColor;
		Button.gameObject.SetActive( false );
	}

	public void ShowLoss() {
		this.gameObject.SetActive( true );
		TitleLabel.text = "YOU LOSE!";
		TitleLabel.color = LoseTextColor;
		BG.color = LoseBGColor;
		Button.gameObject.SetActive( true );
	}

	public void OnRestartButtonClicked() {
		// Restarting hides the dialog, then has GameFlowManager reset the game and spawn the human
		// player.
		Hide();
		Singleton<GameFlowManager>.Instance.ResetGameAndSpawnHuman();
	}
}
