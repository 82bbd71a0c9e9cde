/*
 * Shows a winner popup with a name and an amount. It shrinks from three times its target scale
 * down to the target and plays the settled sound, passing three quarters of the tween's total time
 * to the audio call.
 */
using UnityEngine;
using UnityEngine.UI;

public class TwitchBetWinUsername : MonoBehaviour
{
    public Text UsernameText;
    public Text BetWinText;
    public ITweenHash ScaleUpHash;

    public void Show(string userName, float targetScale, int winAmount) {
        UsernameText.text = userName;
        BetWinText.text = winAmount.ToString();
        transform.localScale = Vector3.one*3f*targetScale;

        GetComponent<ITweenMover>().ScaleTo(targetScale*Vector3.one, ScaleUpHash);

        Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.TwitchBetSettledUsernameSound,
                ScaleUpHash.GetTotalTime()*0.75f);
    }
}
