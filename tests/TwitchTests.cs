/*
 * Drives the game's Twitch mode end to end through Host: logging in and out, starting a Twitch
 * game, and the chat commands, coins, clones, enemy spawns, killer bets, emotes, cheers and enemy
 * votes that viewers trigger. Each test sends chat lines or UI input, advances frames or seconds
 * so the game can handle them, and then checks game state, the text dump from Host.Screen and
 * lines logged to the streamer's chat. The helpers at the end build the common sequences:
 * startTwitchGame logs in as Streamer and starts the game, giveCoins makes a viewer known and has
 * the streamer grant coins, and enterArena rides the lift into the first arena.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TwitchTests : GameTest
{
    [Fact]
    public void T1_LogInAndOutAndSettings()
    {
        Host.Click("TwitchButton");
        Assert.True(Host.Find("TwitchLoginScreen").activeInHierarchy);
        Assert.False(Host.Find("TwitchGameSetupScreen").activeSelf);

        // Only a username is typed and no auth token, so the login fails: the failure message
        // shows and no connection is made.
        Host.Type("TwitchUsernameInput", "Streamer");
        Host.Click("TwitchLoginButton");
        Host.Frames(1);
        Assert.True(Host.Find("LoginFailedMessage").activeSelf);
        Assert.False(Singleton<TwitchManager>.Instance.IsConnected());

        // logIn also fills the token field, so the same name now connects.
        logIn("Streamer");
        Assert.True(Singleton<TwitchManager>.Instance.IsConnected());
        Assert.False(Host.Find("TwitchLoginScreen").activeSelf);
        Assert.True(Host.Find("TwitchGameSetupScreen").activeInHierarchy);
        Assert.True(Host.Find("TwitchModeSidebar").activeSelf);
        // The label shows the login name lower-cased: "Streamer" becomes "streamer", the same
        // channel name that sent and the chatter request path use.
        Assert.Contains("TwitchUsernameLabel: streamer", Host.Screen());
        Assert.Contains("SubscribersGuaranteedPercentageLabel: 50%", Host.Screen());

        Host.Frames(10);
        // Sliding to 0.8 shows as 80% on the label. The toggle is clicked once, so it ends on,
        // which the reload below checks.
        Host.Slide("SubscribersGuaranteedSlider", 0.8f);
        Host.Click("AudienceVotesOnUpgradesToggle");
        Assert.Contains("SubscribersGuaranteedPercentageLabel: 80%", Host.Screen());

        // Logging out disconnects, returns to the login screen, hides the sidebar and empties the
        // username field.
        Host.Click("TwitchLogOutButton");
        Assert.False(Singleton<TwitchManager>.Instance.IsConnected());
        Assert.True(Host.Find("TwitchLoginScreen").activeInHierarchy);
        Assert.False(Host.Find("TwitchGameSetupScreen").activeSelf);
        Assert.False(Host.Find("TwitchModeSidebar").activeSelf);
        Assert.Equal("", Host.Find("TwitchUsernameInput").GetComponent<InputField>().text);
        Host.Click("TwitchExitButton");
        Assert.False(Host.Find("TwitchSetupScreen").activeSelf);

        // Restarting on the same save folder shows that the slider and toggle values set before
        // logging out were stored and come back after logging in again.
        Host.Start(SaveFolder);
        logIn("Streamer");
        Assert.Equal(0.8f, Host.Find("SubscribersGuaranteedSlider").GetComponent<Slider>().value);
        Assert.True(Host.Find("AudienceVotesOnUpgradesToggle").GetComponent<Toggle>().isOn);
        AssertNoExceptions();
    }

    [Fact]
    public void T2_StartTwitchGame()
    {
        startTwitchGame();

        Assert.Equal(GameMode.Twitch, Singleton<GameFlowManager>.Instance.GetCurrentGameMode());
        Assert.False(Host.Find("TitleScreenUI").activeSelf);
        // The bet pool display and sidebar show as soon as the game starts, but KillerBetLabel
        // stays hidden until a bet is placed, as T6 shows.
        Assert.True(Host.Find("TwitchKillerBetPoolDisplay").activeSelf);
        Assert.True(Host.Find("TwitchModeSidebar").activeSelf);
        Assert.False(Host.Find("KillerBetLabel").activeSelf);
        Assert.StartsWith("Endless", Singleton<LevelManager>.Instance.GetLastSpawnedLevelID());

        // The !enemies reply lists swordsman at 50, the same amount that spawning one costs in T5.
        Host.Chat("viewer", "!enemies");
        Host.Frames(1);
        Assert.True(sent("Enemies: swordsman (50)"));
        AssertNoExceptions();
    }

    [Fact]
    public void T3_ViewerCoins()
    {
        // Written by the listener task and read only after the polling loop and the finally block
        // have run.
        string path = null;
        // Port 0 lets the OS pick a free loopback port, which is then read back from
        // LocalEndpoint.
        var server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        // Serves exactly one connection. It reads once, keeps the second space-separated token of
        // the request line (from "GET /x HTTP/1.1" that is "/x"), and answers with a fixed JSON
        // chatter list that has one moderator and one viewer.
        Task.Run(() =>
        {
            using var client = server.AcceptTcpClient();
            var stream = client.GetStream();
            var buffer = new byte[4096];
            path = Encoding.ASCII.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length)).Split(' ')[1];
            string body = "{\"chatter_count\": 2, \"chatters\": {\"moderators\": [\"ModMike\"], \"viewers\": [\"lurker\"]}}";
            // Content-Length is body.Length, which equals the byte count because the body is
            // ASCII. Connection: close ends the exchange after this one reply.
            byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body);
            stream.Write(answer, 0, answer.Length);
        });
        // Maps tmi.twitch.tv to the listener's port, for example "tmi.twitch.tv=54321". It is set
        // before the game restarts.
        Environment.SetEnvironmentVariable("WWW_LOCAL_HOSTS", "tmi.twitch.tv=" + ((IPEndPoint)server.LocalEndpoint).Port);
        Host.Start(SaveFolder);
        // Read after the restart, so it is the currency manager of the running game.
        var currency = Singleton<TwitchCurrencyManager>.Instance;
        try
        {
            startTwitchGame();
            // The reply arrives on another thread, so frames keep advancing: the loop sleeps 5 ms
            // and steps one frame per pass, for up to 5 s of wall-clock time, until "lurker" from
            // the chatter list is known.
            for (var start = DateTime.Now; !currency.HasWatcherWithName("lurker") && DateTime.Now - start < TimeSpan.FromSeconds(5);)
            {
                Thread.Sleep(5);
                Host.Frames(1);
            }
        }
        finally
        {
            // Runs even if starting or polling throws, so the host mapping and the listener do not
            // outlive this test.
            Environment.SetEnvironmentVariable("WWW_LOCAL_HOSTS", null);
            server.Stop();
        }
        Assert.Equal("/group/user/streamer/chatters", path);
        Assert.True(currency.HasWatcherWithName("ModMike"));
        // chatters=2 is the chatter_count from the JSON reply.
        Assert.True(Logged("Analytics: TwitchChatInfo channel=streamer chatters=2 digits=1"));

        // Over the next 5.1 s, the listed lurker gains coins, and so do a viewer who only chatted
        // and a viewer who only joined.
        int lurkerCoins = coins("lurker");
        Host.Chat("viewer", "hello");
        Host.Join("Joiner");
        Host.Seconds(5.1f);
        Assert.True(coins("lurker") > lurkerCoins);
        Assert.True(coins("joiner") > 0);
        Assert.True(coins("viewer") > 0);

        Host.Chat("viewer", "!coins");
        Host.Frames(1);
        int viewerCoins = coins("viewer");
        Assert.True(sent("viewer - You have " + viewerCoins + " Danger Coins!"));
        // The streamer gives everyone 10 and then gives 5 more to "Viewer". The name is matched
        // regardless of case but echoed as typed. An unknown name is refused, and a non-streamer
        // may not use the command, so viewer ends at exactly viewerCoins + 15.
        Host.Chat("Streamer", "!givecoins 10");
        Host.Chat("Streamer", "!givecoins Viewer 5");
        Host.Chat("Streamer", "!givecoins nobody 5");
        Host.Chat("viewer", "!givecoins 1000");
        Host.Chat("viewer", "!commands");
        Host.Frames(1);
        Assert.Equal(viewerCoins + 15, coins("viewer"));
        Assert.True(sent("Everyone got 10 Danger Coins!"));
        Assert.True(sent("Viewer now has " + (viewerCoins + 15) + " Coins!"));
        Assert.True(sent("No such watcher: nobody"));
        Assert.True(sent("viewer - You can't use that command."));
        Assert.True(sent("Commands: !coins"));
        AssertNoExceptions();
    }

    [Fact]
    public void T4_CloneFromChat()
    {
        startTwitchGame();
        // 60 coins cover one clone at 50, which leaves 10.
        giveCoins("viewer", 60);

        Host.Chat("viewer", "!clone");
        Host.Frames(1);
        Assert.Equal(10, coins("viewer"));
        Assert.Equal(1, Singleton<CloneManager>.Instance.GetNumClones());
        Assert.True(sent("viewer <3 CLONE CREATED! <3"));
        Assert.Contains("CloneCreatedLabel: CLONE CREATED", Host.Screen());
        Assert.Contains("CloneCreatedUsernameLabel: by viewer", Host.Screen());
        // After 3 s exactly one neutral mover exists, which is the new clone.
        Host.Seconds(3f);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<FirstPersonMover>(), mover => mover.IsNeutral);

        // With 10 coins left the second request is refused, the cost and balance are quoted, and
        // the clone count stays at 1.
        Host.Chat("viewer", "!clone");
        Host.Frames(1);
        Assert.True(sent("viewer Clone Cost: 50, You have: 10"));
        Assert.Equal(1, Singleton<CloneManager>.Instance.GetNumClones());
        AssertNoExceptions();
    }

    [Fact]
    public void T5_SpawnEnemyFromChat()
    {
        startTwitchGame();
        giveCoins("viewer", 60);
        // Before the arena is entered, spawning is refused.
        Host.Chat("viewer", "!spawn swordsman");
        Host.Frames(1);
        Assert.True(sent("Spawning disabled right now."));

        enterArena();
        int enemies = Singleton<CharacterTracker>.Instance.GetEnemyCharacters().Count;
        int before = coins("viewer");
        Host.Chat("viewer", "!spawn swordsman");
        Host.Frames(1);
        // The 50 is taken at once and the reply quotes the remainder, for example 60 − 50 = 10.
        Assert.True(sent("viewer Spawning swordsman! Coins remaining: " + (before - 50)));
        Assert.Equal(before - 50, coins("viewer"));
        // Spawning also puts 25 on the killer bet for swordsman.
        Assert.Contains(Singleton<TwitchBettingManager>.Instance.GetKillerBetAmounts(), bet => bet.BetName == "swordsman" && bet.BetAmount == 25);
        Assert.Equal(1, UnityEngine.Object.FindObjectOfType<AudienceSpawnEnemyAnimator>().Container.childCount);

        // After 3 s the enemy has arrived and carries the viewer's name. After 3 s more the spawn
        // animator is gone.
        Host.Seconds(3f);
        Assert.Equal(enemies + 1, Singleton<CharacterTracker>.Instance.GetEnemyCharacters().Count);
        Assert.Contains("EnemyNameText: viewer", Host.Screen());
        Assert.Contains("BetNameLabel: swordsman", Host.Screen());
        Host.Seconds(3f);
        Assert.Null(UnityEngine.Object.FindObjectOfType<AudienceSpawnEnemyAnimator>());
        AssertNoExceptions();
    }

    [Fact]
    public void T6_BetOnTheKiller()
    {
        startTwitchGame();
        giveCoins("alice", 60);
        giveCoins("bob", 60);
        giveCoins("carol", 60);
        // carol spends 50 of her 60 on a clone, which later takes over from the killed player. Her
        // remaining 10 covers her bet.
        Host.Chat("carol", "!clone");
        int aliceCoins = coins("alice");
        int bobCoins = coins("bob");

        // Pool: swordsman 20 + 10 = 30 and bowman 10, so 40 in all. Bets come straight off the
        // balances.
        Host.Chat("alice", "!betkiller swordsman 20");
        Host.Chat("bob", "!betkiller bowman 10");
        Host.Chat("carol", "!betkiller swordsman 10");
        Host.Frames(1);
        Assert.True(sent("alice DxCat Bet Placed! DxCat"));
        Assert.Equal(aliceCoins - 20, coins("alice"));
        Assert.Equal(bobCoins - 10, coins("bob"));
        Assert.True(Host.Find("KillerBetLabel").activeSelf);
        string screen = Host.Screen();
        Assert.Contains("BetNameLabel: swordsman", screen);
        Assert.Contains("BetAmountLabel: 30", screen);
        Assert.Contains("BetNameLabel: bowman", screen);

        // The killer's SpawnID has capitals; the bets are on its lower-cased name.
        Character swordsman = Singleton<CharacterTracker>.Instance.GetEnemyCharacters().First(enemy => enemy.SpawnID == "Swordsman");
        FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
        // X.Kill(Y) kills X with Y as the killer, so here the swordsman kills the player and the
        // swordsman bets win.
        player.Kill(swordsman);
        Host.Frames(1);
        // alice put in 20 of the 30 on swordsman and is shown winning 27 of the 40 pool, so she
        // ends 7 above her balance before betting. bob's 10 is lost.
        Assert.Equal(aliceCoins + 7, coins("alice"));
        Assert.Equal(bobCoins - 10, coins("bob"));
        // Settling the bets clears them and hides the bet label.
        Assert.Empty(Singleton<TwitchBettingManager>.Instance.GetKillerBetAmounts());
        Assert.False(Host.Find("KillerBetLabel").activeSelf);
        Assert.Contains("WinningBetIDLabel: swordsman", Host.Screen());
        Assert.Contains("PrizePoolNumberLabel: 40", Host.Screen());
        Host.Seconds(3.5f);
        Assert.Contains("BetWinUsernameText: alice", Host.Screen());
        Assert.Contains("BetWinAmountText: 27", Host.Screen());
        Assert.Contains("BetWinUsernameText: carol", Host.Screen());

        // The clone takes over once the bet display is done (1 s after its 4 s: 0.5 s for each winner shown), not
        // after the usual 2 s; the first 2 s of either are in slow motion.
        Host.Seconds(3f);
        // At 6.5 s after the kill the old player is still current. At 7 s the clone has taken
        // over.
        Assert.Same(player, Singleton<CharacterTracker>.Instance.GetPlayer());
        Host.Seconds(0.5f);
        Assert.NotSame(player, Singleton<CharacterTracker>.Instance.GetPlayer());
        AssertNoExceptions();
    }

    [Fact]
    public void T7_EmotesAndCheers()
    {
        startTwitchGame();
        // Registers "Kappa" as emote 25, so a chat line containing that word spawns the sprite
        // named emote25.
        Host.Emote("Kappa", 25);
        Host.Chat("viewer", "so good Kappa");
        Host.Frames(1);
        var emote = UnityEngine.Object.FindObjectOfType<TwitchAudienceEmoteSprite>();
        Assert.Equal("emote25", emote.GetComponent<SpriteRenderer>().sprite.name);
        float y = emote.transform.position.y;
        Host.Seconds(1f);
        // The sprite rises more than one unit within a second.
        Assert.True(emote.transform.position.y > y + 1f);

        // "cheer100" in a message counts as a cheer of 100. It shows the amount, the user and the
        // particles for 100, and it is gone after 6 s.
        Host.Chat("viewer", "go robot cheer100");
        Host.Frames(1);
        var cheer = UnityEngine.Object.FindObjectOfType<AudienceCheerAnimator>();
        Assert.Equal("100", cheer.CheerAmountLabel.text);
        Assert.Contains("viewer", cheer.UsernameLabel.text);
        Assert.Equal(1, cheer.Container.childCount);
        Assert.True(cheer.Particles100.activeSelf);
        Host.Seconds(6f);
        Assert.Null(UnityEngine.Object.FindObjectOfType<AudienceCheerAnimator>());

        // More cheers at once than the audience has members: each is shown.
        for (int i = 0; i < 25; i++)
        {
            Host.Chat("viewer" + i, "go cheer100");
        }
        Host.Frames(1);
        Assert.Equal(25, UnityEngine.Object.FindObjectsOfType<AudienceCheerAnimator>().Length);
        AssertNoExceptions();
    }

    [Fact]
    public void T8_AudienceVotesOnEnemies()
    {
        // A fixed seed makes the offered enemy choices the same on every run.
        UnityEngine.Random.InitState(1);
        startTwitchGame();
        enterArena();
        // Killing every enemy wins the round and brings up the enemy vote.
        foreach (Character enemy in Singleton<CharacterTracker>.Instance.GetEnemyCharacters())
        {
            enemy.Kill(Singleton<CharacterTracker>.Instance.GetPlayer());
        }
        Host.Frames(1);
        Assert.True(Host.Find("TwitchEnemyVoteUI").activeSelf);

        Host.Chat("alice", "A");
        Host.Chat("bob", "A");
        Host.Frames(2);
        var displays = Host.Find("VoteDisplayContainer").GetComponentsInChildren<TwitchEnemyVoteDisplay>();
        Assert.Equal(new[] { "2/1", "0/1" }, displays.Select(display => display.PickedStatsLabel.text));

        // alice's new vote replaces her earlier one: each option now has one vote, and her name
        // appears under the second option.
        Host.Chat("alice", "B");
        Host.Frames(2);
        Assert.Equal(new[] { "1/1", "1/1" }, displays.Select(display => display.PickedStatsLabel.text));
        Assert.Contains("alice", displays[1].GetComponentInChildren<TwitchUsernameDisplay>().GetComponent<Text>().text);

        // Continue closes the vote. The lift then goes to the upgrade room.
        Host.Click("VoteContinueButton");
        Assert.False(Host.Find("TwitchEnemyVoteUI").activeSelf);
        Host.Seconds(2f);
        Host.Touch(Host.Find("Lift"), Singleton<CharacterTracker>.Instance.GetPlayer().gameObject);
        Host.Seconds(6f);
        Assert.Equal(ArenaLiftPosition.UpgradeRoom, Singleton<ArenaLiftManager>.Instance.GetLiftTarget());
        AssertNoExceptions();
    }

    [Fact]
    public void SpawnCommandRefusals()
    {
        startTwitchGame();
        enterArena();
        // Each viewer chats first so that the streamer's !givecoins 100 reaches all four.
        foreach (string viewer in new[] { "v1", "v2", "v3", "v4" })
        {
            Host.Chat(viewer, "hi");
        }
        Host.Chat("Streamer", "!givecoins 100");
        // v1 triggers each refusal in turn: no enemy named, an unknown name, summoner at 125
        // against 100 coins, and a second spawn in one round after the first swordsman succeeds.
        // v2 and v3 succeed, and v4 hits the limit of 3 per level.
        Host.Chat("v1", "!spawn");
        Host.Chat("v1", "!spawn dragon");
        Host.Chat("v1", "!spawn summoner");
        Host.Chat("v1", "!spawn swordsman");
        Host.Chat("v1", "!spawn swordsman");
        Host.Chat("v2", "!spawn swordsman");
        Host.Chat("v3", "!spawn swordsman");
        Host.Chat("v4", "!spawn swordsman");
        Host.Frames(1);

        Assert.True(sent("v1 Command usage: !spawn [enemyType]"));
        Assert.True(sent("v1 No such enemy: dragon"));
        Assert.True(sent("v1 Cost: 125, You have: "));
        Assert.True(sent("v1 You can only spawn one enemy per round!"));
        Assert.True(sent("v4 Max enemies spawned this level! (3)"));
        Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<AudienceSpawnEnemyAnimator>().Length);
        AssertNoExceptions();
    }

    [Fact]
    public void BetAndCloneRefusalsAndEnvironmentKill()
    {
        // This seed picks the saw blade level that the later part needs.
        UnityEngine.Random.InitState(2);
        startTwitchGame();
        giveCoins("viewer", 250);
        // Refused in turn: no amount, an unknown enemy, an amount below the 5 minimum, and 1000
        // against 250. The bet of 10 on "other" is accepted.
        Host.Chat("viewer", "!betkiller swordsman");
        Host.Chat("viewer", "!betkiller dragon 10");
        Host.Chat("viewer", "!betkiller swordsman lots");
        Host.Chat("viewer", "!betkiller swordsman 2");
        Host.Chat("viewer", "!betkiller swordsman 1000");
        Host.Chat("viewer", "!betkiller other 10");
        // Of the four requests three succeed at 50 each, and the fourth hits the limit, which
        // leaves 250 − 10 − 150 = 90 coins.
        for (int i = 0; i < 4; i++)
        {
            Host.Chat("viewer", "!clone");
        }
        Host.Frames(1);

        Assert.True(sent("viewer Command usage: !betkiller [enemyType] [coinAmount]"));
        Assert.True(sent("viewer No such enemy: dragon"));
        Assert.True(sent("viewer Minimum bet: 5 Danger Coins."));
        Assert.True(sent("viewer Bet too big: 1000, You have: "));
        Assert.True(sent("viewer Max clones reached!"));
        Assert.Equal(3, Singleton<CloneManager>.Instance.GetNumClones());

        // The player stands in the saw blade's way (the level is EndlessBronze2's saw blade level).
        enterArena();
        int before = coins("viewer");
        FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
        SawBlade blade = UnityEngine.Object.FindObjectOfType<SawBlade>();
        // For up to 60 frames the player is placed 0.8 below the blade and every voxel chunk
        // touches the cut area, stopping once the player dies.
        for (int i = 0; i < 60 && player.IsAlive(); i++)
        {
            player.transform.position = blade.transform.position + new Vector3(0f, -0.8f, 0f);
            foreach (var chunk in player.GetComponentsInChildren<PicaVoxel.Chunk>())
            {
                Host.Touch(Host.Find("SawBladeCutArea"), chunk.gameObject);
            }
            Host.Frames(1);
        }
        Assert.False(player.IsAlive());
        // Death by the environment settles as "other". As the only bettor, viewer gets the whole
        // pool of 10 back.
        Assert.Equal(before + 10, coins("viewer"));
        Assert.Contains("WinningBetIDLabel: other", Host.Screen());
        AssertNoExceptions();
    }

    // A line that the game sent to the streamer's chat.
    private static bool sent(string text)
    {
        // "streamer" is the lower-cased login name used by startTwitchGame.
        return Logged("[chat #streamer] " + text);
    }

    private static int coins(string viewer)
    {
        return Singleton<TwitchCurrencyManager>.Instance.GetNumCoins(viewer);
    }

    private static void giveCoins(string viewer, int coins)
    {
        // The viewer chats first so the game knows them. !givecoins refuses names it does not
        // know, as T3 shows with "nobody".
        Host.Chat(viewer, "hi");
        Host.Chat("Streamer", "!givecoins " + viewer + " " + coins);
        Host.Frames(1);
    }

    private static void enterArena()
    {
        // After the 6 s lift ride, the arena tutorial overlay is dismissed.
        Host.Touch(Host.Find("Lift"), Singleton<CharacterTracker>.Instance.GetPlayer().gameObject);
        Host.Seconds(6f);
        Host.Click("TutorialOverlayOKButton");
        Host.Frames(1);
    }

    private static void logIn(string streamer)
    {
        Host.Click("TwitchButton");
        Host.Type("TwitchUsernameInput", streamer);
        Host.Type("TwitchAuthTokenInput", "oauth:secret");
        Host.Click("TwitchLoginButton");
        Host.Frames(1);
    }

    private static void startTwitchGame()
    {
        logIn("Streamer");
        Host.Click("TwitchStartButton");
        // Two frames let the start click take effect before tests check the game mode and level.
        Host.Frames(2);
    }
}
