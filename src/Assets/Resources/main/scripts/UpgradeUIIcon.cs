/*
 * Shows one upgrade node in the tree and keeps its look in step with UpgradeManager. Populate
 * binds the description and its parent link line, AddLine adds second-requirement lines, and every
 * UpgradeCompleted event redraws it. refreshDisplay picks one of three looks from IsUnlocked and
 * CanUnlock, colors all attached lines to match and shows a level/max counter for limited
 * upgrades. Clicks try the purchase through UpgradeManager, and hover drives the tooltip in
 * UpgradeUI.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeUIIcon : MonoBehaviour
{
    //-----------------------------------------------------------------------------
    // Inspector
    //-----------------------------------------------------------------------------
    public Image IconImage;
    public Image FrameImage;
    public Image BGImage;
    public Image SelectableFrame;
    public Text LimitedAmountText;

    public GameObject DisabledOverlay;

    public Sprite FrameUnlockedSprite;
    public Sprite FrameLockedSprite;

    public Sprite BGUnlockedSprite;
    public Sprite BGLockedSprite;
    
    public Color LineUnlockedColor;
    public Color LineDisabledColor;
    public Color LineUnlockableColor;

    private UpgradeDescription _upgradeDescription;
    /// <summary>
    /// The first entry is the line to the parent; any others come from AddLine.
    /// </summary>
    private List<Image> _lines;

    //-----------------------------------------------------------------------------
    // Public Methods -- used by external classes
    //-----------------------------------------------------------------------------
    public UpgradeDescription GetDescription()
    {
        return _upgradeDescription;
    }

    //-----------------------------------------------------------------------------
    // MonoBehaviour Functions / Event Handlers
    //-----------------------------------------------------------------------------
    private void Awake()
    {
        Singleton<GlobalEventManager>.Instance.AddEventListener<UpgradeDescription>(GlobalEvents.UpgradeCompleted, onUpgradeCompleted);
    }

    private void OnDestroy()
    {
        Singleton<GlobalEventManager>.Instance.RemoveEventListener<UpgradeDescription>(GlobalEvents.UpgradeCompleted, onUpgradeCompleted);
    }

    private void onUpgradeCompleted(UpgradeDescription upgradeCompleted)
    {
        refreshDisplay();
    }

    //-----------------------------------------------------------------------------
    // Display Methods
    //-----------------------------------------------------------------------------
    public void Populate(UpgradeDescription upgradeDescription, Image line)
    {
        _upgradeDescription = upgradeDescription;
        _lines = new List<Image>();
        _lines.Add(line);
        refreshDisplay();
    }

    public void AddLine(Image line)
    {
        _lines.Add(line);
        refreshDisplay();
    }

    private void refreshDisplay()
    {
        IconImage.sprite = _upgradeDescription.Icon;

        // A counter such as "1/3" shows only when MaxRepetitions is positive.
        if (_upgradeDescription.MaxRepetitions > 0)
        {
            LimitedAmountText.gameObject.SetActive(true);
            LimitedAmountText.text = Singleton<UpgradeManager>.Instance.GetPlayerUpgradeLevel(_upgradeDescription.UpgradeType) +
                                    "/" + _upgradeDescription.MaxRepetitions;
        }
        else
        {
            LimitedAmountText.gameObject.SetActive(false);
        }

        bool upgradeableNow = Singleton<UpgradeManager>.Instance.CanUnlock(_upgradeDescription);

        // Owned and not buyable again gives the unlocked look. A repeatable upgrade that can still
        // be bought falls through to the locked frame with the selectable highlight. Anything not
        // buyable now gets the disabled overlay.
        if (Singleton<UpgradeManager>.Instance.IsUnlocked(_upgradeDescription) &&
            !upgradeableNow)
        {
            //already unlocked
            FrameImage.sprite = FrameUnlockedSprite;
            BGImage.sprite = BGUnlockedSprite;
            DisabledOverlay.SetActive(false);
            SelectableFrame.gameObject.SetActive(false);
            setLineColor(LineUnlockedColor);
        }
        else //locked
        {
            FrameImage.sprite = FrameLockedSprite;
            BGImage.sprite = BGLockedSprite;

            if (!upgradeableNow)
            {
                DisabledOverlay.SetActive(true);
                SelectableFrame.gameObject.SetActive(false);
                setLineColor(LineDisabledColor);
            }
            else
            {
                DisabledOverlay.SetActive(false);
                SelectableFrame.gameObject.SetActive(true);
                setLineColor(LineUnlockableColor);
            }
        }
    }

    private void setLineColor(Color color)
    {
        for (int i = 0; i < _lines.Count; ++i)
        {
            _lines[i].color = color;
        }
    }

    //-----------------------------------------------------------------------------
    // UI Event Handlers
    //-----------------------------------------------------------------------------
    public void OnButtonClicked()
    {
        bool success = Singleton<UpgradeManager>.Instance.TryUpgradeAbility(_upgradeDescription);

        if (success)
        {
            Singleton<GameUIRoot>.Instance.UpgradeUI.CreateUpgradedVFX(GetComponent<RectTransform>().anchoredPosition);
            // Re-shows the tooltip so its upgrade hint follows the new CanUnlock result.
            OnPointerEnter();
        }
    }

    public void OnPointerEnter()
    {
        Singleton<GameUIRoot>.Instance.UpgradeUI.OnMouseOverIcon(this);
        // The hovered icon grows by a tenth; OnPointerExit restores full size.
        transform.localScale = 1.1f * Vector3.one;
    }

    public void OnPointerExit()
    {
        Singleton<GameUIRoot>.Instance.UpgradeUI.OnMouseOutIcon();
        transform.localScale = Vector3.one;
    }
}
