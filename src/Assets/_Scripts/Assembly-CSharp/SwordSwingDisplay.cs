/*
 * Each frame it rotates the sword indicator by the player's horizontal cursor sum and sizes and
 * turns the strike ring from RotationForSideStrike.
 */
using UnityEngine;

public class SwordSwingDisplay : MonoBehaviour {
	public RectTransform SwordIndicatorTransform;
	public RectTransform SwordRingTransform;

	void Update() {
		var player = Singleton<CharacterTracker>.Instance.GetPlayer();
		if ( player == null ) {
			return;
		}
		float horizontalAimOffsetAmount = player.GetHorizontalCursorMovementSum();
		SwordIndicatorTransform.localEulerAngles = new Vector3( 0, 0, 90 + horizontalAimOffsetAmount );

		// The ring covers twice that angle out of 360; 45 degrees gives a fillAmount of 0.25.
		SwordRingTransform.GetComponent<UnityEngine.UI.Image>().fillAmount = player.RotationForSideStrike * 2 / 360;
		SwordRingTransform.localEulerAngles = new Vector3( 0, 0, player.RotationForSideStrike );
	}
}
