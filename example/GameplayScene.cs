using System.Collections.Generic;
using UnityEngine;

// The "Gameplay" scene, built in code: the objects Unity would load from the scene file, with their inspector values.
// The parts are in the GameplayScene.*.cs files. Prefabs are kept under an inactive holder, out of play until
// instantiated. Art is a blank placeholder; voxel robots are small boxes of voxels.
public static partial class GameplayScene
{
    public const string Name = "Gameplay";

    private static Transform _prefabs;

    public static void Load()
    {
        Engine.RegisterScene(Name, build);
        Engine.LoadScene(Name);
    }

    private static void build()
    {
        _prefabs = node("Prefabs").transform;
        _prefabs.gameObject.SetActive(false);

        buildManagers();
        buildAudioAndSpeech();
        buildRobots();
        buildWorld();
        buildLevels();
        buildUpgrades();
        buildUI();
    }

    // Every manager that the code reaches through Singleton<T>, one object each.
    private static void buildManagers()
    {
        add<GlobalEventManager>("GlobalEventManager");
        add<DelegateScheduler>("DelegateScheduler");
        add<DataRepository>("DataRepository");
        add<GameDataManager>("GameDataManager");
        add<SettingsManager>("SettingsManager");
        add<MetagameProgressManager>("MetagameProgressManager");
        add<ErrorManager>("ErrorManager");
        add<AnalyticsManager>("AnalyticsManager");
        add<DebugManager>("DebugManager");
        add<InputManager>("InputManager");
        add<VersionNumberManager>("VersionNumberManager");
        add<TimeManager>("TimeManager").PausedTimeScale = 0f;
        add<CharacterTracker>("CharacterTracker");
        add<AIManager>("AIManager");
        add<CloneManager>("CloneManager");
        add<UpgradeManager>("UpgradeManager");
        add<LevelManager>("LevelManager");
        add<EndlessModeManager>("EndlessModeManager");
        add<ArenaLiftManager>("ArenaLiftManager");
        add<CutSceneManager>("CutSceneManager");
        add<EmperorArrivalManager>("EmperorArrivalManager");
        add<ReturnToElevatorManager>("ReturnToElevatorManager");
        add<EnemyFactory>("EnemyFactory");
        add<ProjectileManager>("ProjectileManager");
        add<AttackManager>("AttackManager");
        add<SeveredVolumeGenerator>("SeveredVolumeGenerator");
        add<VoxelMaterialManager>("VoxelMaterialManager").PulsingMaterials = new VoxelMaterialGlowPulse[0];
        add<SwordLineRenderManager>("SwordLineRenderManager").Renderers = new SwordLineRenderer[0];
        add<GarbageManager>("GarbageManager");
        add<FloorSpikeManager>("FloorSpikeManager");
        add<AudioManager>("AudioManager");
        add<AudioLibrary>("AudioLibrary");
        add<SpeechAudioManager>("SpeechAudioManager");
        add<EnemySpeechManager>("EnemySpeechManager");
        add<DynamicCommentaryManager>("DynamicCommentaryManager");
        add<HumanFactsManager>("HumanFactsManager");
        add<TwitchManager>("TwitchManager").ChatClient = add<TwitchChatClient>("TwitchChatClient");
        add<TwitchCurrencyManager>("TwitchCurrencyManager");
        add<TwitchEnemySpawnManager>("TwitchEnemySpawnManager");
        add<TwitchBettingManager>("TwitchBettingManager");
        add<TwitchAudienceEmoteManager>("TwitchAudienceEmoteManager");
        add<GameFlowManager>("GameFlowManager");
    }

    // A new active object under the parent (at the root when there is none), at a local position.
    private static GameObject node(string name, Transform parent = null, Vector3 localPosition = default(Vector3))
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    private static T add<T>(string name, Transform parent = null, Vector3 localPosition = default(Vector3)) where T : Component
    {
        return node(name, parent, localPosition).AddComponent<T>();
    }

    // The root of a prefab: kept out of play until it is instantiated.
    private static GameObject prefab(string name)
    {
        return node(name, _prefabs);
    }

    private static PooledPrefab pool(Component prefab, int maxCount = 0)
    {
        return new PooledPrefab { Prefab = prefab.transform, MaxCount = maxCount };
    }

    private static BoxCollider box(GameObject go, Vector3 size, bool isTrigger = false)
    {
        var collider = go.AddComponent<BoxCollider>();
        collider.size = size;
        collider.isTrigger = isTrigger;
        return collider;
    }
}
