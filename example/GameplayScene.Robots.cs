/*
 * Builds the robot prefabs, the projectiles, effects and probes they use, and registers them with
 * the manager singletons. buildRobots works top down: shared effects and projectiles first, then
 * each character from the builder helpers. robotsEnemy wraps each enemy into an
 * EnemyConfiguration, and the collected list becomes EnemyFactory.Enemies. Every body part is a
 * voxel Volume made by robotsPart, and the humanoid and walker builders place parts so that
 * neighbouring boxes meet face to face. Order matters where one prefab feeds another: the
 * swordsman must exist before the summon walker that summons it, and the walkers' parts are marked
 * only after both walkers, the mortar head included, are finished.
 */
using System.Collections.Generic;
using System.Linq;
using PicaVoxel;
using UnityEngine;

public static partial class GameplayScene
{
    // The characters, their weapons and projectiles. Object names start with the robot's name (PlayerSword,
    // SwordsmanTorso, SwordsmanTorsoChunk, ...).
    private static void buildRobots()
    {
        // Filled in build order and copied at the end, so the factory gets five entries:
        // Swordsman, Bowman, MortarWalker, SummonWalker, HappyGarbageRobot.
        var enemies = new List<EnemyConfiguration>();
        add<VoxelParticleSystem>("VoxelParticleSystem");

        var attacks = Singleton<AttackManager>.Instance;
        attacks.VoxelCutDuration = 0.2f;
        attacks.HitColor = new Color(1f, 0.5f, 0.1f);
        attacks.SwordBlockVFXPrefab = robotsEffect("SwordBlockVFX").transform;

        // This is the prefab pooled as SeveredBodyPartPrefab: a Rigidbody, a garbage target and a
        // landing sound around one 1x1x1 white voxel volume.
        var severed = prefab("SeveredBodyPart");
        severed.AddComponent<Rigidbody>();
        severed.AddComponent<GarbageTarget>();
        severed.AddComponent<PlaySoundOnHitGround>();
        // robotsPart makes every volume a trigger, so this one is switched back after it is built.
        robotsPart("SeveredVolume", severed.transform, Vector3.zero, MechBodyPartType.None, 1, 1, 1, Color.white)
            .GetComponent<Volume>().CollisionTrigger = false;
        var generator = Singleton<SeveredVolumeGenerator>.Instance;
        generator.SeveredPartVelocity = 3f;
        generator.SeveredBodyPartPrefab = pool(severed.transform, 5);

        var arrow = prefab("Arrow").AddComponent<ArrowProjectile>();
        arrow.VelocityMagnitude = 30f;
        // A kinematic Rigidbody is not moved by gravity or collisions, so the arrow's own
        // component drives its flight at VelocityMagnitude.
        arrow.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        box(arrow.gameObject, new Vector3(0.05f, 0.05f, 0.8f), true);
        // The blade holder sits at z = 0.4, half the 0.8 m box length forward along the arrow.
        arrow.BladeTransform = node("ArrowBladeHolder", arrow.transform, new Vector3(0f, 0f, 0.4f)).transform;
        // The edge runs from x = -0.1 to x = 0.1 across the tip. robotsBlade sizes its box 0.25 x
        // 0.05 x 0.05, centred on the holder.
        arrow.BladeCutArea = robotsBlade<BladeCutArea>("ArrowBlade", arrow.BladeTransform, new Vector3(-0.1f, 0f, 0f), new Vector3(0.1f, 0f, 0f));

        var shell = prefab("MortarShell").AddComponent<MortarProjectile>();
        shell.TimeToLiveAfterLand = 1f;
        shell.NumShrapnelsToCreate = 8;
        shell.KnockbackRange = 3f;
        // This Rigidbody is left non-kinematic, unlike the arrow's, so the physics engine moves
        // the shell.
        shell.gameObject.AddComponent<Rigidbody>();
        box(shell.gameObject, new Vector3(0.3f, 0.3f, 0.3f));

        var shrapnel = prefab("MortarShrapnel").AddComponent<BulletProjectile>();
        shrapnel.VelocityMagnitude = 12f;
        shrapnel.VoxelDestructionRadius = 1;
        shrapnel.OwnerImmuneToDamage = true;
        box(shrapnel.gameObject, new Vector3(0.1f, 0.1f, 0.1f), true);

        var projectiles = Singleton<ProjectileManager>.Instance;
        projectiles.ArrowEnergyCost = 1f;
        projectiles.ArrowPrefab = pool(arrow);
        projectiles.MortarProjectilePrefab = pool(shell);
        projectiles.MortarShrapnelPrefab = pool(shrapnel);
        // Built with pooled = true, so the effect gets DestroyPooledAfterWait rather than a timed
        // destroy, which fits handing it to pool().
        projectiles.MortarExplodeVFXPrefab = pool(robotsEffect("MortarExplodeVFX", true).transform);
        projectiles.MortarExplodeVFXDuration = 1f;

        var factory = Singleton<EnemyFactory>.Instance;
        // The floor probe is a flat 0.3 x 0.1 x 0.3 slab, and the kick probe is a 0.3 m cube. Each
        // is a standalone prefab from robotsProbe.
        factory.FloorTriggerProbePrefab = robotsProbe<FloorTriggerProbe>("FloorTriggerProbe", new Vector3(0.3f, 0.1f, 0.3f));
        factory.KickTriggerProbePrefab = robotsProbe<KickTriggerProbe>("KickTriggerProbe", new Vector3(0.3f, 0.3f, 0.3f));

        // With isPlayer true, robotsHumanoid adds ConstructionProps and skips the
        // PreconfiguredUpgradeCollection. The player carries the PlayerUpgradeCollection added
        // below instead.
        var player = robotsHumanoid("Player", new Color(0.75f, 0.75f, 0.8f), new Color(0.2f, 0.5f, 1f), true);
        player.IsPlayer = true;
        // Overrides the 4 that robotsHumanoid sets, so the player is faster than the enemies built
        // by the same helper.
        player.MaxSpeed = 6f;
        var camera = add<Camera>("PlayerCamera", player.CameraHolderTransform);
        // Camera.main looks up the camera by the MainCamera tag.
        camera.tag = "MainCamera";
        camera.gameObject.AddComponent<CameraShaker>();
        camera.gameObject.AddComponent<AmplifyColorBase>();
        var colorSwapper = camera.gameObject.AddComponent<AmplifyColorSwapper>();
        colorSwapper.ArenaTexture = new Texture2D();
        colorSwapper.TimeSlowedTexture = new Texture2D();
        player.PlayerCamera = camera;
        // The Animator sits on the camera holder, the camera's parent, so anything it animates
        // there carries the camera with it.
        player.CameraHolderAnimator = player.CameraHolderTransform.gameObject.AddComponent<Animator>();
        player.gameObject.AddComponent<EnergySource>().FillRate = 0.5f;
        player.gameObject.AddComponent<PlayerUpgradeCollection>();
        player.gameObject.AddComponent<PlayerInputController>();
        Singleton<GameFlowManager>.Instance.PlayerPrefab = player;

        // No physics lands a jump here, so the AI doesn't jump, nor jump again in the air to kick.
        var noJumps = robotsRange(1000f, 1000f);

        // Body and pattern colour are equal, so the swordsman is one red. The summon walker below
        // reuses this prefab, so it must be built first.
        var swordsman = robotsHumanoid("Swordsman", new Color(0.8f, 0.2f, 0.15f), new Color(0.8f, 0.2f, 0.15f), false);
        var swordsmanAI = swordsman.gameObject.AddComponent<AISwordsmanController>();
        swordsmanAI.RunForwardUntilRange = 1f;
        swordsmanAI.MaxRangeToAttack = 2.5f;
        swordsmanAI.HorzinotalCursorMovementPerRelativeRotation = 0.1f;
        swordsmanAI.WaitBetweenAttacks = robotsRange(1f, 2f);
        swordsmanAI.WaitBetweenJumps = noJumps;
        swordsmanAI.JumpKickFrequency = noJumps;
        enemies.Add(robotsEnemy(swordsman, EnemyType.Swordsman, "Swordsman", "Swordsman", 50, "SwordsmanTaunt"));

        var bowman = robotsHumanoid("Bowman", new Color(0.2f, 0.65f, 0.25f), new Color(0.2f, 0.65f, 0.25f), false);
        // robotsHumanoid gave every non-player an empty upgrade array. The bowman's is replaced by
        // a single BowUnlock entry, found with GetComponent on the same object.
        bowman.GetComponent<PreconfiguredUpgradeCollection>().Upgrades = new[] { new UpgradeTypeAndLevel { UpgradeType = UpgradeType.BowUnlock } };
        var bowmanAI = bowman.gameObject.AddComponent<AIBowmanController>();
        // Its range of 20 is against the swordsman's 2.5, and the target distance of 8 to 12 keeps
        // the bowman well back from the player.
        bowmanAI.MaxRangeToAttack = 20f;
        bowmanAI.HorzinotalCursorMovementPerRelativeRotation = 0.1f;
        bowmanAI.VerticalCursorMovementPerRelativeRotation = 0.1f;
        bowmanAI.WaitBetweenAttacks = robotsRange(1.5f, 3f);
        bowmanAI.WaitBetweenJumps = noJumps;
        bowmanAI.JumpKickFrequency = noJumps;
        bowmanAI.AttackDuration = robotsRange(0.6f, 1f);
        bowmanAI.AimHeightRange = robotsRange(0f, 0.2f);
        bowmanAI.UsePredictiveAiming = true;
        bowmanAI.WaitBetweenAimMeasurements = 0.2f;
        bowmanAI.AllowMovingTowardsPlayer = true;
        bowmanAI.TargetDistanceToPlayer = robotsRange(8f, 12f);
        bowmanAI.TimeToStayAtTargetDistance = robotsRange(3f, 5f);
        enemies.Add(robotsEnemy(bowman, EnemyType.Bowman, "Bowman", "bowman", 75, "BowmanTaunt"));

        // One explosion effect is built here and shared by both walkers' power crystals through
        // robotsWalker.
        var explosion = robotsEffect("PowerCrystalExplosionVFX").transform;

        var mortarWalker = robotsWalker<MortarWalker>("MortarWalker", new Color(0.9f, 0.55f, 0.1f), explosion);
        // The joint is at y 1.4 on top of the walker body, which spans y 1.0 to 1.4. With the
        // part's +0.1 offset, the 2x2x2 head spans y 1.4 to 1.6 and z 0.1 to 0.3, and the muzzle
        // lands at y 1.7, z 0.3.
        Transform mortarHead = node("MortarWalkerHeadJoint", mortarWalker.transform, new Vector3(0f, 1.4f, 0.1f)).transform;
        robotsPart("MortarWalkerHead", mortarHead, new Vector3(0f, 0.1f, 0.1f), MechBodyPartType.Head, 2, 2, 2,
            new Color(0.4f, 0.4f, 0.4f));
        mortarWalker.Head = mortarHead;
        mortarWalker.ProjectileSpawnPoint = node("MortarWalkerMuzzle", mortarHead, new Vector3(0f, 0.3f, 0.2f)).transform;
        mortarWalker.FireVFX = add<ParticleSystem>("MortarWalkerFireVFX", mortarWalker.ProjectileSpawnPoint);
        // Transform.Find searches direct children by name. robotsWalker named its hips name + side
        // + "Hip", so "MortarWalkerLeftHip" matches the left hip joint.
        mortarWalker.LegRotatorsL = new[] { mortarWalker.transform.Find("MortarWalkerLeftHip") };
        mortarWalker.LegRotatorsR = new[] { mortarWalker.transform.Find("MortarWalkerRightHip") };
        mortarWalker.HeadRotationSpeed = 2f;
        mortarWalker.TimeBetweenRotations = 1f;
        mortarWalker.TimeToRotate = 0.5f;
        var mortarAI = mortarWalker.gameObject.AddComponent<AIMortarWalkerController>();
        mortarAI.WaitBetweenAttacks = robotsRange(3f, 5f);
        mortarAI.AimTimeBeforeAttack = robotsRange(1f, 2f);
        mortarAI.UsePredictiveAiming = true;
        mortarAI.WaitBetweenAimMeasurements = 0.3f;
        mortarAI.AllowMovingTowardsPlayer = true;
        mortarAI.TargetDistanceToPlayer = robotsRange(10f, 15f);
        mortarAI.TimeToStayAtTargetDistance = robotsRange(3f, 6f);
        enemies.Add(robotsEnemy(mortarWalker, EnemyType.MortarWalker, "Mortar Walker", "mortar", 100, "MortarWalkerTaunt"));

        var cube = prefab("ConstructionCube").AddComponent<ConstructionCube>();
        cube.Acceleration = 20f;
        var summonWalker = robotsWalker<SummonWalker>("SummonWalker", new Color(0.55f, 0.25f, 0.8f), explosion);
        summonWalker.PrefabToSummon = swordsman;
        summonWalker.ConstructionTime = 2f;
        summonWalker.SpawnPoint = node("SummonWalkerSpawnPoint", summonWalker.transform, new Vector3(0f, 0f, 2f)).transform;
        // The cube point is 2.5 m up, above the walker's 1.6 m collider. The spawn point is 2 m
        // ahead of the walker.
        summonWalker.ConstructionCubeSpawnPoint = node("SummonWalkerCubePoint", summonWalker.transform, new Vector3(0f, 2.5f, 0f)).transform;
        summonWalker.ConstructionCubePrefab = pool(cube);
        summonWalker.NumConstructionCubesToSpawn = 4;
        summonWalker.VoxelsSpawnedPerCube = 16;
        summonWalker.SpawnLight = add<Light>("SummonWalkerSpawnLight", summonWalker.transform, new Vector3(0f, 1f, 2f));
        summonWalker.gameObject.AddComponent<AISummonWalker>().SummonInterval = robotsRange(4f, 5f);
        enemies.Add(robotsEnemy(summonWalker, EnemyType.SummonWalker, "Summoner", "summoner", 125, "SummonWalkerTaunt"));
        // The walkers are the Spidertrons, immune to saw blades and floor spikes.
        foreach (var part in mortarWalker.GetComponentsInChildren<MechBodyPart>(true).Concat(summonWalker.GetComponentsInChildren<MechBodyPart>(true)))
        {
            // GetComponentsInChildren(true) also returns parts on inactive objects. Because this
            // runs after both walkers are complete, it also reaches the mortar head added after
            // robotsWalker returned.
            part.CanBeDamagedByEnvironment = false;
        }

        // Unlike the humanoids, whose collider bottom sits at y = 0, this collider is centred on
        // the object. With gravity off below, the Rigidbody doesn't fall.
        var garbageObject = robotsCharacterObject("GarbageRobot", new Vector3(0.6f, 0.4f, 0.6f), Vector3.zero);
        garbageObject.GetComponent<Rigidbody>().useGravity = false;
        var garbageRobot = garbageObject.AddComponent<GarbageRobot>();
        garbageRobot.IsNeutral = true;
        garbageRobot.MaxSpeed = 10f;
        // The 6x3x6 body spans y -0.15 to 0.15. The propeller joint sits on its top, and the 2x1x2
        // head at +0.05 spans y 0.15 to 0.25, touching it.
        robotsPart("GarbageRobotBody", garbageObject.transform, Vector3.zero, MechBodyPartType.Torso, 6, 3, 6, new Color(1f, 0.85f, 0.2f));
        var propeller = node("GarbageRobotPropeller", garbageObject.transform, new Vector3(0f, 0.15f, 0f));
        robotsPart("GarbageRobotHead", propeller.transform, new Vector3(0f, 0.05f, 0f), MechBodyPartType.Head, 2, 1, 2, new Color(0.3f, 0.3f, 0.3f));
        garbageRobot.PropellerRotator = propeller.AddComponent<Rotator>();
        // Only the y component is set, so the propeller spins about the vertical axis.
        garbageRobot.PropellerRotator.RotationSpeed = new Vector3(0f, 720f, 0f);
        garbageRobot.GarbageAttachPoint = node("GarbageRobotAttachPoint", garbageObject.transform, new Vector3(0f, -0.6f, 0f)).transform;
        garbageRobot.CollectParticleSystem = add<ParticleSystem>("GarbageRobotCollectVFX", garbageObject.transform);
        garbageRobot.RadiusToPickUpGarbage = 2f;
        garbageRobot.MaxPiecesToPickUp = 3;
        garbageRobot.MoveStopDistance = 0.2f;
        var garbageAI = garbageObject.AddComponent<AIGarbageRobotController>();
        garbageAI.TargetOffset = new Vector3(0f, 1f, 0f);
        garbageAI.WaitAfterPickingUpGarbage = 0.5f;
        // This is the only entry with a null spawn ID and a spawn cost of -1. The others cost 50,
        // 75, 100 and 125, and its idle line is not a taunt.
        enemies.Add(robotsEnemy(garbageRobot, EnemyType.HappyGarbageRobot, "Garbage Robot", null, -1, "GarbageRobotIdle"));

        factory.Enemies = enemies.ToArray();
    }

