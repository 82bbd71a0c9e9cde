/*
 * Keeps every setting as a named flag in one dictionary. Initialize fills it from the "Settings"
 * key of the DataRepository, or starts it empty when nothing can be loaded. Initialize must run
 * before any other method, because the dictionary stays null until then. Each getter supplies its
 * own default for a name that was never stored, so an empty dictionary reads as subtitles on and
 * nothing seen or sent. Each setter stores its flag and rewrites the whole dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's settings: tutorials seen, subtitles and sent feedback. Saved through the DataRepository on each change.
/// </summary>
public class SettingsManager : Singleton<SettingsManager> {

	private Dictionary<string, bool> _settings;

	public void Initialize() {
		if (!Singleton<DataRepository>.Instance.TryLoad<Dictionary<string, bool>>("Settings", out _settings)) {
			_settings = new Dictionary<string, bool>();
		}
	}

	/// <summary>
	/// Saving the empty dictionary brings back every getter's default; for example,
	/// ShouldShowSubtitles returns true again.
	/// </summary>
	public void ResetData() {
		_settings = new Dictionary<string, bool>();
		save();
	}

	public bool ShouldShowSubtitles() {
		return getSetting("ShowSubtitles", true);
	}

	public void SetShowSubtitles(bool value) {
		setSetting("ShowSubtitles", value);
	}

	public bool HasSeenTutorialOverlay() {
		return getSetting("HasSeenTutorialOverlay", false);
	}

	public void MarkTutorialOverlaySeen() {
		setSetting("HasSeenTutorialOverlay");
	}

	public bool HasSeenTutorialOverlayBow() {
		return getSetting("HasSeenTutorialOverlayBow", false);
	}

	public void MarkTutorialOverlayBowSeen() {
		setSetting("HasSeenTutorialOverlayBow");
	}

	public bool HasSeenJetpackTutorial() {
		return getSetting("HasSeenTutorialOverlayJetpack", false);
	}

	public void MarkTutorialOverlayJetpackSeen() {
		setSetting("HasSeenTutorialOverlayJetpack");
	}

	public bool HasSeenKickTutorial() {
		return getSetting("HasSeenTutorialOverlayKick", false);
	}

	public void MarkTutorialOverlayKickSeen() {
		setSetting("HasSeenTutorialOverlayKick");
	}

	public bool HasSentFeedback() {
		return getSetting("HasSentFeedback", false);
	}

	public void SetHasSentFeedback() {
		setSetting("HasSentFeedback");
	}

	private bool getSetting(string name, bool defaultValue) {
		bool value;
		return _settings.TryGetValue(name, out value) ? value : defaultValue;
	}

	private void setSetting(string name, bool value = true) {
		_settings[name] = value;
		save();
	}

	private void save() {
		Singleton<DataRepository>.Instance.Save(_settings, "Settings");
	}
}
