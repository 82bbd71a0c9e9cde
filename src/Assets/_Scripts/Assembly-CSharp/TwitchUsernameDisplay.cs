/*
 * Renders a user name in rich-text color tags and keeps it listed on one vote display at a time.
 */
using UnityEngine;
using UnityEngine.UI;

public class TwitchUsernameDisplay : MonoBehaviour {
	TwitchEnemyVoteDisplay _voteDisplay;

	public void Populate( string userName, string userNameColor ) {
		var textComponent = GetComponent<Text>();
		textComponent.text = "<color=" + userNameColor + ">" + userName + "</color>";
	}

	public void AssignToDisplay( TwitchEnemyVoteDisplay display ) {
		// Leaving the previous display first keeps the name from appearing on two displays.
		if ( _voteDisplay != null ) {
			_voteDisplay.UnassignUsername( this );
		}

		_voteDisplay = display;
		_voteDisplay.AddUsername( this );
	}
}