    /// <summary>
    /// Min and Max are stored as given, with no check that min is the smaller.
    /// </summary>
    private static MinMaxRange robotsRange(float min, float max)
    {
        return new MinMaxRange { Min = min, Max = max };
    }

    // A box of active voxels of one colour (0.1 m each, centred on its object) as a body part, joined to its parent
    // part where their voxels touch by the game's own connection pass, which the editor ran on each part.
    private static MechBodyPart robotsPart(string name, Transform parent, Vector3 localPosition, MechBodyPartType type,
        int xSize, int ySize, int zSize, Color color)
    {
        var go = node(name, parent, localPosition);
        var volume = go.AddComponent<Volume>();
        volume.XSize = xSize;
        volume.YSize = ySize;
        volume.ZSize = zSize;
        volume.VoxelSize = 0.1f;
        // Half the box size times the 0.1 m voxel size centres the volume on its object. For
        // example, a 6x4x2 torso gets a pivot of (0.3, 0.2, 0.1) and spans ±0.3, ±0.2, ±0.1.
        volume.Pivot = new Vector3(xSize, ySize, zSize) * 0.05f;
        // Every part starts as a trigger. Callers that need a solid volume, like SeveredVolume,
        // reset this afterwards.
        volume.CollisionTrigger = true;
        Frame frame = volume.GetCurrentFrame();
        // The frame is filled before CreateChunks, so the chunks are built from a full box. Each
        // voxel gets the same colour and Value 0.
        for (int i = 0; i < frame.Voxels.Length; i++)
        {
            frame.Voxels[i] = new Voxel { State = VoxelState.Active, Color = color, Value = 0 };
        }
        volume.CreateChunks();
        // Renaming runs after CreateChunks so that every chunk, inactive ones included, carries
        // the part's name, for example SwordsmanTorsoChunk.
        foreach (var chunk in go.GetComponentsInChildren<Chunk>(true))
        {
            chunk.name = name + "Chunk";
        }

        var part = go.AddComponent<MechBodyPart>();
        part.PartType = type;
        // Set before the message so that each part's connection pass begins from a fresh empty
        // list.
        part._childConnections = new List<BodyPartConnection>();
        // SendMessage calls the method by name on every script on this object, so MechBodyPart
        // must be added first. With no receiver, Unity logs an error under the default options.
        go.SendMessage("populateBodyPartConnectionLists");
        return part;
    }

