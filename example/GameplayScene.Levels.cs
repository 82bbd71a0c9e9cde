/*
 * Builds the level content of the scene. It registers four level prefabs under "Levels/", adds a
 * hazard to three of them, and lists the story and endless levels that use them. It also sets the
 * difficulty tier labels and tunes the game flow, elevator-return and Twitch managers. It runs
 * after buildManagers, so every Singleton instance it reaches already exists. Each hazard builder
 * must get the transform that levelsPrefab returns, so that the hazard becomes part of that
 * registered prefab.
 */
using System.Collections.Generic;
using UnityEngine;

public static partial class GameplayScene
{
    private static void buildLevels()
    {
        // The level prefabs: each has the same spawn points; three add a hazard.
        levelsPrefab("ArenaLevel");
        // The hazard builders hang their objects under this transform, so the saw blade spawner
        // and its end point ship with every copy of the SawBladeLevel prefab.
        buildSawBladeLevel(levelsPrefab("SawBladeLevel"));
        buildFloorSpikeLevel(levelsPrefab("FloorSpikeLevel"));
        buildJumpPadLevel(levelsPrefab("JumpPadLevel"));

        // These short aliases keep the level lists readable; a type listed twice means two enemies
        // of it.
        const EnemyType sword = EnemyType.Swordsman, bow = EnemyType.Bowman, mortar = EnemyType.MortarWalker, summon = EnemyType.SummonWalker;
        var levels = Singleton<LevelManager>.Instance;
        levels.StoryLevels = new[]
        {
            levelsDescription("Story1", "ArenaLevel", DifficultyTier.None, MetagameProgress.None, sword, sword),
            levelsDescription("Story2", "SawBladeLevel", DifficultyTier.None, MetagameProgress.None, sword, sword, bow),
            levelsDescription("Story3", "FloorSpikeLevel", DifficultyTier.None, MetagameProgress.None, sword, sword, bow, bow),
            levelsDescription("Story4", "JumpPadLevel", DifficultyTier.None, MetagameProgress.EmperorArrived, sword, bow, mortar),
            levelsDescription("Story5", "SawBladeLevel", DifficultyTier.None, MetagameProgress.None, sword, sword, mortar, summon),
        };
        // Index 4 is Story5. The tag is added after construction because levelsDescription always
        // starts with an empty tag list.
        levels.StoryLevels[4].LevelTags.Add(LevelTags.FinalLevel);
        levels.EndlessLevels = new[]
        {
            levelsDescription("EndlessBronze1", "JumpPadLevel", DifficultyTier.Bronze, MetagameProgress.None, sword, sword),
            levelsDescription("EndlessBronze2", "SawBladeLevel", DifficultyTier.Bronze, MetagameProgress.None, sword, bow),
            levelsDescription("EndlessSilver1", "FloorSpikeLevel", DifficultyTier.Silver, MetagameProgress.None, sword, sword, bow),
            levelsDescription("EndlessSilver2", "SawBladeLevel", DifficultyTier.Silver, MetagameProgress.None, sword, mortar),
            levelsDescription("EndlessGold1", "ArenaLevel", DifficultyTier.Gold, MetagameProgress.None, sword, sword, bow, bow, summon),
            levelsDescription("EndlessDiamond1", "FloorSpikeLevel", DifficultyTier.Diamond, MetagameProgress.None, sword, sword, sword, bow, bow, mortar, summon),
        };

        // There is one entry for each tier except None, which only the story levels use. The
        // sprites are blank placeholders; the colours tell the tiers apart.
        Singleton<EndlessModeManager>.Instance.DifficultyDescriptions = new[]
        {
            new DifficultyDescription { Tier = DifficultyTier.Bronze, LabelSprite = new Sprite(), TextColor = new Color(0.8f, 0.5f, 0.2f) },
            new DifficultyDescription { Tier = DifficultyTier.Silver, LabelSprite = new Sprite(), TextColor = new Color(0.75f, 0.75f, 0.8f) },
            new DifficultyDescription { Tier = DifficultyTier.Gold, LabelSprite = new Sprite(), TextColor = new Color(1f, 0.8f, 0.1f) },
            new DifficultyDescription { Tier = DifficultyTier.Diamond, LabelSprite = new Sprite(), TextColor = new Color(0.5f, 0.9f, 1f) },
        };

        var gameFlow = Singleton<GameFlowManager>.Instance;
        // All three values are seconds after a round ends, so the announcer speaks at 0.5, victory
        // music starts at 1.5 and the commentator speaks at 2.
        gameFlow.CommentatorDelayAfterRoundEnd = 2f;
        gameFlow.AnnouncerDelayAfterRoundEnd = 0.5f;
        gameFlow.VictoryMusicDelayAfterRoundEnd = 1.5f;

        var returnToElevator = Singleton<ReturnToElevatorManager>.Instance;
        returnToElevator.StartBetweenElevatorReturnAudio = 10f;
        returnToElevator.WaitBetweenElevatorReturnAudio = 10f;
        returnToElevator.NumAnnouncementsToStartNagging = 2;

        var currency = Singleton<TwitchCurrencyManager>.Instance;
        currency.SecondsBetweenCoinIncreases = 5f;
        currency.SecondsBetweenSaving = 5f;
        var twitchSpawn = Singleton<TwitchEnemySpawnManager>.Instance;
        twitchSpawn.CloneCost = 50;
        twitchSpawn.MaxClones = 3;
        twitchSpawn.MaxEnemiesPerRound = 3;
        Singleton<TwitchBettingManager>.Instance.EnvironmentKillerID = "other";
        Singleton<TwitchBettingManager>.Instance.MinBet = 5;
        var emotes = Singleton<TwitchAudienceEmoteManager>.Instance;
        emotes.EmoteSpawnOffset = new Vector3(0f, 2f, 0f);
        emotes.ForwardOffset = 1f;
        emotes.RightOffset = 3f;
        emotes.CheerTimePerBit = 0.05f;
        Singleton<TwitchManager>.Instance.DefaultSubscribersGuaranteedSelection = 0.5f;
    }

