/*
 * Shows the endless-mode result after a delay. Show marks the screen as showing at once, but the
 * DelegateScheduler only runs showResult, which activates and fills the labels, after waitTime.
 * IsShowing is therefore already true during the wait.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EndlessResultScreen : MonoBehaviour {
	public Text NameLabel;
	public Text LevelReachedLabel;
	public Text HighScoresLabel;
	public int NumHighScoresShown = 10;

	bool _isShowing;

	public void Show( HighScoreData data, float waitTime ) {
		_isShowing = true;
		Singleton<DelegateScheduler>.Instance.Schedule( delegate { showResult( data ); }, waitTime );
	}

	public void Hide() {
		_isShowing = false;
		this.gameObject.SetActive( false );
	}

	public bool IsShowing() {
		return _isShowing;
	}

	public void OnMainMenuClicked() {
		Application.LoadLevel( "Gameplay" );
	}

	void showResult( HighScoreData data ) {
		this.gameObject.SetActive( true );
		NameLabel.text = data.HumanFacts.GetFullName();
		LevelReachedLabel.text = "Level reached: " + data.LevelReached;

		List<HighScoreData> highScores = Singleton<GameDataManager>.Instance.GetHighScores();
		HighScoresLabel.text = string.Empty;
		// Lists at most NumHighScoresShown entries, numbered from 1, e.g. "1. Name - Level 7".
		for ( int i = 0; i < highScores.Count && i < NumHighScoresShown; ++i ) {
			HighScoresLabel.text += ( i + 1 ) + ". " + highScores[i].HumanFacts.GetFullName() + " - Level " + highScores[i].LevelReached + "\n";
		}

		Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();
	}
}
