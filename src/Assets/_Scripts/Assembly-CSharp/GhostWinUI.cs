/*
 * Holds the win screen's continue panel and can hide itself.
 */
using UnityEngine;

public class GhostWinUI : MonoBehaviour {
	public GameObject ContinuePanel;

	public void Hide() {
		this.gameObject.SetActive( false );
	}
}
