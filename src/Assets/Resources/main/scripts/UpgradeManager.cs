/*
 * Decides whether the player may buy an upgrade and records the purchase, while skill points and
 * owned levels live in GameDataManager, which every read and write here goes through.
 * TryUpgradeAbility is the purchase path: it checks CanUnlock, writes the new level, spends one
 * point and then dispatches UpgradeCompleted. CanUnlock and IsUnlocked compare a description's
 * level with the stored level for its type. GetVisibleUpgradesWithRequirement returns the children
 * of a tree node. The only local state is a flag that blocks purchases while the UI is about to
 * close.
 */
using System.Collections.Generic;
using UnityEngine;

public class UpgradeManager : Singleton<UpgradeManager>
{
    //-----------------------------------------------------------------------------
    // Inspector
    //-----------------------------------------------------------------------------
    //all defined in inspector
    public List<UpgradeDescription> UpgradeDescriptions;
    public List<UpgradeTypeAndLevel> PlayerStartUpgrades;
    public float CloseUIDelay;
    public int SkillPointsPerLevel = 1;

    /// <summary>
    /// Set while the UI waits to close after the last point or a Clone purchase, so clicks in that
    /// delay buy nothing; hideUI clears it.
    /// </summary>
    private bool _areUpgradeButtonsDisabled;

    //-----------------------------------------------------------------------------
    // Public Methods
    //-----------------------------------------------------------------------------
    public Dictionary<UpgradeType, int> GetPlayerUpgradeDictionary()
    {
        return Singleton<GameDataManager>.Instance.GetPlayerUpgradeDictionary();
    }

    public void SetUpgradeButtonsDisabled(bool disabled)
    {
        _areUpgradeButtonsDisabled = disabled;
    }

    public void ResetPlayerUpgrades()
    {
        SetAvailableSkillPoints(0);
        Singleton<GameDataManager>.Instance.ResetPlayerUpgrades();
    }

    /// <summary>
    /// Builds a fresh map from PlayerStartUpgrades; when a type is listed twice, the later entry's
    /// level wins.
    /// </summary>
    public Dictionary<UpgradeType, int> CreateDefaultPlayerUpgrades()
    {
        Dictionary<UpgradeType, int> data = new Dictionary<UpgradeType, int>();

        for (int i = 0; i < PlayerStartUpgrades.Count; ++i)
        {
            data[PlayerStartUpgrades[i].UpgradeType] = PlayerStartUpgrades[i].Level;
        }

        return data;
    }

    public void IncreaseSkillPoints()
    {
        SetAvailableSkillPoints(GetAvailableSkillPoints() + SkillPointsPerLevel);
    }

    public void DeductSkillPoints(int numSkillPoints)
    {
        SetAvailableSkillPoints(GetAvailableSkillPoints() - numSkillPoints);
    }

    public void SetAvailableSkillPoints(int value)
    {
        Singleton<GameDataManager>.Instance.SetAvailableSkillPoints(value);
    }

    public int GetAvailableSkillPoints()
    {
        return Singleton<GameDataManager>.Instance.GetAvailableSkillPoints(); 
    }

    public bool TryUpgradeAbility(UpgradeDescription upgradeDescription)
    {
        if (!_areUpgradeButtonsDisabled &&
            GetAvailableSkillPoints() > 0 &&
            CanUnlock(upgradeDescription))
        {
            // A non-repeatable upgrade stores the description's own level, so buying level 2 of a
            // type stores 2. A repeatable one adds 1 to whatever is stored, so 2 becomes 3.
            if (!upgradeDescription.IsRepeatable)
            {
                Singleton<GameDataManager>.Instance.SetUpgradeLevel(upgradeDescription.UpgradeType, upgradeDescription.Level);
            }
            else
            {
                int currentLevel = GetPlayerUpgradeLevel(upgradeDescription.UpgradeType);
                Singleton<GameDataManager>.Instance.SetUpgradeLevel(upgradeDescription.UpgradeType, currentLevel + 1);
            }

            // The point is spent after the level write, and UpgradeCompleted is dispatched last,
            // so icon refreshes and the station see the new level and point count.
            SetAvailableSkillPoints(GetAvailableSkillPoints() - 1);
            upgradeDescription.OnUpgradeCredited();
            Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.UpgradeButtonClicked);

            // After the last point is spent, or after any Clone purchase, buying is blocked and
            // the UI hides after CloseUIDelay seconds.
            if (GetAvailableSkillPoints() == 0 ||
                upgradeDescription.UpgradeType == UpgradeType.Clone) // Clone upgrade is always a disable upgrade
            {
                Singleton<UpgradeManager>.Instance.SetUpgradeButtonsDisabled(true);
                Singleton<DelegateScheduler>.Instance.Schedule(hideUI, CloseUIDelay);
            }
            Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.UpgradeCompleted, upgradeDescription);

