/*
 * Runs the pre-level audience vote. Show builds one TwitchEnemyVoteDisplay per enemy type in the
 * current level and starts listening to chat. A message that exactly matches a vote letter moves
 * the sender's username tag to that card. The tag is created on the first vote and reused
 * afterwards, so each viewer's tag sits under a single card at a time. Hide stops listening and
 * clears state, and the continue button hides the UI and tells TwitchManager that voting is over.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lets the audience vote on which enemies will be spawned in the next level
/// </summary>
public class TwitchEnemyVoteUI : MonoBehaviour
{
    /// <summary>
    /// Assigned to cards by index, so the array needs at least as many letters as the level has
    /// enemy types.
    /// </summary>
    public string[] VoteLetters;
    public TwitchEnemyVoteDisplay VoteDisplayPrefab;
    public RectTransform VoteDisplayContainer;
    public RectTransform UsernameDisplaysContainer;
    public TwitchUsernameDisplay UsernamePrefab;
    public RectTransform UsernameSpawnPosition;

    List<TwitchEnemyVoteDisplay> _displays;
    /// <summary>
    /// Keyed by the user name exactly as chat sends it.
    /// </summary>
    Dictionary<string, TwitchUsernameDisplay> _usernameDisplays;

    bool _hasAddedChatListener;

    public void Show()
    {
        gameObject.SetActive(true);
        Singleton<GameUIRoot>.Instance.EnergyUI.Hide();
        Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();

        // Clears tags and cards left over from an earlier vote before building new ones.
        TransformUtils.DestroyAllChildren(VoteDisplayContainer);
        _displays = new List<TwitchEnemyVoteDisplay>();

        TransformUtils.DestroyAllChildren(UsernameDisplaysContainer);
        _usernameDisplays = new Dictionary<string, TwitchUsernameDisplay>();

        LevelDescription levelDesc = Singleton<LevelManager>.Instance.GetCurrentLevelDescription();
        for (int i = 0; i < levelDesc.EnemyCounts.Count; i++)
        {
            EnemyCount count = levelDesc.EnemyCounts[i];
            TwitchEnemyVoteDisplay display = Instantiate(VoteDisplayPrefab);
            display.transform.SetParent(VoteDisplayContainer, false);
            // Letter i goes with the level's i-th enemy count; the count feeds the card's tally.
            display.Populate(VoteLetters[i], count.EnemyType, count.Count);

            _displays.Add(display);
        }

        // The flag keeps a single listener alive across repeated Show calls until Hide removes it.
        if (!_hasAddedChatListener && TwitchChatClient.singleton != null)
        {
            _hasAddedChatListener = true;
            TwitchChatClient.singleton.AddChatListener(onTwitchChatMessage);
        }
    }

    void onTwitchChatMessage(ref TwitchChatter.TwitchChatMessage msg)
    {
        // The whole message must equal a letter, with case respected; anything else matches
        // nothing.
        TwitchEnemyVoteDisplay display = GetDisplayWithVoteLetter(msg.chatMessagePlainText);

        // debug override
        if (display == null && !string.IsNullOrEmpty(Singleton<TwitchManager>.Instance.OverrideChannelName))
        {
            // pick a random vote
            display = _displays[Random.Range(0, _displays.Count)];
        }

        // Non-votes are ignored unless the channel override is set, in which case any message
        // casts a random vote.
        if (display != null)
        {
            TwitchUsernameDisplay usernameDisplay;

            // first, see if we've created an object yet for this username
            if (_usernameDisplays.ContainsKey(msg.userName))
            {
                usernameDisplay = _usernameDisplays[msg.userName];
            }
            else
            {
                // we don't have an object yet for this user so make a new one
                usernameDisplay = Instantiate(UsernamePrefab);
                usernameDisplay.transform.SetParent(UsernameDisplaysContainer, false);
                // World position is set after parenting, so new tags appear at the spawn marker
                // and then move to their card.
                usernameDisplay.transform.position = UsernameSpawnPosition.position;
                usernameDisplay.Populate(msg.userName, msg.userNameColor);

                _usernameDisplays[msg.userName] = usernameDisplay;
            }

            // The same tag object is passed again on every vote, so a viewer who changes their
            // vote has their existing tag reassigned rather than duplicated.
            usernameDisplay.AssignToDisplay(display);
        }
    }

    TwitchEnemyVoteDisplay GetDisplayWithVoteLetter(string voteLetter)
    {
        for (int i = 0; i < _displays.Count; i++)
        {
            if (_displays[i].GetVoteLetter() == voteLetter)
            {
                return _displays[i];
            }
        }

        return null;
    }

    public void Hide()
    {
        // Removing the listener and resetting the flag lets the next Show subscribe again.
        if (_hasAddedChatListener && TwitchChatClient.singleton != null)
        {
            TwitchChatClient.singleton.RemoveChatListener(onTwitchChatMessage);
        }
        _hasAddedChatListener = false;

        if (_displays != null && _displays.Count > 0)
        {
            _displays.Clear();
            TransformUtils.DestroyAllChildren(VoteDisplayContainer);
        }

        // Only the dictionary is cleared here; the tag objects stay until the next Show destroys
        // the container's children.
        if (_usernameDisplays != null && _usernameDisplays.Count > 0)
        {
            _usernameDisplays.Clear();
        }

        gameObject.SetActive(false);
        Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();
    }

    // UNITY INFRASTRUCTURE

    public void OnContinueButtonClicked()
    {
        // Restores the energy UI hidden by Show, then lets TwitchManager move the cameras back.
        Singleton<GameUIRoot>.Instance.EnergyUI.Show();
        Hide();
        Singleton<TwitchManager>.Instance.OnTwitchEnemyVotingFinished();
    }
}