    // A humanoid robot (FirstPersonMover). Its model: the torso is the root body part; the head and arms hang from it
    // under the tilting shoulders, the spine (waist) under the waist joint, and the legs from the spine. Each child
    // part's joint is a sibling of its parent's volume, where a severed part is looked for.
    private static FirstPersonMover robotsHumanoid(string name, Color color, Color patternColor, bool isPlayer)
    {
        // The model is its own prefab, separate from the character object. The FirstPersonMover
        // gets it as CharacterModelPrefab at the end.
        var model = prefab(name + "Model").AddComponent<CharacterModel>();
        model.PatternColor = patternColor;
        var upperBody = node(name + "UpperBody", model.transform);
        model.SpineTransform = upperBody.transform;
        model.UpperAnimator = upperBody.AddComponent<Animator>();
        model.UpperAnimator.DefaultState = "Idle.Idle_Sword";
        model.UpperAnimator.StateLength = 0.8f;
        upperBody.AddComponent<UpperBodyAnimator>().OwnerModel = model;
        var legs = node(name + "Legs", model.transform);
        model.LegsTransform = legs.transform;
        model.LegsAnimator = legs.AddComponent<Animator>();
        legs.AddComponent<MechLegsAnimator>().OwnerModel = model;
        // The 0.1 m thick floor box is centred at y 0.05, so it spans y 0 to 0.1 under the legs.
        model.FloorCollider = box(node(name + "FloorCollider", legs.transform, new Vector3(0f, 0.05f, 0f)), new Vector3(0.4f, 0.1f, 0.4f), true).transform;

        // A 6x4x2 torso at y 1 spans y 0.8 to 1.2 and x -0.3 to 0.3. The shoulders sit just above
        // its centre at y 1.1.
        robotsPart(name + "Torso", upperBody.transform, new Vector3(0f, 1f, 0f), MechBodyPartType.Torso, 6, 4, 2, patternColor);
        model.TorsoTransform = node(name + "Shoulders", upperBody.transform, new Vector3(0f, 1.1f, 0f)).transform;
        // The neck at y 1.2 plus the 0.15 offset puts the 3-voxel head at y 1.2 to 1.5, touching
        // the torso top and reaching the collider top.
        robotsPart(name + "Head", node(name + "Neck", model.TorsoTransform, new Vector3(0f, 0.1f, 0f)).transform, new Vector3(0f, 0.15f, 0f),
            MechBodyPartType.Head, 4, 3, 2, color);
        Transform waist = node(name + "Waist", upperBody.transform, new Vector3(0f, 0.7f, 0f)).transform;
        // The 2-voxel spine at the waist, y 0.7, spans y 0.6 to 0.8 and meets the torso bottom at
        // 0.8.
        robotsPart(name + "Spine", waist, Vector3.zero, MechBodyPartType.Spine, 6, 2, 2, color);

        foreach (bool left in new[] { true, false })
        {
            string side = left ? "Left" : "Right";
            // The sign mirrors every x offset, so each left node is the right one's mirror image.
            float x = left ? -1f : 1f;
            Transform shoulder = node(name + side + "Shoulder", model.TorsoTransform, new Vector3(0.4f * x, 0f, 0f)).transform;
            // The shoulder at x ±0.4, y 1.1 plus -0.2 puts the 6-voxel arm at y 0.6 to 1.2 and x
            // 0.3 to 0.5, flush against the torso side at 0.3.
            robotsPart(name + side + "Arm", shoulder, new Vector3(0f, -0.2f, 0f), left ? MechBodyPartType.LeftArm : MechBodyPartType.RightArm, 2, 6, 2, color);
            Transform hip = node(name + side + "Hip", waist, new Vector3(0.2f * x, -0.1f, 0f)).transform;
            // The hip at x ±0.2, y 0.6 plus -0.3 puts the 6-voxel leg at y 0 to 0.6, meeting the
            // spine bottom at 0.6 and reaching the ground.
            robotsPart(name + side + "Leg", hip, new Vector3(0f, -0.3f, 0f), left ? MechBodyPartType.LeftLeg : MechBodyPartType.RightLeg, 2, 6, 2, color);
            Transform foot = node(name + side + "Foot", hip, new Vector3(0f, -0.5f, 0.1f)).transform;
            if (left)
            {
                model.LowerLegLeft = foot;
                // The bow goes on the left shoulder and the sword on the right. The bow and arrow
                // holder start inactive, so a new humanoid shows only its sword.
                model.BowTransform = add<WeaponModel>(name + "Bow", shoulder, new Vector3(0f, -0.1f, 0.3f)).transform;
                model.BowTransform.GetComponent<WeaponModel>().WeaponType = WeaponType.Bow;
                model.BowTransform.gameObject.SetActive(false);
                model.ArrowHolder = node(name + "ArrowHolder", shoulder, new Vector3(0.2f, -0.1f, 0.3f)).transform;
                model.ArrowHolder.gameObject.SetActive(false);
            }
            else
            {
                model.LowerLegRight = foot;
                // Held forward at chest height: turning swings it level, tilting chops with it.
                var sword = add<WeaponModel>(name + "Sword", shoulder, new Vector3(0f, -0.15f, 0.2f));
                sword.WeaponType = WeaponType.Sword;
                model.SwordTransform = sword.transform;
                // The edge runs from z 0.1 to 1 along the sword. robotsBlade sizes its box 0.05 x
                // 0.05 x 0.95, centred at z 0.55.
                model.SwordHitArea = robotsBlade<SwordHitArea>(name + "SwordHitArea", sword.transform, new Vector3(0f, 0f, 0.1f), new Vector3(0f, 0f, 1f));
                var block = add<SwordBlockArea>(name + "SwordBlockArea", sword.transform);
                block.SwordHitArea = model.SwordHitArea;
                // The block box spans z 0.05 to 1.05 and is 0.2 wide, so it encloses the whole hit
                // area.
                box(block.gameObject, new Vector3(0.2f, 0.2f, 1f), true).center = new Vector3(0f, 0f, 0.55f);
            }
        }

        model.JetpackVFX = add<JetpackVFX>(name + "Jetpack", model.TorsoTransform, new Vector3(0f, -0.1f, -0.2f));
        model.JetpackVFX.ParticleSystems = new[] { model.JetpackVFX.gameObject.AddComponent<ParticleSystem>() };
        var flame = node(name + "JetpackFlame", model.JetpackVFX.transform);
        // The flame starts hidden and is reachable only through EnabledGameObjects.
        flame.SetActive(false);
        model.JetpackVFX.EnabledGameObjects = new[] { flame };
        if (isPlayer)
        {
            model.ConstructionProps = add<ConstructionProps>(name + "ConstructionProps", model.transform);
        }

        // A 1.5 m high collider centred at 0.75 spans y 0 to 1.5, matching the feet and the head
        // top above.
        var go = robotsCharacterObject(name, new Vector3(0.6f, 1.5f, 0.6f), new Vector3(0f, 0.75f, 0f));
        if (!isPlayer)
        {
            // Only non-players get this component. It starts with an empty array so that callers,
            // like the bowman setup, can replace it.
            go.AddComponent<PreconfiguredUpgradeCollection>().Upgrades = new UpgradeTypeAndLevel[0];
        }
        var mover = go.AddComponent<FirstPersonMover>();
        mover.CharacterModelPrefab = model;
        // The camera holder sits at y 1.5, level with the head top and the collider top.
        mover.CameraHolderTransform = node(name + "CameraHolder", go.transform, new Vector3(0f, 1.5f, 0f)).transform;
        mover.NumFramesToSumCursorMovements = 5;
        mover.MaxSpeed = 4f;
        mover.AttackSpeed = 1f;
        mover.CursorRotationSpeedHorizontal = 2f;
        mover.CursorRotationSpeedVertical = 2f;
        // Camera tilt is limited to ±60 either way.
        mover.MinCameraTilt = -60f;
        mover.MaxCameraTilt = 60f;
        mover.JumpVelocity = new Vector3(0f, 8f, 0f);
        mover.KickVelocityMagnitude = 4f;
        mover.KickedVelocityMagnitude = 12f;
        mover.MaxDistanceToKick = 2f;
        mover.KickedTimeToStayDown = 2f;
        mover.VelocityKnockbackOnImpact = 4f;
        mover.DistanceToKnockback = 0.5f;
        return mover;
    }

