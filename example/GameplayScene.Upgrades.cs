/*
 * Builds the upgrade catalogue during scene setup. Each upgrade level becomes a component on its
 * own child of the "Upgrades" node and is appended to UpgradeManager's list. The local helpers
 * share the manager, the holder and a sort counter through closure, so every helper call registers
 * one entry and consumes one sort value. An upgrade's requirement is an object returned by an
 * earlier call, so an upgrade must be created after the upgrades it requires. The type-specific
 * helpers call the generic one and then set their extra Value field.
 */
using System.Collections.Generic;
using UnityEngine;

public static partial class GameplayScene
{
    // The upgrade tree: one object per upgrade level under "Upgrades", named Upgrade<Type><Level> (e.g. UpgradeBowUnlock1).
    // The UI lays it out from the requirements: six roots (Bow, Block, Kick, Energy, Recharge, Clone) with branches.
    private static void buildUpgrades()
    {
        var manager = Singleton<UpgradeManager>.Instance;
        var holder = node("Upgrades").transform;
        // The list is replaced rather than cleared, so entries from an earlier build are dropped;
        // every call to upgrade<T> below appends to this list.
        manager.UpgradeDescriptions = new List<UpgradeDescription>();
        // Captured by the local functions and post-decremented once per upgrade. The first upgrade
        // created gets 100 and the next gets 99; the 21 upgrades built here end at 80.
        int sortOrder = 100;
        // Generic constructor for all entries. The where-clause lets callers get back the concrete
        // subclass so they can set its own fields on the returned object.
        T upgrade<T>(UpgradeType type, int level, UpgradeDescription requirement, string name, string description) where T : UpgradeDescription
        {
            // The object name joins the type and level, so UnbalanceOpponent level 2 becomes
            // "UpgradeUnbalanceOpponent2"; two calls with the same type and level would produce
            // identical names.
            var upgrade = add<T>("Upgrade" + type + level, holder);
            upgrade.UpgradeType = type;
            upgrade.Level = level;
            upgrade.Requirement = requirement;
            upgrade.Icon = new Sprite();
            upgrade.UpgradeName = name;
            upgrade.Description = description;
            // Post-decrement: this upgrade takes the current value and the next one gets one less.
            upgrade.SortOrder = sortOrder--;
            manager.UpgradeDescriptions.Add(upgrade);
            return upgrade;
        }
        SingleValueFloatUpgrade floatUpgrade(UpgradeType type, int level, UpgradeDescription requirement, string name, string description, float value)
        {
            var upgrade = upgrade<SingleValueFloatUpgrade>(type, level, requirement, name, description);
            upgrade.Value = value;
            return upgrade;
        }
        SingleValueUpgrade energyCapacity(int level, UpgradeDescription requirement, int value)
        {
            // The description is built from the bar count, so level 2 with value 4 reads "More
            // energy: 4 bars."
            var upgrade = upgrade<SingleValueUpgrade>(UpgradeType.EnergyCapacity, level, requirement, "Energy Capacity", "More energy: " + value + " bars.");
            upgrade.Value = value;
            return upgrade;
        }

        var bow = upgrade<UpgradeDescription>(UpgradeType.BowUnlock, 1, null, "Bow", "Unlocks the bow. Each arrow costs energy.");
        var arrowWidth = floatUpgrade(UpgradeType.ArrowWidth, 1, bow, "Wide Arrows", "Arrows cut a wider path.", 2f);
        var aimTime = upgrade<AimTimeUpgrade>(UpgradeType.AimTime, 1, bow, "Aim Time", "Time slows while you draw the bow.");
        aimTime.NewTimeScale = 0.3f;
        aimTime.EnergyDrainPerSecond = 0.5f;
        // Seeking Arrows has two prerequisites. Requirement comes through the helper as Aim Time,
        // and Requirement2 is set afterwards on the returned object to Wide Arrows.
        floatUpgrade(UpgradeType.SeekingArrows, 1, aimTime, "Seeking Arrows", "Arrows home in on enemies.", 30f).Requirement2 = arrowWidth;

        var block = upgrade<BlockSwordsUpgrade>(UpgradeType.BlockSwords, 1, null, "Block", "Your sword blocks enemy swords.");
        block.BlockAreaScale = 1.5f;
        var knockAside = upgrade<UnbalanceOpponentUpgrade>(UpgradeType.UnbalanceOpponent, 1, block, "Knock Aside", "Blocked attackers are knocked off balance.");
        knockAside.BlockReaction = BlockReaction.KnockAside;
        // Both Knock Aside and Power Strike use the UnbalanceOpponent type; level 2 names level 1
        // as its requirement, so the two levels form a chain.
        var powerStrike = upgrade<UnbalanceOpponentUpgrade>(UpgradeType.UnbalanceOpponent, 2, knockAside, "Power Strike", "Your strikes knock blockers away.");
        powerStrike.BlockReaction = BlockReaction.KnockAsideHard;
        powerStrike.StrikeReaction = StrikeReaction.KnockAway;
        powerStrike.RecoveryMultiplier = 0.7f;
        floatUpgrade(UpgradeType.GoodForm, 1, block, "Good Form", "Recover faster when knocked off balance.", 1.5f);
        var deflect = upgrade<BlockProjectilesUpgrade>(UpgradeType.BlockProjectiles, 1, block, "Deflect Arrows", "Your sword deflects arrows from the front.");
        deflect.CoveredAngleFromCenter = 45f;
        var returnToSender = upgrade<BlockProjectilesUpgrade>(UpgradeType.BlockProjectiles, 2, deflect, "Return to Sender", "Deflected arrows fly at the nearest enemy.");
        returnToSender.CoveredAngleFromCenter = 90f;
        returnToSender.DeflectAtNearestTarget = true;

        var kick = upgrade<UpgradeDescription>(UpgradeType.KickUnlock, 1, null, "Kick", "Second attack: kick enemies to the ground.");
        floatUpgrade(UpgradeType.KickPower, 1, kick, "Kick Power", "Kicks send enemies flying.", 2f);
        floatUpgrade(UpgradeType.GetUp, 1, kick, "Get Up", "Get up faster when kicked down.", 1f);

        // The player starts with energy capacity level 1 (hidden).
        energyCapacity(1, null, 3).IsUpgradeVisible = false;
        // The start list names the same type and level as the hidden capacity entry above, so the
        // player begins with 3 bars. Level 2 is created with a null requirement.
        manager.PlayerStartUpgrades = new List<UpgradeTypeAndLevel> { new UpgradeTypeAndLevel { UpgradeType = UpgradeType.EnergyCapacity, Level = 1 } };
        var energy2 = energyCapacity(2, null, 4);
        energyCapacity(3, energy2, 5);
        var jetpack = upgrade<JetpackUpgrade>(UpgradeType.Jetpack, 1, energy2, "Jetpack", "Fly forward while holding the jetpack key.");
        jetpack.EnergyDrainPerSecond = 1f;
        jetpack.TravelVelocity = 15f;
        jetpack.MinEnergyToActivate = 0.5f;
        jetpack.AccelerationTime = 0.3f;
        jetpack.DisableGravity = true;
        jetpack.NewTimeScale = 1f;

        // Repeatable: the icon is level 1; levels 2 and 3 (hidden) hold the values.
        var recharge = floatUpgrade(UpgradeType.EnergyRecharge, 1, null, "Energy Recharge", "Energy refills faster.", 1.5f);
        recharge.IsRepeatable = true;
        recharge.MaxRepetitions = 3;
        // Levels 2 and 3 both name level 1 as their requirement rather than forming a chain, and
        // both have an empty description.
        floatUpgrade(UpgradeType.EnergyRecharge, 2, recharge, "Energy Recharge", "", 2f).IsUpgradeVisible = false;
        floatUpgrade(UpgradeType.EnergyRecharge, 3, recharge, "Energy Recharge", "", 2.5f).IsUpgradeVisible = false;

        var clone = upgrade<CloneUpgrade>(UpgradeType.Clone, 1, null, "Clone", "A spare body that takes over when you die.");
        clone.IsRepeatable = true;
        clone.MaxRepetitions = 3;

        // Manager-wide settings: a 1 second UI close delay and one skill point per level.
        manager.CloseUIDelay = 1f;
        manager.SkillPointsPerLevel = 1;
    }
}