    // One enemy type a count; the counts are the number of times each type is listed.
    private static LevelDescription levelsDescription(string id, string prefabName, DifficultyTier tier, MetagameProgress trigger, params EnemyType[] enemies)
    {
        // The counts keep the order in which each type first appears; for example, (sword, sword,
        // bow) gives Swordsman 2, then Bowman 1.
        var counts = new List<EnemyCount>();
        foreach (var type in enemies)
        {
            var count = counts.Find(c => c.EnemyType == type);
            if (count == null)
            {
                // A new entry starts at Count 0, so the increment below makes its first occurrence
                // count 1.
                counts.Add(count = new EnemyCount { EnemyType = type });
            }
            count.Count++;
        }
        // The "Levels/" prefix matches the key that levelsPrefab registers. Each level gets its
        // own tag list, so tagging one level leaves the others untouched.
        return new LevelDescription { LevelID = id, PrefabName = "Levels/" + prefabName, EnemyCounts = counts, LevelTags = new List<LevelTags>(), DifficultyTier = tier, ProgressTrigger = trigger };
    }

    // A level prefab, registered under Levels/<name>, with spawn points facing the lift (towards -z): three swordsmen,
    // two bowmen (the second waits for the player to enter its BowmanAITrigger), a mortar walker and a summon walker.
    private static Transform levelsPrefab(string name)
    {
        var level = prefab(name);
        // This key is the PrefabName that levelsDescription builds, so a description's prefab name
        // finds this object.
        Resources.Register("Levels/" + name, level);
        void spawn(EnemyType type, Vector3 position, EnableAITrigger trigger = null)
        {
            var point = add<SpawnPoint>(type + "Spawn", level.transform, position);
            // A yaw of 180 degrees turns each spawn point to face -z, towards the lift.
            point.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
            point.EnemyType = type;
            // Spawns called without a trigger get null here.
            point.ActivationTrigger = trigger;
        }
        spawn(EnemyType.Swordsman, new Vector3(-3f, 0f, 6f));
        spawn(EnemyType.Swordsman, new Vector3(3f, 0f, 6f));
        spawn(EnemyType.Swordsman, new Vector3(0f, 0f, 9f));
        spawn(EnemyType.Bowman, new Vector3(-8f, 0f, 10f));
        // The trigger has to exist before the second bowman's spawn point, which is given it. Its
        // 6 by 3 by 6 trigger box is centred at (6, 1, 4), in front of that bowman at (8, 0, 10).
        var trigger = add<EnableAITrigger>("BowmanAITrigger", level.transform, new Vector3(6f, 1f, 4f));
        box(trigger.gameObject, new Vector3(6f, 3f, 6f), true);
        spawn(EnemyType.Bowman, new Vector3(8f, 0f, 10f), trigger);
        spawn(EnemyType.MortarWalker, new Vector3(0f, 0f, 12f));
        spawn(EnemyType.SummonWalker, new Vector3(-6f, 0f, 12f));
        return level.transform;
    }

    // A hazard's cutting edge from edge1 to edge2 (local), cutting only robots that the environment can damage.
    private static BladeCutArea levelsEnvironmentBlade(GameObject go, Vector3 edge1, Vector3 edge2)
    {
        var blade = go.AddComponent<BladeCutArea>();
        blade.IsEnvironmentBlade = true;
        // The edge points are child nodes, so the cutting edge moves and turns with its object.
        blade.EdgePoint1 = node("EdgePoint1", go.transform, edge1).transform;
        blade.EdgePoint2 = node("EdgePoint2", go.transform, edge2).transform;
        return blade;
    }

