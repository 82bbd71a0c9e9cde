/*
 * Plays a banner once each time EndlessModeManager's difficulty tier changes. It sets the tier's
 * sprite and glow color, restarts the intro animation, stops any current speech and queues a horn
 * plus a tier-specific voice line.
 */
using UnityEngine;
using UnityEngine.UI;

public class DifficultyShiftUI : MonoBehaviour {
	public Image DifficultyImage;
	public Image BgGlow;
	public float SoundDelay;

	DifficultyTier _lastTierShown;

	public void Hide() {
		this.gameObject.SetActive( false );
	}

	public void Reset() {
		// Setting None lets the next ShowDifficultyShift display a tier even if it equals the last
		// one.
		_lastTierShown = DifficultyTier.None;
		Hide();
	}

	public void ShowDifficultyShift() {
		var description = Singleton<EndlessModeManager>.Instance.GetCurrentDifficultyDescription();
		if ( _lastTierShown == description.Tier ) {
			return;
		}
		_lastTierShown = description.Tier;

		this.gameObject.SetActive( true );
		GetComponent<Animator>().Play( "Intro", 0, 0f );
		DifficultyImage.sprite = description.LabelSprite;
		BgGlow.color = description.TextColor;

		Singleton<SpeechAudioManager>.Instance.StopCurrentSequence();
		Singleton<AudioManager>.Instance.PlayClipGlobal( Singleton<AudioLibrary>.Instance.DifficultyShiftHorn, SoundDelay );
		// The voice starts one second after the horn; a tier named X plays sequence "DifficultyX".
		Singleton<SpeechAudioManager>.Instance.PlaySequence( "Difficulty" + description.Tier.ToString(), true, SoundDelay + 1f );
	}

	public void OnAnimationFinished() {
		Hide();
	}

}
