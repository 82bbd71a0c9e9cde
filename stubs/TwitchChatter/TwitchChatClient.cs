// Stand-in for the TwitchChatter client. The Twitch chat service can't be reached: JoinChannel answers Welcome, chat
// lines and joins come from the host (as a chat that it relays), and what the game sends is printed to the log.
// Everything reaches the listeners on the main thread, from Update, over a copy of each list.
using System.Collections.Generic;
using TwitchChatter;
using UnityEngine;

public class TwitchChatClient : MonoBehaviour
{
    public static TwitchChatClient singleton;

    // Host: emote names that the chat knows, with their ids.
    public static readonly Dictionary<string, int> KnownEmotes = new Dictionary<string, int>();

    public string userName;
    public string oAuthPassword;

    private readonly List<ChatMessageNotificationDelegate> _chatListeners = new List<ChatMessageNotificationDelegate>();
    private readonly List<ServerMessageNotificationDelegate> _serverListeners = new List<ServerMessageNotificationDelegate>();
    private readonly List<UserJoinedChannelNotificationDelegate> _joinListeners = new List<UserJoinedChannelNotificationDelegate>();
    private readonly List<System.Action> _pending = new List<System.Action>();
    private string _channel;

    private void Awake()
    {
        singleton = this;
    }

    public void AddChatListener(ChatMessageNotificationDelegate listener) => _chatListeners.Add(listener);
    public void RemoveChatListener(ChatMessageNotificationDelegate listener) => _chatListeners.Remove(listener);
    public void AddServerListener(ServerMessageNotificationDelegate listener) => _serverListeners.Add(listener);
    public void AddUserJoinedChannelListener(UserJoinedChannelNotificationDelegate listener) => _joinListeners.Add(listener);

    public void JoinChannel(string channelName)
    {
        _channel = channelName;
        _pending.Add(() =>
        {
            var msg = new TwitchServerMessage
            {
                type = TwitchServerMessage.TwitchServerMessageType.Welcome,
                rawText = ":tmi.twitch.tv 001 " + userName + " :Welcome, GLHF!"
            };
            foreach (var listener in _serverListeners.ToArray())
            {
                listener(ref msg);
            }
        });
    }

    public void Disconnect()
    {
        _channel = null;
    }

    public void SendMessage(string channelName, string message)
    {
        Debug.Log("[chat #" + channelName + "] " + message);
    }

    // Host: a viewer writes a line in the joined channel. Known emote names in it become its emotes.
    public void ReceiveChatLine(string viewerName, string text)
    {
        var emotes = new List<TwitchChatMessage.EmoteData>();
        var plainWords = new List<string>();
        foreach (var word in text.Split(' '))
        {
            if (KnownEmotes.TryGetValue(word, out int id))
            {
                emotes.Add(new TwitchChatMessage.EmoteData { id = id, name = word });
            }
            else
            {
                plainWords.Add(word);
            }
        }
        var msg = new TwitchChatMessage
        {
            userName = viewerName,
            userNameColor = "#FFFFFF",
            rawText = ":" + viewerName + "!" + viewerName + "@" + viewerName + ".tmi.twitch.tv PRIVMSG #" + _channel + " :" + text,
            chatMessagePlainText = text,
            chatMessageMinusEmotes = string.Join(" ", plainWords),
            emoteData = emotes.ToArray()
        };
        _pending.Add(() =>
        {
            foreach (var listener in _chatListeners.ToArray())
            {
                listener(ref msg);
            }
        });
    }

    // Host: a viewer joins the channel.
    public void ReceiveUserJoined(string viewerName)
    {
        _pending.Add(() =>
        {
            foreach (var listener in _joinListeners.ToArray())
            {
                listener(viewerName, _channel);
            }
        });
    }

    private void Update()
    {
        var pending = _pending.ToArray();
        _pending.Clear();
        foreach (var deliver in pending)
        {
            deliver();
        }
    }
}