    // A saw blade that goes back and forth across the arena (SawBlade(Clone), its cutting edge SawBladeCutArea).
    private static void buildSawBladeLevel(Transform level)
    {
        // The blade's root sits under the inactive prefab holder; the level holds only the
        // spawner, which refers to it through SawBladePrefab.
        var sawBlade = prefab("SawBlade").AddComponent<SawBlade>();
        box(sawBlade.gameObject, new Vector3(1.6f, 1.6f, 0.2f), true);
        sawBlade.BladeRotator = add<Rotator>("SawBladeRotor", sawBlade.transform);
        sawBlade.BladeRotator.RotationSpeed = new Vector3(0f, 0f, 600f);
        // The cut area is a child of the rotor, so it spins at the rotor's 600 degrees per second
        // around z. Its edge from -0.8 to 0.8 on x spans the 1.6-wide box.
        var cutArea = node("SawBladeCutArea", sawBlade.BladeRotator.transform);
        box(cutArea, new Vector3(1.6f, 1.6f, 0.2f), true);
        sawBlade.CutAreas = new[] { levelsEnvironmentBlade(cutArea, new Vector3(-0.8f, 0f, 0f), new Vector3(0.8f, 0f, 0f)) };
        sawBlade.CutAreas[0].StartEnabled = true;

        var spawner = add<SawBladeSpawner>("SawBladeSpawner", level, new Vector3(-8f, 0.8f, 3f));
        spawner.SawBladePrefab = sawBlade;
        spawner.MoveTime = 3f;
        // The blade runs from x = -8 at the spawner to x = 8 at this node, 16 units at z = 3, with
        // MoveTime set to 3.
        spawner.MoveToTransform = node("SawBladeEnd", level, new Vector3(8f, 0.8f, 3f)).transform;
    }

    // A panel that stabs a row of spikes up one after another (FloorSpikePanel, FloorSpike1..4), and a spike plane
    // whose waves stab pooled spikes up over its left half.
    private static void buildFloorSpikeLevel(Transform level)
    {
        var panel = add<FloorSpikePanel>("FloorSpikePanel", level, new Vector3(0f, 0f, 2f));
        box(panel.gameObject, new Vector3(2f, 0.2f, 2f), true);
        panel.WaitBetweenSpikes = 0.15f;
        panel.WaitBeforeNextActivation = 2f;
        panel.Spikes = new FloorSpike[4];
        for (int i = 0; i < panel.Spikes.Length; i++)
        {
            // With i from 0 to 3, the spikes are named FloorSpike1 to FloorSpike4 and stand at z =
            // 4, 5, 6 and 7, one unit apart, in front of the panel at z = 2.
            var spike = panel.Spikes[i] = add<FloorSpike>("FloorSpike" + (i + 1), level, new Vector3(0f, -0.2f, 4f + i));
            // A 1-high box with its centre at -0.5 spans local y from -1 to 0, the same span as
            // the blade edge below.
            box(spike.gameObject, new Vector3(0.3f, 1f, 0.3f), true).center = new Vector3(0f, -0.5f, 0f);
            levelsEnvironmentBlade(spike.gameObject, Vector3.zero, new Vector3(0f, -1f, 0f));
            // A spike moves between y = -0.2 and y = 1, a travel of 1.2 units, with UpTime 0.1
            // against DownTime 0.5.
            spike.MinY = -0.2f;
            spike.MaxY = 1f;
            spike.UpTime = 0.1f;
            spike.DownTime = 0.5f;
            // Every spike starts inactive.
            spike.gameObject.SetActive(false);
        }

        var plane = add<FloorSpikePlane>("FloorSpikePlane", level);
        box(plane.gameObject, new Vector3(16f, 0.2f, 16f), true);
        // An 8-wide area centred at x = -4 covers x from -8 to 0, the left half of the 16-wide
        // plane. Spike positions are offset 2 units in x and z.
        var area = add<FloorSpikeArea>("FloorSpikeArea", level, new Vector3(-4f, 0f, 0f));
        box(area.gameObject, new Vector3(8f, 1f, 16f), true);
        plane.SpikeAreas = new[] { area };
        plane.SpikePosOffsetX = 2f;
        plane.SpikePosOffsetZ = 2f;
        plane.TimeBetweenWaves = 10f;
        plane.ChanceForSpike = 0.3f;
        plane.TimeToTraverseArena = 3f;
    }

    // A jump pad (JumpPad(Clone)) that launches whoever lands on it.
    private static void buildJumpPadLevel(Transform level)
    {
        var jumpPad = prefab("JumpPad").AddComponent<JumpPad>();
        // Unlike the other hazard colliders this box is not a trigger, so it is solid to whatever
        // lands on it.
        box(jumpPad.gameObject, new Vector3(2f, 0.3f, 2f));
        jumpPad.RepulseVFX = add<ParticleSystem>("JumpPadVFX", jumpPad.transform);

        // The pad appears at (-5, 0, 0) in the level, and VelocityMagnitude sets how hard it
        // launches.
        var spawner = add<JumpPadSpawner>("JumpPadSpawner", level, new Vector3(-5f, 0f, 0f));
        spawner.Prefab = jumpPad.transform;
        spawner.VelocityMagnitude = 18f;
    }
}
