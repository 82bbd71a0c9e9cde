/*
 * Central hub holding references to the in-game panels. Start hides them and sets the cursor, and
 * Update routes the Escape key by precedence. RefreshCursorEnabled shows the cursor while any
 * listed panel is open or the lock flag is set, and panels call back into it after opening or
 * closing.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameUIRoot : Singleton<GameUIRoot> {
	public WinLoseDialog WinLoseDialog;
	public UpgradeUI UpgradeUI;
	public DebugMenu DebugMenu;
	public SettingsMenu SettingsMenu;
	public EscMenu EscMenu;
	public GameObject YouWinMessage;
	public EnergyUI EnergyUI;
	public CloneUI CloneUI;
	public FeedbackOverlay FeedbackOverlay;

	public TutorialOverlay TutorialOverlay;
	public TutorialOverlay TutorialOverlayBow;
	public TutorialOverlay TutorialOverlayJetpack;
	public TutorialOverlay TutorialOverlayKick;
	public EndlessResultScreen EndlessResultScreen;
	public ErrorWindow ErrorWindow;
	public DifficultyShiftUI DifficultyShiftUI;
	public SaveDataResetDialog SaveDataResetDialog;

	public TwitchModeSidebar TwitchModeSidebar;
	public TwitchEnemyVoteUI TwitchEnemyVoteUI;
	public TwitchBetWinUI TwitchBetWinUI;
	public TwitchBetPoolDisplay TwitchKillerBetPoolDisplay;
	public TwitchCloneCreatedUI TwitchCloneCreatedUI;

	public GhostWinUI GhostWinUI;
	public TitleScreenUI TitleScreenUI;

	/// <summary>
	/// When true, Escape still closes open panels but does not open the pause menu.
	/// </summary>
	bool _isEscMenuDisabled;

	/// <summary>
	/// Forces the cursor on regardless of which panels are open; it is set through
	/// SetCursorEnabledLockedOn.
	/// </summary>
	bool _isCursorEnabledLockedOn;

	void Start () {
		WinLoseDialog.Hide();
		UpgradeUI.Hide();
		DebugMenu.gameObject.SetActive( false );
		SettingsMenu.Hide();
		EscMenu.Hide();
		YouWinMessage.gameObject.SetActive( false );
		GhostWinUI.Hide();

		TutorialOverlay.Hide();
		TutorialOverlayBow.Hide();
		TutorialOverlayJetpack.Hide();
		TutorialOverlayKick.Hide();
	
		EndlessResultScreen.Hide();
		ErrorWindow.Hide();
		DifficultyShiftUI.Hide();
		TwitchModeSidebar.Hide();
		TwitchEnemyVoteUI.Hide();
		TwitchBetWinUI.Hide();
		TwitchKillerBetPoolDisplay.Hide();
		TwitchCloneCreatedUI.Hide();

		// TitleScreenUI is not hidden here, so if it is active the cursor stays enabled.
		RefreshCursorEnabled();
	}
	
	void Update () {
		// After a crash Escape does nothing, so it cannot open or close panels over the error
		// window.
		if ( Singleton<ErrorManager>.Instance.HasCrashed() ) {
			return;
		}

		if ( Input.GetKeyDown( KeyCode.Escape ) ) {
			if ( !TitleScreenUI.gameObject.activeSelf ) {
				// Outside the title screen, Escape closes the first open panel in this order:
				// result screen, upgrades, settings, pause menu. Only when none is open does it
				// open the pause menu.
				if ( EndlessResultScreen.IsShowing() ) {
					EndlessResultScreen.OnMainMenuClicked();
				}
				else if ( UpgradeUI.gameObject.activeSelf ) {
					UpgradeUI.Hide();
				}
				else if ( SettingsMenu.gameObject.activeSelf ) {
					SettingsMenu.Hide();
				}
				else if ( EscMenu.gameObject.activeSelf ) {
					EscMenu.Hide();
				}
				else if ( !_isEscMenuDisabled ) {
					EscMenu.Show();
				}

				RefreshCursorEnabled();
			}
			else {
				// On the title screen Escape only toggles the settings menu.
				if ( SettingsMenu.gameObject.activeSelf ) {
					SettingsMenu.Hide();
				}
				else {
					SettingsMenu.Show();
				}
			}
		}	
	}

	public void SetEscMenuDisabled( bool value ) {
		_isEscMenuDisabled = value;
	}

	public void RefreshCursorEnabled() {
		// The continue panel uses activeInHierarchy, so it counts only while its parents are also
		// active. The sidebar, bet and clone displays are not checked, so they never turn the
		// cursor on.
		Singleton<InputManager>.Instance.SetCursorEnabled( 
			_isCursorEnabledLockedOn ||
			EscMenu.gameObject.activeSelf || 
			SettingsMenu.gameObject.activeSelf ||
			DebugMenu.gameObject.activeSelf || 
			WinLoseDialog.gameObject.activeSelf || 
			UpgradeUI.gameObject.activeSelf || 
			GhostWinUI.ContinuePanel.activeInHierarchy ||
			TitleScreenUI.gameObject.activeSelf ||
			TutorialOverlay.gameObject.activeSelf || 
			TutorialOverlayKick.gameObject.activeSelf ||
			TutorialOverlayJetpack.gameObject.activeSelf ||
			TutorialOverlayBow.gameObject.activeSelf ||
			EndlessResultScreen.IsShowing() ||
			ErrorWindow.gameObject.activeSelf ||
			TwitchEnemyVoteUI.gameObject.activeSelf
		);
	}

	public void ShowYouWinMessage() {
		YouWinMessage.gameObject.SetActive( true );
	}

	public void SetCursorEnabledLockedOn( bool value ) {
		_isCursorEnabledLockedOn = value;
		RefreshCursorEnabled();
	}
}
