/*
 * Inspector-set upgrade data: prerequisites, display text, level and repeat limits. It also has an
 * OnUpgradeCredited hook for subclasses and a comparer that sorts by descending SortOrder.
 */
using UnityEngine;

public class UpgradeDescription : MonoBehaviour {
	public UpgradeType UpgradeType;
	public UpgradeDescription Requirement;
	public UpgradeDescription Requirement2;
	public Sprite Icon;
	public string UpgradeName;
	public string Description;
	public int Level = 1;
	public int SortOrder;
	public bool IsRepeatable;
	public int MaxRepetitions;
	public bool IsUpgradeVisible = true;

	public virtual void OnUpgradeCredited() {
	}

	public static int CompareSortOrder( UpgradeDescription upgrade1, UpgradeDescription upgrade2 ) {
		// Higher SortOrder sorts first: 5 against 2 returns -1.
		if ( upgrade1.SortOrder > upgrade2.SortOrder ) {
			return -1;
		}
		else if ( upgrade1.SortOrder < upgrade2.SortOrder ) {
			return 1;
		}
		else {
			return 0;
		}
	}
}
