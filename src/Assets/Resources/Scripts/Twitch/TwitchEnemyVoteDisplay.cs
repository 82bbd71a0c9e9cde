/*
 * Shows one voting card: an enemy's vote letter, name and portrait, an "n/count" tally, and a
 * stack of username tags from viewers who picked it. Populate must run first because it creates
 * the tag list. AddUsername and UnassignUsername only mark the layout dirty, and Update lays the
 * stack out again at most once per frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Displays a given enemy so that the audience can pick it and have it spawned in the next round
/// </summary>
public class TwitchEnemyVoteDisplay : MonoBehaviour
{
    public Image EnemyPortrait;
    public Text EnemyNameLabel;
    public Text VoteLetterLabel;
    public Text PickedStatsLabel;
    public RectTransform UsernameTargetPosition;
    public Vector2 UsernameSpacing;
    public float MinDistanceToMoveUserrname;
    public ITweenHash UsernameMoveHash;

    string _voteLetter;
    /// <summary>
    /// How many of this enemy the level contains; the denominator of the tally.
    /// </summary>
    int _countInLevel;
    List<TwitchUsernameDisplay> _usernameDisplays;
    Vector2 _usernameAnchoredPosition;
    bool _areUsernamePositionsDirty;

    public void Populate(string voteLetter, EnemyType enemyType, int countInLevel)
    {
        _voteLetter = voteLetter;
        _countInLevel = countInLevel;

        _usernameDisplays = new List<TwitchUsernameDisplay>();

        VoteLetterLabel.text = voteLetter;
        Character enemyPrefab = Singleton<EnemyFactory>.Instance.GetEnemyPrefab(enemyType);
        if (enemyPrefab != null)
        {
            EnemyNameLabel.text = enemyPrefab.CharacterName;
            EnemyPortrait.sprite = enemyPrefab.CharacterPortraitSprite;
        }
        else
        {
            Debug.LogError("Couldn't find enemy prefab for type " + enemyType);
        }

        refreshPickedStats();
    }

    void refreshPickedStats()
    {
        // Two voters for an enemy that appears five times shows "2/5".
        PickedStatsLabel.text = _usernameDisplays.Count + "/" + _countInLevel;
    }

    public string GetVoteLetter()
    {
        return _voteLetter;
    }

    public void AddUsername(TwitchUsernameDisplay twitchUsernameDisplay)
    {
        _usernameDisplays.Add(twitchUsernameDisplay);
        // Keeps world position, so the tag stays where it was and then tweens into the stack.
        twitchUsernameDisplay.transform.SetParent(transform, true);

        refreshPickedStats();
        _areUsernamePositionsDirty = true;
    }

    public void UnassignUsername(TwitchUsernameDisplay twitchUsernameDisplay)
    {
        _usernameDisplays.Remove(twitchUsernameDisplay);

        refreshPickedStats();
        _areUsernamePositionsDirty = true;

    }

    void Update()
    {
        if (_areUsernamePositionsDirty)
        {
            _areUsernamePositionsDirty = false;
            refreshUsernamePositions();
        }
    }

    /// <summary>
    /// Walks from the last tag to the first: the newest tag sits at the target position and each
    /// earlier one is offset by UsernameSpacing. With spacing (0,-30) and three tags, they land at
    /// the target, target+(0,-30) and target+(0,-60).
    /// </summary>
    void refreshUsernamePositions()
    {
        Vector2 pos = UsernameTargetPosition.anchoredPosition;

        // front to back
        for (int i = _usernameDisplays.Count - 1; i >= 0; i--)
        {
            Vector2 currPos = _usernameDisplays[i].GetComponent<RectTransform>().anchoredPosition;
            // Only tags farther than the threshold get a new tween, so tags already roughly in
            // place are not restarted.
            if ((currPos - pos).magnitude > MinDistanceToMoveUserrname)
            {
                _usernameDisplays[i].GetComponent<ITweenMover>().AnchoredPositionTo(pos, UsernameMoveHash);
            }

            pos += UsernameSpacing;
        }
        
    }
}