    // A walker (Character with an Animator): its body is the root part, with two legs and a power
    // crystal on its back that explodes when cut and kills it.
    private static T robotsWalker<T>(string name, Color color, Transform explosionVFX) where T : Character
    {
        // A 1.6 m collider centred at 0.8 spans y 0 to 1.6. The Animator is added before T.
        var go = robotsCharacterObject(name, new Vector3(1f, 1.6f, 0.8f), new Vector3(0f, 0.8f, 0f));
        go.AddComponent<Animator>();
        var walker = go.AddComponent<T>();
        walker.MaxSpeed = 2f;

        // The 8x4x6 body at y 1.2 spans y 1.0 to 1.4.
        var body = robotsPart(name + "Body", go.transform, new Vector3(0f, 1.2f, 0f), MechBodyPartType.Torso, 8, 4, 6, color);
        foreach (bool left in new[] { true, false })
        {
            string side = left ? "Left" : "Right";
            Transform hip = node(name + side + "Hip", go.transform, new Vector3(left ? -0.3f : 0.3f, 1f, 0f)).transform;
            // The hip at y 1 plus -0.5 puts the 10-voxel leg at y 0 to 1, under the body bottom,
            // with the legs at x ±0.3 inside the body's ±0.4 width.
            robotsPart(name + side + "Leg", hip, new Vector3(0f, -0.5f, 0f), left ? MechBodyPartType.LeftLeg : MechBodyPartType.RightLeg, 2, 10, 2, color);
        }
        Transform crystalJoint = node(name + "CrystalJoint", go.transform, new Vector3(0f, 1.4f, -0.2f)).transform;
        // The joint at y 1.4 and z -0.2 plus 0.1 puts the 2x2x2 crystal at y 1.4 to 1.6 on the
        // back of the body, topping out at the collider top.
        var crystal = robotsPart(name + "PowerCrystal", crystalJoint, new Vector3(0f, 0.1f, 0f), MechBodyPartType.PowerCrystal, 2, 2, 2, new Color(0.3f, 1f, 1f));
        var explode = crystal.gameObject.AddComponent<ExplodeWhenCut>();
        explode.ExplosionVFXPrefab = explosionVFX;
        explode.ExplosionSpawnPoint = crystal.transform;
        explode.OwnerCharacter = walker;
        explode.ExplosionRadius = 0.3f;
        explode.KillingExplosionRadius = 0.6f;
        // A cut crystal explodes the body and hides the crystal itself. With OthersRequiredToKill
        // empty, no other ExplodeWhenCut is required.
        explode.BodyPartsToExplode = new[] { body };
        explode.BodyPartsToHide = new[] { crystal };
        explode.OthersRequiredToKill = new ExplodeWhenCut[0];
        return walker;
    }

