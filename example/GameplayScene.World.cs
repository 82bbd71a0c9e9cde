/*
 * Builds the fixed scene at startup. It adds the world root markers, the arena floor and a catch
 * volume far below, then calls one builder each for cameras, the lift and lower rooms, the garbage
 * system, the audience and the commentary speakers. Each builder creates nodes and components,
 * sets their tuning values and hands the results to the matching singleton manager. Several
 * builders also set up prefabs and pools: floor spikes, audience sections, cheers, enemy flyers,
 * name tags and emotes. Positions in the comments below are worked out from each parent's position
 * plus the local offsets given here.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The fixed places: the arena (its floor's centre is the world origin, 40 m a side, level content faces the lift
// from +z), the lift shaft under its south side with the upgrade room (y = -20) and the start area (y = -40), the
// garbage room east of the arena, the audience stands west and south, the commentator booth north.
public static partial class GameplayScene
{
    private static void buildWorld()
    {
        add<WorldRoot>("WorldRoot");
        add<LevelSpecificWorldRoot>("LevelSpecificWorldRoot");
        add<GarbageWorldRoot>("GarbageWorldRoot");

        // A 1 m thick box centred at y = -0.5 has its top face at y = 0. The 40 m side spans x and
        // z from -20 to 20.
        worldBox("ArenaFloor", null, new Vector3(0f, -0.5f, 0f), new Vector3(40f, 1f, 40f)).tag = Tags.Environment;
        // The trigger spans y -61 to -59 and 400 m on each side, so it lies below the start area
        // at y = -40 and under every room built here.
        worldBox("FalloutCatcher", null, new Vector3(0f, -60f, 0f), new Vector3(400f, 2f, 400f), true).AddComponent<FalloutCatcher>();

        // The arena camera updates before the lift: the enemy preview that the lift's arrival starts reads the enemies
        // spawned with it once they have started, in the next frame.
        buildWorldCameras();
        buildWorldLiftAndRooms();
        buildWorldGarbage();
        buildWorldAudience();
        buildWorldSpeakers();

        // At z = 40 the cruiser is 20 m beyond the arena's north edge, and it sits 40 m up.
        Singleton<EmperorArrivalManager>.Instance.BattleCruiser = node("BattleCruiser", null, new Vector3(0f, 40f, 40f));
        var cutScenes = Singleton<CutSceneManager>.Instance;
        cutScenes.Ghost = node("Ghost", null, new Vector3(24f, 0f, 4f));
        cutScenes.ConstructionTime = 3f;

        // Spike prefab: it moves between local heights -1 and 0.8, rising in 0.15 s and sinking in
        // 0.5 s.
        var spike = prefab("FloorSpike").AddComponent<FloorSpike>();
        spike.MinY = -1f;
        spike.MaxY = 0.8f;
        spike.UpTime = 0.15f;
        spike.DownTime = 0.5f;
        // The 1 m tall trigger is centred 0.5 m below the spike's origin, so it covers local y -1
        // to 0, the same span as the blade edge below.
        box(spike.gameObject, new Vector3(0.3f, 1f, 0.3f), true).center = new Vector3(0f, -0.5f, 0f);
        var spikeBlade = spike.gameObject.AddComponent<BladeCutArea>();
        spikeBlade.IsEnvironmentBlade = true;
        // The cutting edge runs from SpikeTip at the spike's origin to SpikeBase 1 m beneath it.
        spikeBlade.EdgePoint1 = node("SpikeTip", spike.transform).transform;
        spikeBlade.EdgePoint2 = node("SpikeBase", spike.transform, new Vector3(0f, -1f, 0f)).transform;
        // Pool of 100 spike instances built from the prefab configured above.
        Singleton<FloorSpikeManager>.Instance.FloorSpikePool = pool(spike, 100);
    }

    private static void buildWorldLiftAndRooms()
    {
        var flow = Singleton<GameFlowManager>.Instance;
        flow.StartRoomSpawnPoint = node("StartRoomSpawnPoint", null, new Vector3(0f, -40f, -19f)).transform;
        flow.UpgradeRoomSpawnPoint = node("UpgradeRoomSpawnPoint", null, new Vector3(0f, -20f, -12f)).transform;
        flow.ArenaPlayerRestorePosition = node("ArenaPlayerRestorePosition", null, new Vector3(0f, 0f, -12f)).transform;
        // Top face at y = -40 under the spawn point. The 10 m square spans z -24 to -14, so it
        // also contains the lift's start-area stop at z = -16.
        worldBox("StartAreaFloor", null, new Vector3(0f, -40.5f, -19f), new Vector3(10f, 1f, 10f)).tag = Tags.Environment;
        // Spans x -12 to 12 and z -24 to -6. That area holds the room spawn point (z -12), the
        // lift stop (z -16), the upgrade station (z -8) and the clone area (x -7, z -18).
        worldBox("UpgradeRoomFloor", null, new Vector3(0f, -20.5f, -15f), new Vector3(24f, 1f, 18f)).tag = Tags.Environment;

        var lifts = Singleton<ArenaLiftManager>.Instance;
        lifts.StartAreaPosition = node("LiftStartAreaPosition", null, new Vector3(0f, -40f, -16f)).transform;
        lifts.UpgradeRoomPosition = node("LiftUpgradeRoomPosition", null, new Vector3(0f, -20f, -16f)).transform;
        // All three lift stops share x = 0, z = -16 and differ only in height (-40, -20, 0). The
        // arena stop is 4 m inside the arena's south edge at z = -20.
        lifts.ArenaPosition = node("LiftArenaPosition", null, new Vector3(0f, 0f, -16f)).transform;
        lifts.PushEnemiesRadius = 4f;
        // The lift is placed at the upgrade-room stop.
        lifts.Lift = add<ArenaLift>("Lift", null, lifts.UpgradeRoomPosition.position);
        // Going up takes 5 s and going down takes 4 s, each after a 0.5 s delay.
        lifts.Lift.MoveUpHash = new ITweenHash { Delay = 0.5f, TimeToTravel = 5f };
        lifts.Lift.MoveDownHash = new ITweenHash { Delay = 0.5f, TimeToTravel = 4f };
        lifts.Lift.gameObject.AddComponent<ITweenMover>();
        // The 4×3×4 trigger is raised by 1.5 m, so it spans from the lift floor up to 3 m over the
        // lift's footprint.
        box(lifts.Lift.gameObject, new Vector3(4f, 3f, 4f), true).center = new Vector3(0f, 1.5f, 0f);
        // A 0.2 m slab centred 0.1 m below the lift origin puts the walking surface exactly at the
        // origin.
        worldBox("LiftFloor", lifts.Lift.transform, new Vector3(0f, -0.1f, 0f), new Vector3(4f, 0.2f, 4f)).tag = Tags.Environment;

        // The upgrade robot faces the lift a few steps north of it, out of reach from the shaft (its reach is measured
        // across the floor, at any height); animation events come to UpgradeRobot (ReparentPlayerCamera,
        // ReleasePlayerAfterUpgrade, ReleasePlayerAfterClone, StartWelding, StopWelding).
        var station = add<UpgradeStation>("UpgradeStation", null, new Vector3(0f, -20f, -8f));
        // Yaw 180 turns the station toward -z, facing the lift at z = -16. The local +1.5 z offset
        // of PressETarget therefore lands at world z = -9.5.
        station.transform.eulerAngles = new Vector3(0f, 180f, 0f);
        station.PressETarget = node("UpgradePressETarget", station.transform, new Vector3(0f, 0f, 1.5f)).transform;
        // The station is at z = -8 and the lift at z = -16, 8 m apart, which is beyond this 5 m
        // activation range.
        station.MaxActivationDistance = 5f;
        station.RobotSpine = add<ITweenMover>("UpgradeRobotSpine", station.transform, new Vector3(0f, 1.5f, 0f));
        station.FacePlayerHash = new ITweenHash { TimeToTravel = 0.5f };
        station.FaceForwardHash = new ITweenHash { Delay = 0.5f, TimeToTravel = 0.5f };
        // The hand hangs from the spine, so it follows the spine's tweens when the robot turns
        // toward the player.
        station.PlayerHandParent = node("UpgradeRobotHand", station.RobotSpine.transform, new Vector3(0f, 0.5f, 1.5f)).transform;
        station.MoveToHandTime = 0.5f;
        // The local position (0, 2, 4) under the rotated station puts the camera at world z = -12.
        // The local yaw of 180 adds to the station's 180 to give world yaw 0, so the camera looks
        // back north at the robot, pitched down 10 degrees.
        station.UpgradeCamera = node("UpgradeCamera", station.transform, new Vector3(0f, 2f, 4f)).transform;
        station.UpgradeCamera.localEulerAngles = new Vector3(10f, 180f, 0f);
        station.CameraMoveTime_Grab = 1f;
        station.CameraMoveTime_Release = 0.8f;
        station.CameraMoveTime_ReleaseAfterUpgrade = 0.8f;
        station.CameraMoveTime_Clone = 1f;
        station.WaitBetweenGrabs = 1f;
        // The available and not-available labels are created at the same spot, 4 m above the
        // station.
        station.UpgradeAvailableLabel = node("UpgradeAvailableLabel", station.transform, new Vector3(0f, 4f, 0f));
        station.UpgradeNotAvailableLabel = node("UpgradeNotAvailableLabel", station.transform, new Vector3(0f, 4f, 0f));
        // The robot is a child of the spine, so the spine's rotation carries the animated robot
        // with it.
        var robot = add<UpgradeRobotAnimator>("UpgradeRobot", station.RobotSpine.transform);
        robot.UpgradeStation = station;
        station.RobotAnimator = robot.gameObject.AddComponent<Animator>();

        // The "Press E" prompt, a screen-space label over the station; hidden until the player comes near.
        var pressE = node("UpgradePressE");
        // The prompt starts inactive when it is created.
        pressE.SetActive(false);
        pressE.AddComponent<FollowWorldTransform>().TargetTransform = station.PressETarget;
        pressE.AddComponent<Animator>();
        pressE.AddComponent<Text>().text = "Press E to upgrade";
        station.UpgradePressE = pressE;

        var cloneArea = add<CloneArea>("CloneArea", null, new Vector3(-7f, -20f, -18f));
        cloneArea.DoorAnimator = add<Animator>("CloneRoomDoor", cloneArea.transform, new Vector3(-1.5f, 0f, 0f));
        // The collider is a child of the door's transform, so it moves with the door animation. It
        // is 0.3 m thick and 3 m wide across z.
        cloneArea.DoorCollider = worldBox("CloneRoomDoorCollider", cloneArea.DoorAnimator.transform, new Vector3(0f, 1.5f, 0f), new Vector3(0.3f, 3f, 3f));
        cloneArea.PlayerSpawnPoint = node("CloneSpawnPoint", cloneArea.transform, new Vector3(-4f, 0f, 0f)).transform;
        cloneArea.PlayerEndPoint = node("CloneEndPoint", cloneArea.transform, new Vector3(1f, 0f, -4f)).transform;
        // Clones face +x (yaw 90) and are spaced 1.5 m apart along z, starting from CloneArea's
        // placement.
        cloneArea.CloneRotation = new Vector3(0f, 90f, 0f);
        cloneArea.DistanceBetweenClones = new Vector3(0f, 0f, 1.5f);
        Singleton<CloneManager>.Instance.CloneArea = cloneArea;
    }

    private static void buildWorldCameras()
    {
        var cameras = add<ArenaCameraManager>("ArenaCameraRig");
        cameras.ArenaCamera = add<Camera>("ArenaCamera", cameras.transform);
        cameras.ArenaCameraTransform = cameras.ArenaCamera.transform;
        cameras.ArenaCameraMover = cameras.ArenaCamera.gameObject.AddComponent<ITweenMover>();
        // Each target is rotated only in pitch, so every arena camera target looks toward +z.
        ArenaCameraTarget target(string name, Vector3 position, float pitch, float fieldOfView)
        {
            var t = add<ArenaCameraTarget>(name, cameras.transform, position);
            t.transform.eulerAngles = new Vector3(pitch, 0f, 0f);
            t.TargetFieldOfView = fieldOfView;
            return t;
        }
        // The commentator target at z = 19 looks north toward the booth at z = 26. The wide target
        // sits 20 m up at z = -32 and looks down 30 degrees across the whole arena.
        cameras.CommentatorTarget = target("CommentatorCameraTarget", new Vector3(0f, 9f, 19f), 5f, 40f);
        cameras.WideArenaTarget = target("WideArenaCameraTarget", new Vector3(0f, 20f, -32f), 30f, 60f);
        cameras.TitleScreenTarget = target("TitleScreenCameraTarget", new Vector3(0f, 5f, -26f), 10f, 50f);
        // This camera has no parent; it is placed where the title target is at creation and does
        // not follow it.
        cameras.TitleScreenCamera = add<Camera>("TitleScreenCamera", null, cameras.TitleScreenTarget.transform.position);
        cameras.ComingUpUI = node("ComingUpUI");
        cameras.PanHash = new ITweenHash { TimeToTravel = 1.5f };
        // The enemy preview in the upgrade room: from enemy to enemy (they face -z), then the wide view.
        cameras.TimeBetweenEnemyFocuses = new MinMaxRange { Min = 2f, Max = 3f };
        // Enemies face -z, so this offset puts the camera 2 m up and 4 m in front of the focused
        // enemy. Yaw 0 with a 15 degree pitch then looks back down at it.
        cameras.EnemyFocusOffset = new Vector3(0f, 2f, -4f);
        cameras.EnemyFocusRotation = new Vector3(15f, 0f, 0f);
        cameras.EnemyFocusFieldOfView = 35f;
        cameras.EnemyFocusPanHash = new ITweenHash { TimeToTravel = 1f };
    }

    private static void buildWorldGarbage()
    {
        var garbage = Singleton<GarbageManager>.Instance;
        garbage.EndLevelWaitBeforeCollecting = 3f;
        garbage.MinNumGarbageRobots = 1;
        garbage.MaxNumGarbageRobots = 4;

        // The chute opens in the arena's east wall; its door slides down and its slide reaches into the room.
        var shute = add<GarbageShute>("GarbageShute", null, new Vector3(21f, 0f, 0f));
        TwoPositionMover mover(string name, Vector3 start, Vector3 end)
        {
            // Both movers are 1×3×4 solid boxes under the chute. The start position matches the
            // box's initial local position, and each move takes 1 s.
            var m = worldBox(name, shute.transform, start, new Vector3(1f, 3f, 4f)).AddComponent<TwoPositionMover>();
            m.StartPosition = start;
            m.EndPosition = end;
            m.MoveTime = 1f;
            return m;
        }
        // The 3 m door centred at y 1.5 spans 0 to 3. At y -1.6 it spans -3.1 to -0.1, fully below
        // the arena floor, which opens the chute.
        shute.DoorMover = mover("GarbageShuteDoor", new Vector3(0f, 1.5f, 0f), new Vector3(0f, -1.6f, 0f));
        // The slide moves 2 m along +x, further into the garbage room.
        shute.ConveyorBeltMover = mover("GarbageShuteSlide", new Vector3(0f, -2f, 0f), new Vector3(2f, -2f, 0f));
        // This fixed box occupies the same place as the door's start position.
        shute.StaticDoor = worldBox("GarbageShuteStaticDoor", shute.transform, new Vector3(0f, 1.5f, 0f), new Vector3(1f, 3f, 4f));
        garbage.Shute = shute;

        // The trigger sits at x = 22.5, just east of the chute. Its repulsion direction points
        // back west toward the arena and slightly upward.
        var field = worldBox("GarbageForceField", null, new Vector3(22.5f, 1.5f, 0f), new Vector3(0.5f, 3f, 4f), true).AddComponent<GarbageForceField>();
        field.gameObject.AddComponent<Animator>();
        field.AccessDeniedSoundDelay = 0.3f;
        field.ForcefieldRepulseVFX = add<ParticleSystem>("ForcefieldRepulseVFX", field.transform);
        field.ForcefieldDisableVFX = add<ParticleSystem>("ForcefieldDisableVFX", field.transform);
        field.ForcefieldRenderers = new[] { node("ForcefieldRenderer", field.transform) };
        field.RepulsionDirection = new Vector3(-1f, 0.5f, 0f);
        field.RepulseMultiplier = 1f;
        field.RepulsedSpeech = "GarbageForcefieldRepulsed";
        garbage.GarbageForceField = field;

        // The floor's top is at world y = -4. The room floor spans x 22 to 38 and z -10 to 10.
        var room = node("GarbageRoom", null, new Vector3(30f, -4f, 0f)).transform;
        worldBox("GarbageRoomFloor", room, new Vector3(0f, -0.5f, 0f), new Vector3(16f, 1f, 20f)).tag = Tags.Environment;
        // Creates one node per z value, all at the same x and y, numbered from 1. For example,
        // ("GarbageDropPoint", -9, 7, -1, 1) gives GarbageDropPoint1 at z -1 and GarbageDropPoint2
        // at z 1.
        Transform[] points(string name, float x, float y, params float[] zs)
        {
            var result = new Transform[zs.Length];
            for (int i = 0; i < zs.Length; i++)
            {
                result[i] = node(name + (i + 1), room, new Vector3(x, y, zs[i])).transform;
            }
            return result;
        }
        // Four robot spawn points, 6 m above the room floor, spread from z -6 to 6.
        garbage.GarbageRobotSpawnLocations = points("GarbageRobotSpawnLocation", 0f, 6f, -6f, -2f, 2f, 6f);
        // Local x -9 and y 7 give world x = 21 and y = 3, directly under the chute at world x 21.
        garbage.GarbageDropPoints = points("GarbageDropPoint", -9f, 7f, -1f, 1f);
        // Local (-4, 1) gives world x = 26 and y = -3, lower and further into the room than the
        // open-door drop points.
        garbage.DoorClosedDropPoints = points("GarbageDoorClosedDropPoint", -4f, 1f, -1f, 1f);

        // The belt carries what falls down the chute east, past the sorters, into the disposal.
        var belt = add<ConveyorBelt>("GarbageConveyorBelt", room, new Vector3(-2f, 0.5f, 0f));
        // Yaw 90 turns the belt's local z toward world +x. The 12 m move area therefore spans
        // world x 22 to 34 along the room's length.
        belt.transform.eulerAngles = new Vector3(0f, 90f, 0f);
        belt.MoveArea = worldBox("GarbageConveyorMoveArea", belt.transform, Vector3.zero, new Vector3(2f, 1f, 12f), true).AddComponent<ConveyorMoveArea>();
        belt.MoveArea.MoveSpeed = 2f;
        var surface = node("GarbageConveyorSurface", belt.transform);
        surface.AddComponent<Renderer>().sharedMaterial = new Material();
        belt.ScrollMaterials = new[] { surface.AddComponent<ScrollMaterial>() };
        // Scrolls the surface texture along its v axis, the belt's length.
        belt.ScrollMaterials[0].ScrollSpeed = new Vector2(0f, 1f);
        garbage.GarbageConveyorBelts = new[] { belt };

        GarbageSorter sorter(string name, float z, float dropRotationY, WeaponType[] weapons, MechBodyPartType[] parts)
        {
            var s = add<GarbageSorter>(name, room, new Vector3(0f, 0f, z));
            // The sorter's yaw is its drop rotation plus 180. WeaponSorter (drop 180, at z = -3)
            // ends up at yaw 0 facing +z, and HeadSorter (drop 0, at z = 3) at yaw 180 facing -z.
            // Each arm's local z of 3 therefore reaches world z = 0, over the belt.
            s.transform.eulerAngles = new Vector3(0f, dropRotationY + 180f, 0f);
            // Each list is a new List built from the given array; an empty array gives an empty
            // list.
            s.SortWeaponTypes = new List<WeaponType>(weapons);
            s.SortBodyPartTypes = new List<MechBodyPartType>(parts);
            s.SortingArm = node(name + "Arm", s.transform, new Vector3(0f, 2f, 3f)).transform;
            s.SortingArmGripTarget = node(name + "Grip", s.SortingArm, new Vector3(0f, -0.5f, 0f)).transform;
            s.MagnetParticleSystem = s.SortingArm.gameObject.AddComponent<ParticleSystem>();
            s.TargetDropRotationY = dropRotationY;
            s.GarbageMoveSpeed = 4f;
            s.RotationSpeed = 180f;
            return s;
        }
        // The trigger sits on the belt at the room's centre (world x 30), between the two sorters.
        // It notifies both sorters built in the array below.
        var sorterTrigger = worldBox("GarbageSorterTrigger", room, new Vector3(0f, 1f, 0f), new Vector3(1f, 1f, 2f), true).AddComponent<GarbageSorterTrigger>();
        sorterTrigger.SortersToNotify = new[]
        {
            sorter("WeaponSorter", -3f, 180f, new[] { WeaponType.Sword, WeaponType.Bow }, new MechBodyPartType[0]),
            sorter("HeadSorter", 3f, 0f, new WeaponType[0], new[] { MechBodyPartType.Head })
        };
        // The 2 m box centred at local x 5 spans world x 34 to 36, starting where the belt's move
        // area ends.
        worldBox("GarbageDisposalArea", room, new Vector3(5f, 1f, 0f), new Vector3(2f, 2f, 3f), true).AddComponent<DisposalArea>();
    }

    private static void buildWorldAudience()
    {
        var audience = add<AudienceRoot>("AudienceRoot");
        var rows = new List<AudienceRow>();
        // The west row is at x = -26 with yaw 90, facing +x. The south row is at z = -26 with yaw
        // 0, facing +z. Both face the arena, 6 m outside its edges.
        foreach (var (name, position, rotationY) in new[] { ("AudienceRowWest", new Vector3(-26f, 4f, 0f), 90f), ("AudienceRowSouth", new Vector3(0f, 4f, -26f), 0f) })
        {
            var row = add<AudienceRow>(name, audience.transform, position);
            row.transform.eulerAngles = new Vector3(0f, rotationY, 0f);
            row.Sections = new AudienceSectionStatic[3];
            for (int i = 0; i < 3; i++)
            {
                // 8 * (i - 1) places the three sections at local x -8, 0 and 8.
                row.Sections[i] = add<AudienceSectionStatic>(name + "Section" + (i + 1), row.transform, new Vector3(8f * (i - 1), 0f, 0f));
            }
            rows.Add(row);
        }
        audience.AudienceRows = rows.ToArray();

        var section = prefab("AudienceSectionAnimated").AddComponent<AudienceSectionAnimated>();
        section.AudienceMembers = new List<Transform>();
        for (int i = 0; i < 4; i++)
        {
            // 2 * i - 3 places the four members at local x -3, -1, 1 and 3.
            section.AudienceMembers.Add(node("AudienceMember", section.transform, new Vector3(2f * i - 3f, 0f, 0f)).transform);
        }
        audience.AudienceAnimatedSectionPool = pool(section);

        var cheer = prefab("AudienceCheerAnimator").AddComponent<AudienceCheerAnimator>();
        cheer.gameObject.AddComponent<Animator>();
        cheer.Container = node("CheerContainer", cheer.transform).transform;
        cheer.UsernameLabel = add<TextMesh>("CheerUsername", cheer.transform, new Vector3(0f, 3f, 0f));
        cheer.CheerAmountLabel = add<TextMesh>("CheerAmount", cheer.transform, new Vector3(0f, 2.5f, 0f));
        cheer.Particles1 = node("CheerParticles1", cheer.transform);
        cheer.Particles100 = node("CheerParticles100", cheer.transform);
        cheer.Particles1000 = node("CheerParticles1000", cheer.transform);
        cheer.Particles5000 = node("CheerParticles5000", cheer.transform);
        cheer.Particles10000 = node("CheerParticles10000", cheer.transform);
        cheer.CheerBGRenderer = add<Renderer>("CheerBG", cheer.transform);
        cheer.CheerGemRenderer = add<Renderer>("CheerGem", cheer.transform);
        // Each tier gets its own new material named after it; the background and gem renderers are
        // given one material per tier.
        Material material(string name) => new Material { name = name };
        cheer.CheerBG1 = material("CheerBG1");
        cheer.CheerBG100 = material("CheerBG100");
        cheer.CheerBG1000 = material("CheerBG1000");
        cheer.CheerBG5000 = material("CheerBG5000");
        cheer.CheerBG10000 = material("CheerBG10000");
        cheer.CheerGem1 = material("CheerGem1");
        cheer.CheerGem100 = material("CheerGem100");
        cheer.CheerGem1000 = material("CheerGem1000");
        cheer.CheerGem5000 = material("CheerGem5000");
        cheer.CheerGem10000 = material("CheerGem10000");
        audience.AudienceCheerAnimatorPool = pool(cheer);

        var flyer = prefab("AudienceSpawnEnemyAnimator").AddComponent<AudienceSpawnEnemyAnimator>();
        flyer.gameObject.AddComponent<Animator>();
        flyer.gameObject.AddComponent<ITweenMover>();
        flyer.Container = node("FlyerContainer", flyer.transform).transform;
        flyer.MoveToSpawnPositionHash = new ITweenHash { TimeToTravel = 2f };
        flyer.MoveBackHash = new ITweenHash { TimeToTravel = 2f };
        flyer.RotateBackHash = new ITweenHash { TimeToTravel = 1f };
        flyer.SpawnInstantiationTime = 0.5f;
        flyer.SpawnWaitAfterInstantiateTime = 1f;
        audience.AudienceSpawnEnemyAnimatorPool = pool(flyer);

        var spawns = Singleton<TwitchEnemySpawnManager>.Instance;
        // The 30 m square trigger is centred on the origin, leaving 5 m of the 40 m arena between
        // it and each wall.
        spawns.ReinforcementSpawnArea = worldBox("ReinforcementSpawnArea", null, Vector3.zero, new Vector3(30f, 1f, 30f), true).GetComponent<Collider>();
        var nameTag = prefab("EnemyNameTag").AddComponent<EnemyNameTag>();
        // The name tag follows its target 2.5 m above it.
        nameTag.gameObject.AddComponent<FollowWorldTransform>().WorldOffset = new Vector3(0f, 2.5f, 0f);
        nameTag.NameText = add<Text>("EnemyNameText", nameTag.transform);
        spawns.TwitchEnemyNameTagPool = pool(nameTag);

        var emote = prefab("TwitchAudienceEmoteSprite").AddComponent<TwitchAudienceEmoteSprite>();
        emote.gameObject.AddComponent<SpriteRenderer>();
        emote.gameObject.AddComponent<DestroyPooledAfterWait>();
        // The emote rises at 1.5 m/s and lives for 4 s. It scales from 0.1 up to 1 in 0.5 s, with
        // 0.8 as its second target scale.
        emote.Speed = new Vector3(0f, 1.5f, 0f);
        emote.StartScale = 0.1f;
        emote.TargetScale = 1f;
        emote.TargetScale2 = 0.8f;
        emote.TimeToScaleUp = 0.5f;
        emote.WobbleTime = 0.4f;
        emote.TimeToLive = 4f;
        Singleton<TwitchAudienceEmoteManager>.Instance.AudienceEmoteSpritePool = pool(emote);
    }

    // One voice per speaker, in the commentator booth north of the arena; the commentator moves its head and mouth.
    private static void buildWorldSpeakers()
    {
        var booth = node("CommentatorBooth", null, new Vector3(0f, 8f, 26f)).transform;
        // Subtitle colours are picked by each speaker's enum value, so the array needs an entry
        // for every SpeakerNames value; it has seven.
        var colors = new[] { new Color(1f, 0.85f, 0.3f), new Color(0.4f, 0.8f, 1f), new Color(0.5f, 1f, 0.5f), Color.white, new Color(1f, 0.3f, 0.3f), new Color(0.7f, 0.9f, 1f), new Color(1f, 0.6f, 0.2f) };
        var speakers = new List<SpeakerDefinition>();
        // Enum.GetValues returns values in ascending order, so list position equals the enum value
        // when the values run 0, 1, 2 and so on.
        foreach (SpeakerNames name in System.Enum.GetValues(typeof(SpeakerNames)))
        {
            // 1.5 * Count - 1.5 spaces the speakers 1.5 m apart, starting at local x -1.5 for the
            // first, then 0, then 1.5.
            var source = add<AudioSource>(name + "Speaker", booth, new Vector3(1.5f * speakers.Count - 1.5f, 0f, 0f));
            speakers.Add(new SpeakerDefinition { SpeakerName = name, AudioSource = source, SubtitleColor = colors[(int)name] });
        }
        // The commentator is found by indexing the list with its enum value, which relies on the
        // position-to-value match noted above.
        var commentator = speakers[(int)SpeakerNames.Commentator].AudioSource.gameObject.AddComponent<CommentatorAnimator>();
        commentator.Head = node("CommentatorHead", commentator.transform, new Vector3(0f, 1.5f, 0f)).transform;
        // The mouth is a child of the head, so it moves along with the head's motion.
        commentator.Mouth = node("CommentatorMouth", commentator.Head, new Vector3(0f, -0.2f, 0.3f)).transform;
        commentator.MouthOpenAngle = 30f;
        speakers[(int)SpeakerNames.Commentator].SpeechAnimator = commentator;
        Singleton<SpeechAudioManager>.Instance.SpeakerDefinitions = speakers.ToArray();
    }

    // An active object with a box collider centred on it.
    private static GameObject worldBox(string name, Transform parent, Vector3 localPosition, Vector3 size, bool isTrigger = false)
    {
        // The box is sized by size around the node's own position, and isTrigger decides whether
        // it blocks movement or only reports overlaps.
        var go = node(name, parent, localPosition);
        box(go, size, isTrigger);
        return go;
    }
}
