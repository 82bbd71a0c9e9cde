/*
 * Builds and shows the radial upgrade tree. Root upgrades sit evenly on a ring, and each child
 * fans out from its parent, with line images linking icons to their first requirement and, in a
 * second pass, to any second requirement. Show rebuilds every icon from UpgradeManager each time.
 * Hide removes leftover effects and dispatches UpgradeUIClosed, which the upgrade station uses to
 * release the player. Icon hover and clicks come back here to drive the shared tooltip and the
 * purchase effect.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeUI : MonoBehaviour
{
    //-----------------------------------------------------------------------------
    // Inspector
    //-----------------------------------------------------------------------------
    public UpgradeUIIcon IconPrefab;
    public RectTransform IconLinePrefab;

    public RectTransform IconContainer;
    public UpgradeUITooltip UpgradeTooltip;
    public RectTransform UpgradeVFX;
    public Text AvailableUpgradesLabel;
    public Animator AvailableBoxAnimator;

    public float UpgradeLevelRadius;
    public float ChildAngle;
    public float RotationOffset;

    /// <summary>
    /// Icons of the current build in creation order; refilled by PopulateIcons and searched for
    /// second-requirement lines.
    /// </summary>
    private List<UpgradeUIIcon> _icons = new List<UpgradeUIIcon>();

    //-----------------------------------------------------------------------------
    // MonoBehaviour Functions / Event Handlers
    //-----------------------------------------------------------------------------
    private void Start()
    {
        Singleton<GlobalEventManager>.Instance.AddEventListener(GlobalEvents.AvailableSkillPointsChanged, refreshSkillPointsLabel);
    }

    //-----------------------------------------------------------------------------
    // Public Methods
    //-----------------------------------------------------------------------------
    public void Show()
    {
        gameObject.SetActive(true);
        UpgradeTooltip.Hide();
        PopulateIcons();
        refreshSkillPointsLabel();
        // The box animation state depends on whether any point is available at opening.
        AvailableBoxAnimator.Play(Singleton<UpgradeManager>.Instance.GetAvailableSkillPoints() > 0 ? "Positive" : "Zero");
    }

    public void Hide()
    {
        // Only children carrying DestroyAfterWait are removed before the UI is deactivated.
        DestroyAfterWait[] removeChildren = transform.GetComponentsInChildren<DestroyAfterWait>();
        for (int i = 0; i < removeChildren.Length; ++i)
        {
            Destroy(removeChildren[i].gameObject);
        }

        gameObject.SetActive(false);
        Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();
        // UpgradeStation listens for this to release the player or start its robot animation.
        Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.UpgradeUIClosed);
    }

    public float GetScreenFractionVisible()
    {
        // Divides a fixed 300 by the root canvas width, e.g. 0.25 for a width of 1200.
        return 300f / Singleton<GameUIRoot>.Instance.GetComponent<RectTransform>().rect.width;
    }

    public bool IsVisible()
    {
        return gameObject.activeSelf;
    }

    private void PopulateIcons()
    {
        _icons.Clear();
        TransformUtils.DestroyAllChildren(IconContainer);

        List<UpgradeDescription> rootUpgrades = Singleton<UpgradeManager>.Instance.GetVisibleUpgradesWithRequirement(null);
        // Roots share the full circle, e.g. 4 roots are π/2 apart. With no roots the float
        // division gives infinity, but no icon is then placed, so the value is never used.
        float angleIncrement = Mathf.PI * 2f / rootUpgrades.Count;

        //create a ring of icons
        CreateChildIcons(null, Vector2.zero, RotationOffset * Mathf.Deg2Rad, angleIncrement, 0);

        //fix lines between children that depend on a second requirement
        for (int i = 0; i < _icons.Count; ++i)
        {
            UpgradeDescription thisDescription = _icons[i].GetDescription();

            if (thisDescription.Requirement2 != null)
            {
                UpgradeUIIcon req2Icon = getIconWithDescription(thisDescription.Requirement2);

                // Skipped when the second requirement has no icon, e.g. because it is hidden. The
                // line starts at this icon, is turned by the atan2 angle toward the other icon and
                // stretched to their distance. It is then given to this icon so it recolors with
                // its state.
                if (req2Icon != null)
                {
                    RectTransform newLine = Instantiate(IconLinePrefab);
                    newLine.SetParent(IconContainer, false);
                    // First in draw order, so icons render over the line.
                    newLine.SetAsFirstSibling();

                    Vector2 sourcePosition = _icons[i].GetComponent<RectTransform>().anchoredPosition;
                    Vector2 sourceToDest = req2Icon.GetComponent<RectTransform>().anchoredPosition - sourcePosition;
                    float newLineAngle = Mathf.Atan2(sourceToDest.y, sourceToDest.x) * Mathf.Rad2Deg;

                    newLine.anchoredPosition = sourcePosition;
                    newLine.localEulerAngles = new Vector3(0f, 0f, newLineAngle);

                    newLine.sizeDelta = new Vector2(sourceToDest.magnitude, newLine.sizeDelta.y);
                    _icons[i].AddLine(newLine.GetComponent<Image>());
                }
            }
        }
    }

    /// <summary>
    /// Returns the first icon showing that exact description, or null.
    /// </summary>
    private UpgradeUIIcon getIconWithDescription(UpgradeDescription description)
    {
        for (int i = 0; i < _icons.Count; ++i)
        {
            if (_icons[i].GetDescription() == description)
            {
                return _icons[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Recursively places the visible children of root at UpgradeLevelRadius from rootPosition. The
    /// first level is spaced by angleIncrement and deeper levels by ChildAngle, and each fan is
    /// centered on the parent's angle. For 3 children, ChildAngle 30° and parent angle 90°, they
    /// land at 60°, 90° and 120°. Each link line starts at the parent with length
    /// UpgradeLevelRadius, so it ends at the child.
    /// </summary>
    private void CreateChildIcons(UpgradeDescription root, Vector2 rootPosition, float parentAngle, float angleIncrement, int recursionLevel)
    {
        List<UpgradeDescription> children = Singleton<UpgradeManager>.Instance.GetVisibleUpgradesWithRequirement(root);

        float angleToUse = angleIncrement;

        if (recursionLevel > 0)
        {
            angleToUse = ChildAngle * Mathf.Deg2Rad;
        }

        float rotatedTotal = (children.Count - 1) * angleToUse;

        for (int i = 0; i < children.Count; ++i)
        {
            float childAngle = parentAngle - (rotatedTotal * 0.5f) + (angleToUse * i);

            //connect to parent
            RectTransform line = Instantiate(IconLinePrefab);
            line.SetParent(IconContainer, false);
            line.SetAsFirstSibling();

            line.anchoredPosition = rootPosition;
            line.localEulerAngles = new Vector3(0f, 0f, childAngle * Mathf.Rad2Deg);
            line.sizeDelta = new Vector2(UpgradeLevelRadius, line.sizeDelta.y);

            //add child icon
            UpgradeUIIcon icon = Instantiate(IconPrefab);
            icon.transform.SetParent(IconContainer, false);

            Vector2 childPosition = rootPosition + UpgradeLevelRadius * new Vector2(Mathf.Cos(childAngle), Mathf.Sin(childAngle));
            icon.GetComponent<RectTransform>().anchoredPosition = childPosition;
            icon.Populate(children[i], line.GetComponent<Image>());
            _icons.Add(icon);

            //do recursively
            CreateChildIcons(children[i], childPosition, childAngle, angleIncrement, recursionLevel + 1);
        }
    }

    //-----------------------------------------------------------------------------
    // UI Event Handlers
    //-----------------------------------------------------------------------------
    public void OnConfirmButtonClicked()
    {
        Hide();
    }

    public void OnCancelButtonClicked()
    {
        Hide();
    }

    public void OnMouseOverIcon(UpgradeUIIcon upgradeUIIcon)
    {
        UpgradeTooltip.Show(upgradeUIIcon);
    }

    public void OnMouseOutIcon()
    {
        UpgradeTooltip.HideWithDelay();
    }

    public void CreateUpgradedVFX(Vector2 anchoredPosition)
    {
        // Placed under this UI, first in draw order, at the bought icon's anchored position.
        RectTransform effect = Instantiate(UpgradeVFX);
        effect.SetParent(transform, false);
        effect.SetAsFirstSibling();
        effect.anchoredPosition = anchoredPosition;
    }

    //-----------------------------------------------------------------------------
    // Private Methods
    //-----------------------------------------------------------------------------
    private void refreshSkillPointsLabel()
    {
        // Also runs on every AvailableSkillPointsChanged event.
        AvailableUpgradesLabel.text = Singleton<UpgradeManager>.Instance.GetAvailableSkillPoints().ToString();
    }
}
