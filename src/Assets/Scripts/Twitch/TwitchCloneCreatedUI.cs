/*
 * Shows who created a clone, with the label "by" followed by the name. The Intro animation
 * restarts from its first frame each time.
 */
using UnityEngine;
using UnityEngine.UI;

public class TwitchCloneCreatedUI : MonoBehaviour
{
    public Text UsernameLabel;

    public void Show(string username) {
        gameObject.SetActive(true);
        UsernameLabel.text = "by " + username;

        GetComponent<Animator>().Play("Intro", 0, 0);
    }

    public void Hide() {
        gameObject.SetActive(false);
    }
}
