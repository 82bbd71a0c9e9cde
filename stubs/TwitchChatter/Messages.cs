// Stand-in for the TwitchChatter client's message types and delegates.
using UnityEngine;

namespace TwitchChatter
{
    public delegate void ChatMessageNotificationDelegate(ref TwitchChatMessage msg);

    public delegate void ServerMessageNotificationDelegate(ref TwitchServerMessage msg);

    public delegate void UserJoinedChannelNotificationDelegate(string userName, string channelName);

    public struct TwitchChatMessage
    {
        public class EmoteData
        {
            public int id;
            public string name;
        }

        public string userName;
        public string userNameColor;
        public string rawText;
        public string chatMessagePlainText;
        public string chatMessageMinusEmotes;
        public EmoteData[] emoteData;
    }

    public struct TwitchServerMessage
    {
        public enum TwitchServerMessageType
        {
            Welcome,
            BadAuth,
            AccessDenied
        }

        public TwitchServerMessageType type;
        public string rawText;
    }

    public enum EmoteSize
    {
        Small
    }

    // Emote images can't be fetched: each emote gets a blank placeholder sprite, loaded at once.
    public static class TwitchEmoteCache
    {
        public delegate void OnLoadCallback(Sprite sprite);

        public static Sprite GetSpriteForEmoteID(int emoteID, EmoteSize size, OnLoadCallback callback = null)
        {
            var sprite = new Sprite { name = "emote" + emoteID };
            callback?.Invoke(sprite);
            return sprite;
        }
    }
}
