/*
 * Shows one row of the bet pool with a killer name and amount. The row pops in from four times its
 * size, and after its first placement it tweens to each new position.
 */
using UnityEngine;
using UnityEngine.UI;

public class TwitchBetAlternativeDisplay : MonoBehaviour
{
    public Text BetNameLabel;
    public Text BetAmountLabel;
    public ITweenHash MoveHash;
    public ITweenHash NewBetScaleHash;

    private bool _hasSetStartPosition;

    public void Initialize(string betName) {
        BetNameLabel.text = betName;
        _hasSetStartPosition = false;

        transform.localScale = 4f*Vector3.one;
        GetComponent<ITweenMover>().ScaleTo(Vector3.one, NewBetScaleHash, null);
    }

    public void SetBetAmount(int amount) {
        BetAmountLabel.text = amount.ToString();
    }

    /// <summary>
    /// The first call after Initialize snaps the row straight to its slot instead of tweening it
    /// from wherever it spawned.
    /// </summary>
    public void MoveTo(Vector2 targetPosition) {
        if (_hasSetStartPosition) {
            GetComponent<ITweenMover>().AnchoredPositionTo(targetPosition, MoveHash);
        }
        else {
            _hasSetStartPosition = true;
            GetComponent<RectTransform>().anchoredPosition = targetPosition;
        }
    }
}
