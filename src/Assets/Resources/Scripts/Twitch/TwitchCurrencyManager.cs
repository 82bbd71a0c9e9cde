/*
 * Tracks a coin balance for each Twitch viewer, keyed by lowercased username and persisted through
 * DataRepository. Viewers are recorded and marked active when they chat, join the channel, or show
 * up in the chatter list that Update polls on a timer, and OnUserSeen does both jobs. Update also
 * grants one coin per interval to viewers seen within the timeout. A pending deadline in
 * _nextSaveTime batches writes into one save. Initialize must run before chat or Update touches
 * _watchers, because it is what loads or creates that dictionary.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

/// <summary>
/// Manages the currency that the Twitch audience gets for participating in the game
/// </summary>
public class TwitchCurrencyManager : Singleton<TwitchCurrencyManager>
{
    /// <summary>
    /// Polling interval for the chatter list, measured against scaled Time.time in Update.
    /// </summary>
    public float SecondsBetweenTwitchUpdates = 20;
    /// <summary>
    /// Interval, in scaled game time, between the one-coin grants to every active watcher.
    /// </summary>
    public float SecondsBetweenCoinIncreases;
    public float SecondsBetweenSaving;
    /// <summary>
    /// Viewers not seen for more than this many real seconds (five minutes by default) stop being
    /// active and stop earning.
    /// </summary>
    public float SecondsBeforeActiveWatcherTimeout = 60 * 5;
    public float SecondsBetweenTwitchAnalyticsUpdates = 60 * 5;

    /// <summary>
    /// Every known viewer by lowercased name; loaded in Initialize and saved as a whole under the
    /// "TwitchWatcherData" key.
    /// </summary>
    private Dictionary<string, TwitchWatcherInfo> _watchers;
    /// <summary>
    /// Lowercased name mapped to the realtimeSinceStartup of that viewer's last sighting; timed-out
    /// entries are pruned by FilterActiveWatchers.
    /// </summary>
    private Dictionary<string, float> _activeUsersLastSeen = new Dictionary<string, float>();
    private bool _hasAddedChatListener;
    private float _nextCoinIncrease;
    /// <summary>
    /// Negative means no save is pending; a positive value is the real time after which Update
    /// writes the data.
    /// </summary>
    private float _nextSaveTime;
    private float _nextTwitchUpdate;
    private float _nextTwitchAnalyticsUpdate;
    /// <summary>
    /// Longest chatter-count digit length already sent to analytics, so only growth in order of
    /// magnitude is reported.
    /// </summary>
    private float _maxNumChattersDigitsReported;

    public void Initialize()
    {
        // The flag stops listeners being added twice on repeat calls; if the chat client does not
        // exist yet, nothing is set up and a later call can try again.
        if (!_hasAddedChatListener && TwitchChatClient.singleton != null)
        {
            _hasAddedChatListener = true;

            TwitchChatClient.singleton.AddChatListener(onTwitchChatMessage);
            TwitchChatClient.singleton.AddUserJoinedChannelListener(onUserJoinedChannel);

            // If nothing can be loaded, viewers start from an empty dictionary.
            if (!Singleton<DataRepository>.Instance.TryLoad("TwitchWatcherData", out _watchers))
            {
                _watchers = new Dictionary<string, TwitchWatcherInfo>();
            }

            // block saving until data is first loaded
            _nextSaveTime = -1;

            Singleton<GlobalEventManager>.Instance.AddEventListener(GlobalEvents.ExitGame, onExitGame);
        }
    }

    /// <summary>
    /// Coroutine started by Update that fetches the channel's chatter list over HTTP and feeds each
    /// name into OnUserSeen.
    /// </summary>
    IEnumerator UpdateTwitchUserList()
    {
        string currentChannelName = Singleton<TwitchManager>.Instance.CurrentChannelName();
        string url = "http://tmi.twitch.tv/group/user/" + currentChannelName + "/chatters";

        WWW www = new WWW(url);

        // Wait for download to complete
        yield return www;

        // A transport error only logs; the next interval simply polls again.
        bool errorOnRequest = !string.IsNullOrEmpty(www.error);
        if (errorOnRequest)
        {
            Singleton<AnalyticsManager>.Instance.LogWWWError(www.error, url);
        }
        else
        {
            try
            {
                TwitchChattersResponse chatters = JsonConvert.DeserializeObject<TwitchChattersResponse>(www.text);

                // A report needs both the interval to have passed and a longer digit count. For
                // example, 9 chatters logs one digit; 40 chatters after the interval logs two; a
                // later 75 is skipped because it is still two digits. The timer only moves on a
                // report, so the first successful poll can report at once.
                if (Time.realtimeSinceStartup > _nextTwitchAnalyticsUpdate)
                {
                    int numChatters = chatters.chatter_count;
                    int numChattersDigits = numChatters.ToString().Length;
                    if (numChattersDigits > _maxNumChattersDigitsReported)
                    {
                        Singleton<AnalyticsManager>.Instance.LogTwitchChatInfo(currentChannelName, numChatters, numChattersDigits);
                        _maxNumChattersDigitsReported = numChattersDigits;
                        _nextTwitchAnalyticsUpdate = Time.realtimeSinceStartup + SecondsBetweenTwitchAnalyticsUpdates;
                    }
                }

                // Every polled name counts as a sighting, so viewers who never type still stay
                // active and keep earning.
                foreach (string userName in chatters.GetAllChatters())
                {
                    OnUserSeen(userName.ToLower());
                }
            }
            catch (System.Exception ex)
            {
                // Parse or lookup failures are logged without pausing play, and the following poll
                // retries.
                Singleton<ErrorManager>.Instance.LogExceptionWithoutPausingGame(ex);
            }
        }
    }

    /// <summary>
    /// Raised by the ExitGame event; this save ignores the pending deadline and the game mode.
    /// </summary>
    void onExitGame()
    {
        // force a save since the game is exiting
        Singleton<DataRepository>.Instance.Save(_watchers, "TwitchWatcherData");
    }

    void onUserJoinedChannel(string userName, string channel)
    {
        OnUserSeen(userName.ToLower());
    }

    /// <summary>
    /// Commands are matched by case-sensitive prefix on the plain text. The sender is recorded as
    /// seen first, so even command messages keep a viewer active.
    /// </summary>
    void onTwitchChatMessage(ref TwitchChatter.TwitchChatMessage msg)
    {
        string userNameLower = msg.userName.ToLower();

        OnUserSeen(userNameLower);

        if (msg.chatMessagePlainText.StartsWith("!commands"))
        {
            Singleton<TwitchManager>.Instance.SendChatMessage(getCommandsString());
        }

        if (msg.chatMessagePlainText.StartsWith("!coins"))
        {
            // GetNumCoins lowercases the name, so the reply shows the name as typed while the
            // lookup uses the lowercased key.
            Singleton<TwitchManager>.Instance.SendChatMessage(msg.userName + " - You have " + GetNumCoins(msg.userName) + " Danger Coins!");
        }

        if (msg.chatMessagePlainText.StartsWith("!givecoins"))
        {
            // Only the streamer may grant coins, compared case-insensitively with the logged-in
            // account name. Anyone else gets the refusal reply.
            if (userNameLower == Singleton<TwitchManager>.Instance.GetStreamerName().ToLower())
            {
                // "!givecoins 50" splits into two tokens and gives 50 to each active watcher;
                // "!givecoins bob 10" gives 10 to bob only. Any other token count does nothing and
                // sends no reply.
                string[] inputs = msg.chatMessagePlainText.Split(" ".ToCharArray());
                if (inputs.Length == 2)
                {
                    int amt = 0;
                    // give everyone amount
                    if (int.TryParse(inputs[1], out amt))
                    {
                        IncreaseCoinsForActiveWatchers(amt);
                        Singleton<TwitchManager>.Instance.SendChatMessage("Everyone got " + amt + " Danger Coins!!! KappaWealth KappaWealth KappaWealth");
                    }
                }
                if (inputs.Length == 3)
                {
                    int amt = 0;
                    // give specific person amount
                    if (int.TryParse(inputs[2], out amt))
                    {
                        // The target must already be a known viewer; an unknown name gets a reply
                        // instead of a new record.
                        if (HasWatcherWithName(inputs[1]))
                        {
                            IncreaseCoinsForWatcher(inputs[1], amt);
                            Singleton<TwitchManager>.Instance.SendChatMessage(inputs[1] + " now has " + GetNumCoins(inputs[1]) + " Coins!!! KappaWealth");
                        }
                        else
                        {
                            Singleton<TwitchManager>.Instance.SendChatMessage("No such watcher: " + inputs[1]);
                        }
                    }
                }
            }
            else
            {
                Singleton<TwitchManager>.Instance.SendChatMessage(msg.userName + " - You can't use that command. Kappa");
            }
        }
    }

    string getCommandsString()
    {
        return "Commands: !coins - !enemies - !clone  - !betkiller [enemy] [amount] - spawn [enemy] - givecoins [amount]";
    }

    /// <summary>
    /// Shared sighting hook for chat, join events and the chatter poll. It ensures a record exists
    /// and refreshes the last-seen time. Callers pass names already lowercased.
    /// </summary>
    void OnUserSeen(string userName)
    {
        // make sure we know about this watcher
        EnsureWatcherForUserName(userName);

        // note that this user is still checking in
        _activeUsersLastSeen[userName] = Time.realtimeSinceStartup;
    }

    void EnsureWatcherForUserName(string userName)
    {
        if (!_watchers.ContainsKey(userName))
        {
            _watchers.Add(userName, new TwitchWatcherInfo());
        }
    }

    /// <summary>
    /// Does nothing outside Twitch mode, so coin grants, polling and timed saves all pause there.
    /// </summary>
    void Update()
    {
        // only work in twitch mode
        GameMode mode = Singleton<GameFlowManager>.Instance.GetCurrentGameMode();
        if (mode != GameMode.Twitch) { return; }

        // give coins over time
        if (Time.time > _nextCoinIncrease)
        {
            // With SecondsBetweenCoinIncreases at 10, each active viewer gains one coin roughly
            // every ten seconds of scaled time. Grants stall while Time.timeScale is zero.
            _nextCoinIncrease = Time.time + SecondsBetweenCoinIncreases;
            IncreaseCoinsForActiveWatchers(1);
        }

        // check the twitch servers
        if (Time.time > _nextTwitchUpdate)
        {
            _nextTwitchUpdate = Time.time + SecondsBetweenTwitchUpdates;
            // A new poll starts each interval whether or not the previous request has finished.
            StartCoroutine(UpdateTwitchUserList());
        }

        // save out the new values occasionally
        if (_nextSaveTime > 0 && Time.realtimeSinceStartup > _nextSaveTime)
        {
            // Clearing the deadline before saving lets the next markDirty open a fresh window.
            _nextSaveTime = -1;
            Singleton<DataRepository>.Instance.Save(_watchers, "TwitchWatcherData");
        }
    }

    public bool HasWatcherWithName(string userName)
    {
        return _watchers.ContainsKey(userName.ToLower());
    }

    /// <summary>
    /// Prunes timed-out viewers, then maps each remaining name to its record. Names only enter the
    /// active set through OnUserSeen, which creates the record first, so each lookup finds one.
    /// </summary>
    List<TwitchWatcherInfo> GetActiveWatchers()
    {
        // clean up
        FilterActiveWatchers();

        return _activeUsersLastSeen.Keys.ToList().Select((string userName) =>
        {
            return GetWatcherInfo(userName);
        }).ToList();
    }

    /// <summary>
    /// Keys are copied to a list first, because removing from a Dictionary while enumerating its
    /// keys throws. A viewer seen at 100 s is dropped at 401 s (301 &gt; 300) but kept at exactly
    /// 400 s.
    /// </summary>
    void FilterActiveWatchers()
    {
        // see which users have timed out and remove them
        List<string> activeUserNames = _activeUsersLastSeen.Keys.ToList();
        for (int i = 0; i < activeUserNames.Count; i++)
        {
            float secondsSinceLastSeen = Time.realtimeSinceStartup - _activeUsersLastSeen[activeUserNames[i]];
            if (secondsSinceLastSeen > SecondsBeforeActiveWatcherTimeout)
            {
                _activeUsersLastSeen.Remove(activeUserNames[i]);
            }
        }
    }

    /// <summary>
    /// Affects only viewers active right now. The amount is added as given, and a save is scheduled
    /// even when nobody is active.
    /// </summary>
    public void IncreaseCoinsForActiveWatchers(int numCoins)
    {
        foreach (TwitchWatcherInfo watcherInfo in GetActiveWatchers())
        {
            watcherInfo.Coins += numCoins;
        }

        markDirty();
    }

    /// <summary>
    /// Unknown names are ignored, but the save is still scheduled.
    /// </summary>
    public void IncreaseCoinsForWatcher(string userName, int numCoins)
    {
        TwitchWatcherInfo watcherInfo = GetWatcherInfo(userName);
        if (watcherInfo != null)
        {
            watcherInfo.Coins += numCoins;
        }

        markDirty();
    }

    /// <summary>
    /// Spawn and clone handlers compare the balance with the cost before calling this. Unknown
    /// names change nothing.
    /// </summary>
    public void DeductCoins(string userName, int numCoins)
    {
        TwitchWatcherInfo watcherInfo = GetWatcherInfo(userName);
        if (watcherInfo != null)
        {
            watcherInfo.Coins -= numCoins;
        }

        markDirty();
    }

    /// <summary>
    /// The first change opens a window of SecondsBetweenSaving real seconds, and later changes do
    /// not push the deadline. With 30 s, changes at 100 s, 110 s and 120 s all go out in one save
    /// just after 130 s.
    /// </summary>
    void markDirty()
    {
        // only start accumulating once
        if (_nextSaveTime < 0)
        {
            _nextSaveTime = Time.realtimeSinceStartup + SecondsBetweenSaving;
        }
    }

    /// <summary>
    /// Lowercases the lookup, so callers may pass names in any case; unknown viewers return null.
    /// </summary>
    TwitchWatcherInfo GetWatcherInfo(string userName)
    {
        if (_watchers.ContainsKey(userName.ToLower()))
        {
            return _watchers[userName.ToLower()];
        }

        return null;
    }

    /// <summary>
    /// Unknown viewers read as zero coins rather than failing.
    /// </summary>
    public int GetNumCoins(string userName)
    {
        if (_watchers.ContainsKey(userName.ToLower()))
        {
            return _watchers[userName.ToLower()].Coins;
        }

        return 0;
    }

    /// <summary>
    /// Json.NET target for the chatter-list reply: chatter groups mapped to lists of names, plus
    /// the total count.
    /// </summary>
    class TwitchChattersResponse
    {
        public Dictionary<string, List<string>> chatters;
        public int chatter_count;

        /// <summary>
        /// Returns a list of all distinct chatters with no affiliate info
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllChatters()
        {
            List<string> result = new List<string>();

            // A zero count returns early without touching the chatters dictionary.
            if (chatter_count == 0)
            {
                return result;
            }

            // Group lists are concatenated one by one, then Distinct removes any name listed in
            // more than one group.
            foreach(List<string> chatterSubList in chatters.Values)
            {
                result = result.Concat(chatterSubList).ToList();
            }

            return result.Distinct().ToList();
        }
    }
}