            return true;
        }
        else
        {
            return false;
        }
    }

    public UpgradeDescription GetUpgrade(UpgradeType upgradeType, int level = 1)
    {
        for (int i = 0; i < UpgradeDescriptions.Count; ++i)
        {
            if (UpgradeDescriptions[i].UpgradeType == upgradeType &&
                UpgradeDescriptions[i].Level == level)
            {
                return UpgradeDescriptions[i];
            }
        }

        return null;
    }

    public int GetPlayerUpgradeLevel(UpgradeType upgradeType)
    {
        Dictionary<UpgradeType, int> data = Singleton<GameDataManager>.Instance.GetPlayerUpgradeDictionary();

        if (data.ContainsKey(upgradeType))
        {
            return data[upgradeType];
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// True when the stored level for the type is at least this description's level, e.g. stored 2
    /// unlocks levels 1 and 2 but not 3; false when the type has no entry.
    /// </summary>
    public bool IsUnlocked(UpgradeDescription upgradeDescription)
    {
        Dictionary<UpgradeType, int> data = Singleton<GameDataManager>.Instance.GetPlayerUpgradeDictionary();

        if (data.ContainsKey(upgradeDescription.UpgradeType))
        {
            return upgradeDescription.Level <= data[upgradeDescription.UpgradeType];
        }

        return false;
    }

    /// <summary>
    /// Zero points blocks everything. An owned upgrade can be bought again only if it is repeatable
    /// and its stored level is still below MaxRepetitions, e.g. max 3 passes at stored 2 but fails
    /// at stored 3. Then each non-null requirement must be unlocked; a null requirement counts as
    /// met.
    /// </summary>
    public bool CanUnlock(UpgradeDescription upgradeDescription)
    {
        if (GetAvailableSkillPoints() == 0)
        {
            return false;
        }

        if (IsUnlocked(upgradeDescription))
        {
            if (!upgradeDescription.IsRepeatable ||
                GetPlayerUpgradeLevel(upgradeDescription.UpgradeType) >= upgradeDescription.MaxRepetitions)
            {
                return false;
            }
        }

        return (upgradeDescription.Requirement == null || IsUnlocked(upgradeDescription.Requirement)) &&
               (upgradeDescription.Requirement2 == null || IsUnlocked(upgradeDescription.Requirement2));
    }

    /// <summary>
    /// Null returns the root upgrades. Only Requirement is matched, so an upgrade appears under its
    /// first requirement alone. Hidden ones are skipped and the result is ordered by
    /// CompareSortOrder.
    /// </summary>
    public List<UpgradeDescription> GetVisibleUpgradesWithRequirement(UpgradeDescription req)
    {
        List<UpgradeDescription> returnValue = new List<UpgradeDescription>();

        for (int i = 0; i < UpgradeDescriptions.Count; ++i)
        {
            if (UpgradeDescriptions[i].Requirement == req &&
                UpgradeDescriptions[i].IsUpgradeVisible)
            {
                returnValue.Add(UpgradeDescriptions[i]);
            }
        }

        returnValue.Sort(UpgradeDescription.CompareSortOrder);

        return returnValue;
    }

    //-----------------------------------------------------------------------------
    // Private Methods
    //-----------------------------------------------------------------------------
    private void hideUI()
    {
        Singleton<GameUIRoot>.Instance.UpgradeUI.Hide();
        Singleton<UpgradeManager>.Instance.SetUpgradeButtonsDisabled(false);
    }
}
