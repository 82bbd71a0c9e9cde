/*
 * Central Twitch hub: it owns the chat client connection, the persisted TwitchData settings, and
 * the camera changes around enemy voting. LogIn joins the account's own channel. Connection state
 * changes only on server messages or LogOut, and those server messages also raise the login
 * success or failure events the login screen listens for. Other managers send their chat replies
 * through SendChatMessage, which posts to that same channel.
 */
using UnityEngine;

/// <summary>
/// Manages all twitch game logic
/// </summary>
public class TwitchManager : Singleton<TwitchManager>
{
    /// <summary>
    /// When set, the vote UI turns messages that match no letter into random votes.
    /// </summary>
    public string OverrideChannelName; // debug override
    public TwitchChatClient ChatClient;
    public bool DefaultAudienceVotesOnUpgrades;
    public float DefaultSubscribersGuaranteedSelection;

    bool _isConnected;
    TwitchData _data;
    string _currentChannelName;

    public bool IsConnected()
    {
        return _isConnected;
    }

    public string CurrentChannelName()
    {
        return _currentChannelName;
    }

    public void Initialize()
    {
        // The server listener must be registered before LogIn, so the welcome or failure reply is
        // caught.
        ChatClient.AddServerListener(onTwitchServerMessage);

        // load data and set default if not found
        if (!Singleton<DataRepository>.Instance.TryLoad("TwitchData", out _data))
        {
            _data = new TwitchData();
            _data.AudienceVotesOnUpgrades = DefaultAudienceVotesOnUpgrades;
            _data.SubscribersGuaranteedSelection = DefaultSubscribersGuaranteedSelection;
            saveData();
        }
    }

    void saveData()
    {
        Singleton<DataRepository>.Instance.Save(_data, "TwitchData");
    }

    public bool GetAudienceVotesOnUpgrades()
    {
        return _data.AudienceVotesOnUpgrades;
    }

    public float GetSubscribersGuaranteedSelection()
    {
        return _data.SubscribersGuaranteedSelection;
    }

    public void SetAudienceVotesOnUpgrades(bool value)
    {
        _data.AudienceVotesOnUpgrades = value;
        // Each setter saves immediately, so a settings change persists without a separate save
        // step.
        saveData();
    }

    public void SetSubscribersGuaranteedSelection(float value)
    {
        _data.SubscribersGuaranteedSelection = value;
        saveData();
    }

    public void LogIn(string username, string authToken)
    {
        // The lowercased name is both the login and the channel, so the streamer joins their own
        // channel.
        string lowerCaseUsername = username.ToLower();
        ChatClient.userName = lowerCaseUsername;
        ChatClient.oAuthPassword = authToken;
        _currentChannelName = lowerCaseUsername;
        ChatClient.JoinChannel(_currentChannelName);
    }

    public void LogOut()
    {
        // Clears the flag first, so IsConnected reports false right away.
        _isConnected = false;
        ChatClient.Disconnect();
        Singleton<GameUIRoot>.Instance.TwitchModeSidebar.Hide();
    }

    public string GetUserName()
    {
        return ChatClient.userName;
    }

    void onTwitchServerMessage(ref TwitchChatter.TwitchServerMessage msg)
    {
        // Every server message type is printed; only the two cases below change state.
        print(msg.type + " " + msg.rawText);
        if (msg.type == TwitchChatter.TwitchServerMessage.TwitchServerMessageType.Welcome)
        {
            // Connection counts as made only on the welcome message, not when LogIn is called.
            _isConnected = true;

            // show success view
            Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.TwitchLoginSuccess);

            Singleton<DelegateScheduler>.Instance.Schedule(delegate
            {
            }, 3f);
        }
        else if (msg.type == TwitchChatter.TwitchServerMessage.TwitchServerMessageType.BadAuth ||
            msg.type == TwitchChatter.TwitchServerMessage.TwitchServerMessageType.AccessDenied)
        {
            // Bad or denied credentials drop the connection before failure is announced, so the
            // login screen can retry from a clean state.
            ChatClient.Disconnect();
            _isConnected = false;

            Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.TwitchLoginFailed);
        }
    }

    public void StartEnemyVoting()
    {
        // move camera to wide shot and move the player's camera back so the players need to look at the big screen to pick the enemies
        Singleton<ArenaCameraManager>.Instance.SnapToView(Singleton<ArenaCameraManager>.Instance.WideArenaTarget);
        // The player's camera is detached so players must watch the wide shot to vote;
        // OnTwitchEnemyVotingFinished moves it back.
        Singleton<ArenaCameraManager>.Instance.ReparentPlayerCamera(0, null);
        Singleton<GameUIRoot>.Instance.TwitchEnemyVoteUI.Show();
    }

    public void OnTwitchEnemyVotingFinished()
    {
        // move camera back
        Singleton<ArenaCameraManager>.Instance.SnapToView(Singleton<ArenaCameraManager>.Instance.CommentatorTarget);
        FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
        if (player != null)
        {
            player.MovePlayerCameraBack(0);
        }
    }

    public void SendChatMessage(string message)
    {
        // Sends to the channel named after the logged-in user, which is the channel LogIn joined.
        ChatClient.SendMessage(ChatClient.userName, message);
    }

    public string GetStreamerName()
    {
        return ChatClient.userName;
    }
}