    // The root of a character prefab. Its garbage target counts as sorted while it lives, so that garbage clean-ups
    // (GarbageManager.DestroyAllGarbage destroys every target that isn't sorted) leave it alone; dying makes it
    // ready to collect.
    private static GameObject robotsCharacterObject(string name, Vector3 colliderSize, Vector3 colliderCenter)
    {
        var go = prefab(name);
        go.AddComponent<Rigidbody>().freezeRotation = true;
        box(go, colliderSize).center = colliderCenter;
        go.AddComponent<GarbageTarget>().State = GarbageState.Sorted;
        return go;
    }

    /// <summary>
    /// The name, spawn ID and cost are written onto the prefab's Character itself. The returned
    /// configuration carries only the type and the prefab's transform.
    /// </summary>
    private static EnemyConfiguration robotsEnemy(Character enemy, EnemyType type, string characterName, string spawnID, int spawnCost, string idleSpeechName)
    {
        enemy.CharacterName = characterName;
        enemy.SpawnID = spawnID;
        enemy.SpawnCost = spawnCost;
        var speaker = enemy.gameObject.AddComponent<EnemySpeaker>();
        speaker.IdleSpeechName = idleSpeechName;
        // Every enemy gets the same idle wait range of 8 to 15, including the garbage robot.
        speaker.WaitBetweenIdleSpeak = robotsRange(8f, 15f);
        return new EnemyConfiguration { EnemyType = type, EnemyPrefab = enemy.transform };
    }

