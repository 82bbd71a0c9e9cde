using UnityEngine;

/// <summary>
/// Progress that outlasts a playthrough: the furthest MetagameProgress reached. Beating any level reaches
/// FirstLevelBeaten; beating a level with a ProgressTrigger reaches that trigger. Saved through the DataRepository.
/// </summary>
public class MetagameProgressManager : Singleton<MetagameProgressManager> {

	private MetagameProgress _progress;

	public void Initialize() {
		Singleton<DataRepository>.Instance.TryLoad<MetagameProgress>("MetagameProgress", out _progress);

		Singleton<GlobalEventManager>.Instance.AddEventListener(GlobalEvents.LevelDefeated, onLevelDefeated);
	}

	public void ResetProgress() {
		_progress = MetagameProgress.None;
		save();
	}

	public bool HasBeatenFirstLevelOnce() {
		return _progress >= MetagameProgress.FirstLevelBeaten;
	}

	/// <returns>The current level's progress trigger as the name of its intro sequence, until it is reached; else null.</returns>
	public string GetLevelIntroOverrideForCurrentLevel() {
		MetagameProgress trigger = Singleton<LevelManager>.Instance.GetCurrentLevelDescription().ProgressTrigger;
		if (trigger > _progress) {
			return trigger.ToString();
		}
		return null;
	}

	private void onLevelDefeated() {
		reach(MetagameProgress.FirstLevelBeaten);
		reach(Singleton<LevelManager>.Instance.GetLastSpawnedLevelDescription().ProgressTrigger);
		save();
	}

	private void reach(MetagameProgress progress) {
		if (progress > _progress) {
			_progress = progress;
		}
	}

	private void save() {
		Singleton<DataRepository>.Instance.Save(_progress, "MetagameProgress");
	}
}
