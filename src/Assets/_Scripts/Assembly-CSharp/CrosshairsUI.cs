/*
 * Shows the crosshair image only while a player exists and has the bow equipped. It rechecks on
 * start and on each PlayerWeaponChanged event.
 */
using UnityEngine;

public class CrosshairsUI : MonoBehaviour {
	void Start() {
		Singleton<GlobalEventManager>.Instance.AddEventListener( GlobalEvents.PlayerWeaponChanged, refreshVisibility );

		refreshVisibility();
	}

	/// <summary>
	/// Removes the listener so the event no longer calls into a destroyed component.
	/// </summary>
	void OnDestroy() {
		Singleton<GlobalEventManager>.Instance.RemoveEventListener( GlobalEvents.PlayerWeaponChanged, refreshVisibility );
	}

	void refreshVisibility() {
		var player = Singleton<CharacterTracker>.Instance.GetPlayer();
		if ( player != null ) {
			GetComponent<UnityEngine.UI.Image>().enabled = player.GetEquippedWeaponType() == WeaponType.Bow;
		}
		else {
			GetComponent<UnityEngine.UI.Image>().enabled = false;
		}
	}
}