    // A cutting edge from EdgePoint1 to EdgePoint2 (both local, the second the larger), with a trigger around it.
    private static T robotsBlade<T>(string name, Transform parent, Vector3 edge1, Vector3 edge2) where T : BladeCutArea
    {
        var blade = add<T>(name, parent);
        blade.EdgePoint1 = node(name + "Edge1", blade.transform, edge1).transform;
        blade.EdgePoint2 = node(name + "Edge2", blade.transform, edge2).transform;
        // The box size is the edge span plus 0.05 on each axis, centred between the points. Edge
        // points of (-0.1,0,0) and (0.1,0,0) give a size of 0.25 x 0.05 x 0.05 at the origin.
        box(blade.gameObject, edge2 - edge1 + new Vector3(0.05f, 0.05f, 0.05f), true).center = (edge1 + edge2) * 0.5f;
        return blade;
    }

    private static T robotsProbe<T>(string name, Vector3 size) where T : Component
    {
        // The probe is a standalone prefab holding only its box and T. The caller keeps the
        // component, not the object.
        var go = prefab(name);
        box(go, size, true);
        return go.AddComponent<T>();
    }

    // A particle effect that removes itself, or gives itself back to its pool.
    private static GameObject robotsEffect(string name, bool pooled = false)
    {
        var go = prefab(name);
        go.AddComponent<ParticleSystem>();
        if (pooled)
        {
            go.AddComponent<DestroyPooledAfterWait>();
        }
        else
        {
            // Only the unpooled variant gets a wait time here. The pooled variant's
            // DestroyPooledAfterWait is left without one.
            go.AddComponent<DestroyAfterWait>().WaitTime = 1f;
        }
        return go;
    }
}
