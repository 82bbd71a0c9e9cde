/*
 * Reacts to each chat message in two independent ways. A message with emotes spawns a pooled
 * sprite of its first emote above a random audience section. It then plays a matching speech clip
 * if one exists, or a generic sound otherwise. A message mentioning cheer totals the numbers after
 * each word starting with cheer. A random audience member then cheers for a time proportional to
 * that total. Initialize must be called once to register the listener.
 */
using System;
using System.Linq;
using TwitchChatter;
using UnityEngine;

public class TwitchAudienceEmoteManager : Singleton<TwitchAudienceEmoteManager>
{
    public PooledPrefab AudienceEmoteSpritePool;
    public Vector3 EmoteSpawnOffset;
    public float ForwardOffset;
    public float RightOffset;
    public float CheerTimePerBit;
    private bool _hasAddedChatListener;

    public void Initialize() {
        if (!_hasAddedChatListener && TwitchChatClient.singleton != null) {
            _hasAddedChatListener = true;
            TwitchChatClient.singleton.AddChatListener(onTwitchChatMessage);
        }
    }

    private void onTwitchChatMessage(ref TwitchChatter.TwitchChatMessage msg) {
        if (msg.emoteData != null && msg.emoteData.Length > 0) {
            Transform emoteTransform = AudienceEmoteSpritePool.InstantiateNewObject();
            TwitchAudienceEmoteSprite emoteSprite = emoteTransform.GetComponent<TwitchAudienceEmoteSprite>();
            // Only the first emote is used. The sprite returned here is assigned now, and
            // OnSpriteLoaded is passed as the callback; it assigns whatever sprite it receives to
            // the same renderer.
            Sprite sprite = TwitchEmoteCache.GetSpriteForEmoteID(msg.emoteData[0].id, EmoteSize.Small, 
                                                                    emoteSprite.OnSpriteLoaded);
            emoteTransform.GetComponent<SpriteRenderer>().sprite = sprite;

            Transform section = Singleton<AudienceRoot>.Instance.GetRandomAudienceSection().transform;
            // Places the emote in front of the section along its forward axis, shifts it randomly
            // up to RightOffset to either side, and adds a fixed offset.
            emoteTransform.position = section.position 
                                      + section.forward*ForwardOffset 
                                      + section.right*UnityEngine.Random.Range(-RightOffset, RightOffset)
                                      + EmoteSpawnOffset;

            emoteSprite.StartAnimating();

            string speechName = "TwitchEmote-" + msg.emoteData[0].name.ToLower();
            if (Singleton<SpeechAudioManager>.Instance.HasSpeechWithNameVariant(speechName)) {
                Singleton<SpeechAudioManager>.Instance.PlayClipAtTransform(speechName, 
                        section, 0f, 2f);
            }
            else {
                Singleton<AudioManager>.Instance.PlayClipAtPosition(Singleton<AudioLibrary>.Instance.TwitchEmoteActivationSound,
                        emoteTransform.position);
            }
        }

        // Example: "cheer100 hi cheer50" splits into three words and totals 150, giving
        // CheerTimePerBit * 150 of cheering.
        if (msg.rawText.ToLower().Contains("cheer")) {
            int cheerTotal = 0;

            string[] split = msg.rawText.ToLower().Split(" ".ToCharArray());
            for (int i = 0; i < split.Length; i++) {
                if (split[i].StartsWith("cheer")) {
                    cheerTotal += getCheerAmountFromString(split[i]);
                }
            }

            if (cheerTotal > 0) {
                Singleton<AudienceRoot>.Instance.MakeRandomAudienceMemberCheer(CheerTimePerBit*cheerTotal,
                        cheerTotal, "<color=" + msg.userNameColor + ">" + msg.userName + "</color>", msg.chatMessageMinusEmotes);
            }
        }
    }

    private void Update() {
    }

    /// <summary>
    /// Returns the digits after "cheer" as a number, or 0 in three cases. "cheer" alone leaves an
    /// empty string that fails parsing, a following non-digit as in "cheers" fails the check, and a
    /// value too large for an int fails parsing.
    /// </summary>
    private int getCheerAmountFromString(string cheerString) {
        string numString = cheerString.Substring("cheer".Length);
        char[] chars = numString.ToCharArray();
        for (int i = 0; i < chars.Length; i++) {
            if (!char.IsNumber(chars[i])) {
                return 0;
            }
        }

        int cheerTotal = 0;
        if (int.TryParse(numString, out cheerTotal)) {
            return cheerTotal;
        }

        return 0;
    }
}
