/*
 * Each frame it looks for a child named "Dropdown List" and destroys it once its CanvasGroup alpha
 * reaches 0. It then searches for the next one.
 */
using UnityEngine;

public class DropDownPausedFixer : MonoBehaviour {

	CanvasGroup _dropdownListGroup;

	void Update() {
		if ( _dropdownListGroup == null ) {
			var dropdownListTransform = transform.Find( "Dropdown List" );
			if ( dropdownListTransform != null ) {
				_dropdownListGroup = dropdownListTransform.GetComponent<CanvasGroup>();
			}
		}
		else if ( _dropdownListGroup.alpha == 0f ) {
			Destroy( _dropdownListGroup.gameObject );
			_dropdownListGroup = null;
		}
	}
}
