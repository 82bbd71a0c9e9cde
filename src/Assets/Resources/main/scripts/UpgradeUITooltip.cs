/*
 * One tooltip placed at a fixed offset from the hovered icon, with a title, a description and an
 * upgrade hint shown only when CanUnlock is true. Hiding can be immediate or deferred:
 * HideWithDelay sets a deadline that Update checks each frame, and a new Show cancels it, so
 * moving between icons keeps it visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeUITooltip : MonoBehaviour
{
    //-----------------------------------------------------------------------------
    // Inspector
    //-----------------------------------------------------------------------------
    public Text TitleLabel;
    public Text DescriptionLabel;

    public Vector2 AnchoredOffset;
    public float DelayBeforeHide;

    public GameObject UpgradeInstruction;

    private RectTransform _rectTransform;
    /// <summary>
    /// Negative means no hide is pending; Update acts only on a positive deadline.
    /// </summary>
    private float _timeToHide = -1f;

    //-----------------------------------------------------------------------------
    // MonoBehaviour Functions / Event Handlers
    //-----------------------------------------------------------------------------
    private void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
    }

    //-----------------------------------------------------------------------------
    // Public Methods
    //-----------------------------------------------------------------------------
    public void Show(UpgradeUIIcon upgradeUIIcon)
    {
        Show(upgradeUIIcon.GetComponent<RectTransform>(), upgradeUIIcon.GetDescription().UpgradeName, upgradeUIIcon.GetDescription().Description, Singleton<UpgradeManager>.Instance.CanUnlock(upgradeUIIcon.GetDescription()));
    }

    public void Show(RectTransform iconTransform, string title, string description, bool canUpgrade)
    {
        gameObject.SetActive(true);
        _timeToHide = -1f;
        _rectTransform.anchoredPosition = iconTransform.anchoredPosition + AnchoredOffset;
        TitleLabel.text = title;
        DescriptionLabel.text = description;
        UpgradeInstruction.SetActive(canUpgrade);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void HideWithDelay()
    {
        // With DelayBeforeHide 0.5 at Time.time 10, it hides once time passes 10.5, unless Show
        // runs first.
        _timeToHide = Time.time + DelayBeforeHide;
    }

    //-----------------------------------------------------------------------------
    // Private Methods
    //-----------------------------------------------------------------------------
    private void Update()
    {
        if (_timeToHide > 0f &&
            Time.time > _timeToHide)
        {
            Hide();
            _timeToHide = -1f;
        }
    }
}
