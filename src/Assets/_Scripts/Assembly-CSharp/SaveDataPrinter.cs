/*
 * Pressing S writes the persistent save folder path into this object's Text component.
 */
using UnityEngine;

public class SaveDataPrinter : MonoBehaviour {

	void Update() {
		if ( Input.GetKeyDown( KeyCode.S ) ) {
			GetComponent<UnityEngine.UI.Text>().text = "Save data folder: " + Application.persistentDataPath;
		}
	}

}
