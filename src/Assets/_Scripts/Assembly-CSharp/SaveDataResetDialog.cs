/*
 * Lists the given corrupt save names on the label, separated by commas, then shows the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SaveDataResetDialog : MonoBehaviour {
	public Text SaveFileLabel;

	public void Show( List<string> loadedDataCorrupt ) {
		// Names are appended to the label's current text; ["a", "b"] adds "a, b".
		for ( int i = 0; i < loadedDataCorrupt.Count; ++i ) {
			if ( i > 0 ) {
				SaveFileLabel.text += ", ";
			}
			SaveFileLabel.text += loadedDataCorrupt[i];
		}

		gameObject.SetActive( true );
	}

	public void Hide() {
		gameObject.SetActive( false );
	}

	public void OnCloseButtonClicked() {
		Hide();
	}
}
