/*
 * Draws the player's energy bar. Its width and divider marks follow the energy source's maximum,
 * the fill tracks current energy each frame, and glow effects flash over energy just spent or
 * requested when not enough is available. Start subscribes to global events and OnDestroy removes
 * the same listeners. setupUI rebuilds the layout when the player appears or maximum energy
 * changes, refreshSize scales the bar up while the bow is equipped or the jetpack is engaged, and
 * a "Not Enough Energy!" label stays visible for InsufficientLabelDuration.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnergyUI : MonoBehaviour {

	public Image FillImage;
	public RectTransform GlowFill;
	public RectTransform DividerPrefab;
	public PooledPrefab ConsumeGlowHolderPrefab;
	public RectTransform DividerContainer;
	public Text InsufficientEnergyText;
	public float ActiveScale;
	public float InactiveScale;
	public ITweenHash ScaleUpHash;
	public ITweenHash ScaleDownHash;
	public float InsufficientLabelDuration;
	/// <summary>
	/// Pixels of bar width per unit of energy; every size and position in the bar is an energy
	/// amount multiplied by this.
	/// </summary>
	public float WidthPerEnergy = 20;

	private float _timeToHideInsufficientEnergyLabel;
	/// <summary>
	/// Energy seen in the previous Update, used to detect drops. It starts at 0, so the first frame
	/// shows no glow.
	/// </summary>
	private float _lastAmount;

	// --- Unity Lifecycle --- //

	private void Start() {
		FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
		// If the player already exists, the layout is built now; otherwise the CharacterAdded
		// handler builds it once the player arrives.
		if (player != null) {
			setupUI();
		}
		Singleton<GlobalEventManager>.Instance.AddEventListener<Character>(GlobalEvents.CharacterAdded, onCharacterAdded);
		Singleton<GlobalEventManager>.Instance.AddEventListener<float>(GlobalEvents.InsufficientEnergyAttempt, onInsufficientEnergyAttempt);
		Singleton<GlobalEventManager>.Instance.AddEventListener(GlobalEvents.MaxEnergyChanged, onMaxEnergyChanged);
		Singleton<GlobalEventManager>.Instance.AddEventListener(GlobalEvents.PlayerWeaponChanged, refreshSize);
		Singleton<GlobalEventManager>.Instance.AddEventListener(GlobalEvents.PlayerJetpackEngaged, refreshSize);
		Singleton<GlobalEventManager>.Instance.AddEventListener(GlobalEvents.PlayerJetpackDisengaged, refreshSize);
		InsufficientEnergyText.gameObject.SetActive(false);
	}

	private void OnDestroy() {
		Singleton<GlobalEventManager>.Instance.RemoveEventListener<Character>(GlobalEvents.CharacterAdded, onCharacterAdded);
		Singleton<GlobalEventManager>.Instance.RemoveEventListener<float>(GlobalEvents.InsufficientEnergyAttempt, onInsufficientEnergyAttempt);
		Singleton<GlobalEventManager>.Instance.RemoveEventListener(GlobalEvents.MaxEnergyChanged, onMaxEnergyChanged);
		Singleton<GlobalEventManager>.Instance.RemoveEventListener(GlobalEvents.PlayerWeaponChanged, refreshSize);
		Singleton<GlobalEventManager>.Instance.RemoveEventListener(GlobalEvents.PlayerJetpackEngaged, refreshSize);
		Singleton<GlobalEventManager>.Instance.RemoveEventListener(GlobalEvents.PlayerJetpackDisengaged, refreshSize);
	}

	// --- Public --- //

	public void Show() {
		// Stays hidden when the debug manager's HideUI is set.
		this.gameObject.SetActive(!Singleton<DebugManager>.Instance.HideUI);
	}

	public void Hide() {
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Sets the text of the error label and makes it visible.
	/// </summary>
	public void SetErrorLabelVisible(string text) {
		InsufficientEnergyText.text = text;
		InsufficientEnergyText.gameObject.SetActive(true);
		_timeToHideInsufficientEnergyLabel = Time.time + InsufficientLabelDuration;
	}

	// --- Private --- //

	private void onMaxEnergyChanged() {
		setupUI();
	}

	private void onCharacterAdded(Character character) {
		if (character.IsPlayer) {
			setupUI();
		}
	}

	private void setupUI() {
		FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
		if (player == null) {
			return;
		}
		EnergySource energySource = player.GetEnergySource();
		// Old dividers are removed first, so rebuilding after a max-energy change does not stack
		// duplicates.
		TransformUtils.DestroyAllChildren(DividerContainer);
		this.GetComponent<RectTransform>().sizeDelta = new Vector2(WidthPerEnergy * energySource.GetMaxEnergy(), this.GetComponent<RectTransform>().sizeDelta.y);
		// Dividers sit only between units: a maximum of 5 gives FloorToInt(4) = 4 dividers at x =
		// 20, 40, 60 and 80 with the default width, and none at either end.
		int numDividers = Mathf.FloorToInt(energySource.GetMaxEnergy() - 1);
		for (int i = 0; i < numDividers; ++i) {
			RectTransform dividerRT = Instantiate<RectTransform>(DividerPrefab);
			dividerRT.SetParent(DividerContainer, false);
			dividerRT.anchoredPosition = new Vector2(WidthPerEnergy * (i + 1), 0);

		}
		FillImage.fillAmount = energySource.GetCurrentEnergy() / energySource.GetMaxEnergy();
	}

	private void Update() {
		if (InsufficientEnergyText.gameObject.activeSelf && Time.time > _timeToHideInsufficientEnergyLabel) {
			InsufficientEnergyText.gameObject.SetActive(false);
		}
		FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
		if (player == null) {
			return;
		}
		EnergySource energySource = player.GetEnergySource();
		if (energySource != null) {
			float currentEnergy = energySource.GetCurrentEnergy();
			FillImage.fillAmount = currentEnergy / energySource.GetMaxEnergy();
			// The glow width is current energy in pixels less twice the glow's left offset, which
			// trims both ends: an offset of 2 and energy of 3 give -4 + 60 = 56.
			GlowFill.sizeDelta = new Vector2(-GlowFill.anchoredPosition.x * 2 + currentEnergy * WidthPerEnergy, GlowFill.sizeDelta.y);
			// Only decreases produce a glow, placed where the bar now ends and as wide as the
			// drop: going from 5 to 3 energy gives a glow at x = 60 that is 40 wide.
			if (_lastAmount > currentEnergy) {
				showGlow(currentEnergy, _lastAmount - currentEnergy, "Consume");
			}
			_lastAmount = energySource.GetCurrentEnergy();
		}
	}

	// --- Event Handlers --- //

	private void onInsufficientEnergyAttempt(float requestedAmount) {
		// The glow starts at the bar's left edge and spans the amount that was asked for.
		showGlow(0, requestedAmount, "InsufficientAmount");
		SetErrorLabelVisible("Not Enough Energy!");
	}

	// --- Util --- //

	/// <param name="position">Position relative to the left side of the bar</param>
	/// <param name="energyAmount">Energy amount.</param>
	private void showGlow(float position, float energyAmount, string animationName) {
		RectTransform newEffect = (RectTransform)ConsumeGlowHolderPrefab.InstantiateNewObject(false);
		newEffect.SetParent(this.transform, false);
		newEffect.anchoredPosition = new Vector2(position * WidthPerEnergy, 0);
		newEffect.sizeDelta = new Vector2(energyAmount * WidthPerEnergy, newEffect.sizeDelta.y);
		// Playing on layer 0 from normalized time 0 restarts the animation even on a reused pooled
		// object, and DestroyPooledAfterWait is then started with a countdown of 1.
		newEffect.GetComponent<Animator>().Play(animationName, 0, 0);
		newEffect.GetComponent<DestroyPooledAfterWait>().StartCountdown(1);
	}

	private void refreshSize() {
		FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
		// A null player falls through to the inactive scale.
		if (player != null && (player.GetEquippedWeaponType() == WeaponType.Bow || player.IsJetpackEngaged())) {
			this.GetComponent<ITweenMover>().ScaleTo(Vector3.one * ActiveScale, ScaleUpHash);
		} else {
			this.GetComponent<ITweenMover>().ScaleTo(Vector3.one * InactiveScale, ScaleDownHash);
		}
	}

}
