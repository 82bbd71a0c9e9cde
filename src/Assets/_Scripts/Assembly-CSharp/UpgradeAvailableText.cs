/*
 * Shows "Upgrades: N" while skill points are available outside combat. It refreshes when points
 * change or the lift arrives, and hides when the lift starts up.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeAvailableText : MonoBehaviour {
	public Text Label;

	void Start() {
		Singleton<GlobalEventManager>.Instance.AddEventListener( GlobalEvents.AvailableSkillPointsChanged, RefreshDisplay );
		// Hiding deactivates the object but keeps these listeners, which are removed only in
		// OnDestroy, so a later event can show it again.
		Singleton<GlobalEventManager>.Instance.AddEventListener( GlobalEvents.ArenaLiftStartedUp, Hide );
		Singleton<GlobalEventManager>.Instance.AddEventListener( GlobalEvents.ArenaLiftArrived, RefreshDisplay );

		RefreshDisplay();
	}

	void OnDestroy() {
		Singleton<GlobalEventManager>.Instance.RemoveEventListener( GlobalEvents.AvailableSkillPointsChanged, RefreshDisplay );
		Singleton<GlobalEventManager>.Instance.RemoveEventListener( GlobalEvents.ArenaLiftStartedUp, Hide );
		Singleton<GlobalEventManager>.Instance.RemoveEventListener( GlobalEvents.ArenaLiftArrived, RefreshDisplay );
	}

	public void Show() {
		this.gameObject.SetActive( true );
	}

	public void Hide() {
		this.gameObject.SetActive( false );
	}

	void RefreshDisplay() {
		int availableSkillPoints = Singleton<UpgradeManager>.Instance.GetAvailableSkillPoints();
		// Zero points or active combat hide it; 3 points out of combat shows "Upgrades: 3".
		if ( availableSkillPoints == 0 || Singleton<GameFlowManager>.Instance.IsInCombat() ) {
			Hide();
		}
		else {
			Show();
			Label.text = "Upgrades: " + availableSkillPoints;
		}
	}
}
