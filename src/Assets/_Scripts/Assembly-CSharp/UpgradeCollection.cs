/*
 * Maps upgrade types to levels and resolves them to UpgradeDescription objects through
 * UpgradeManager. Subclasses fill _upgradeLevels in InitializeUpgrades, which must run before any
 * query. The typed getters return one upgraded value or the caller's default.
 */
using UnityEngine;
using System.Collections.Generic;

public class UpgradeCollection : MonoBehaviour {
	protected Dictionary<UpgradeType, int> _upgradeLevels;

	public virtual void InitializeUpgrades() {
		// The base class has no level source, so calling this without an override throws.
		throw new System.NotImplementedException( "Override in subclasses!" );
	}

	public bool HasUpgrade( UpgradeType upgradeType ) {
		return _upgradeLevels.ContainsKey( upgradeType );
	}

	public int GetUpgradeLevel( UpgradeType upgradeType ) {
		if ( _upgradeLevels.ContainsKey( upgradeType ) ) {
			return _upgradeLevels[upgradeType];
		}
		return 0;
	}

	/// <summary>
	/// Returns null when the type is absent or when the resolved description is not a T, because as
	/// yields null.
	/// </summary>
	public T GetUpgrade<T>( UpgradeType upgradeType ) where T : UpgradeDescription {
		if ( _upgradeLevels.ContainsKey( upgradeType ) ) {
			return Singleton<UpgradeManager>.Instance.GetUpgrade( upgradeType, _upgradeLevels[upgradeType] ) as T;
		}
		return null;
	}

	public float GetUpgradedInt( UpgradeType upgradeType, float defaultValue ) {
		var singleValueUpgrade = GetUpgrade<SingleValueUpgrade>( upgradeType );
		if ( singleValueUpgrade != null ) {
			return singleValueUpgrade.Value;
		}
		else {
			return defaultValue;
		}
	}

	public float GetUpgradedFloat( UpgradeType upgradeType, float defaultValue ) {
		var singleValueUpgrade = GetUpgrade<SingleValueFloatUpgrade>( upgradeType );
		if ( singleValueUpgrade != null ) {
			return singleValueUpgrade.Value;
		}
		else {
			return defaultValue;
		}
	}
}
