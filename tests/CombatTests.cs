using System.Linq;
using PicaVoxel;
using UnityEngine;
using Xunit;

public class CombatTests : GameTest
{
    /// <summary>
    /// Set only by startStory; place, swing, shoot, energy and model all read it.
    /// </summary>
    private FirstPersonMover _player;

    // A Story game, once the construction sequence has handed the controls to the player.
    private void startStory()
    {
        Host.Click("StoryButton");
        Host.Seconds(3.5f);
        _player = Singleton<CharacterTracker>.Instance.GetPlayer();
    }

    // One of the level's enemies (AI held until the lift arrives), placed in front of the player and facing it.
    private FirstPersonMover enemy(int index, float distance = 1f)
    {
        // The tracker lists Characters, so the cast throws InvalidCastException for an enemy that
        // is not a FirstPersonMover.
        return place((FirstPersonMover)enemies[index], distance);
    }

    private FirstPersonMover place(FirstPersonMover enemy, float distance)
    {
        // With the player at the origin facing +z and distance 1, the enemy lands at (0, 0, 1). A
        // negative distance puts it behind the player.
        enemy.transform.position = _player.transform.position + _player.transform.forward * distance;
        // The enemy always faces the player's backward direction, so one placed at a negative
        // distance has its back to the player.
        enemy.transform.rotation = Quaternion.LookRotation(-_player.transform.forward);
        return enemy;
    }

    // Upgrades granted with skill points, as buying them does (one point left over keeps the upgrade UI out of it).
    private static void grant(params UpgradeType[] types)
    {
        var upgrades = Singleton<UpgradeManager>.Instance;
        // Three upgrades give four points, and one is left after the purchases.
        upgrades.SetAvailableSkillPoints(types.Length + 1);
        foreach (var type in types)
        {
            // Asks for the level just above the current one, so granting the same type twice buys
            // two levels. A refused purchase fails the test.
            Assert.True(upgrades.TryUpgradeAbility(upgrades.GetUpgrade(type, upgrades.GetPlayerUpgradeLevel(type) + 1)));
        }
    }

    // A sword swing at an enemy 1 m ahead: the camera tilts and turns to the start, then the blade sweeps (turning
    // and tilting each frame) touching the enemy's chunks.
    private void swing(FirstPersonMover enemy, float tilt, float startYaw, float yawPerFrame, int frames, float tiltPerFrame = 0f)
    {
        place(enemy, 1f);
        // P1_MoveTurnLookJump expects Host.Mouse(10, 5) to turn the player 20 degrees and tilt it
        // to -10, so values are halved to get degrees. With a target tilt of 4 and a current tilt
        // of 0, DeltaAngle gives -4, the mouse y is -2, and the tilt moves by +4 to reach 4.
        Host.Mouse(startYaw / 2f, Mathf.DeltaAngle(tilt, _player.GetTilt()) / 2f);
        Host.Frames(2);
        Host.Press(KeyCode.Mouse0);
        Host.Frames(1);
        // The stub Animator fires no clip events, so the swing's start and end are sent by hand
        // around the sweep.
        Host.Animation("PlayerUpperBody", "OnSwordSwingStarted");
        for (int i = 0; i < frames; i++)
        {
            // Every chunk is touched on every frame because no physics decides which chunks
            // overlap the blade.
            touchAll(model.SwordHitArea.gameObject, enemy);
            // Positive tiltPerFrame is sent as negative mouse y, so the tilt grows by tiltPerFrame
            // each frame.
            Host.Mouse(yawPerFrame / 2f, -tiltPerFrame / 2f);
            Host.Frames(1);
        }
        Host.Animation("PlayerUpperBody", "OnSwordCutFinished");
    }

    private static void touchAll(GameObject blade, Character enemy)
    {
        foreach (var chunk in enemy.GetComponentsInChildren<Chunk>())
        {
            Host.Touch(blade, chunk.gameObject);
        }
    }

    private static Voxel[] voxels(Character character)
    {
        // Counts only Active voxels. Cut voxels still count until the game clears them.
        return character.GetComponentsInChildren<Volume>().SelectMany(volume => volume.GetCurrentFrame().Voxels).Where(voxel => voxel.Active).ToArray();
    }

    private static GarbageTarget garbage(string name)
    {
        // Single fails the test unless exactly one target has that name.
        return Object.FindObjectsOfType<GarbageTarget>().Single(target => target.name == name);
    }

    // Draws the bow for the given time and releases the arrow.
    private ArrowProjectile shoot(float drawSeconds)
    {
        Host.Hold(KeyCode.Mouse0);
        Host.Seconds(drawSeconds);
        // The arrow is taken while drawn, from under ArrowHolder, before the release.
        var arrow = model.ArrowHolder.GetComponentInChildren<ArrowProjectile>();
        Host.Release(KeyCode.Mouse0);
        Host.Frames(2);
        return arrow;
    }

    private float energy => _player.GetEnergySource().GetCurrentEnergy();

    private CharacterModel model => _player.GetCharacterModel();

    /// <summary>
    /// Tests use indices 0 and 1, so the level must hold at least two enemies.
    /// </summary>
    private static System.Collections.Generic.List<Character> enemies => Singleton<CharacterTracker>.Instance.GetEnemyCharacters();

    [Fact]
    public void P1_MoveTurnLookJump()
    {
        startStory();
        Vector3 start = _player.transform.position;

        Host.Hold(KeyCode.W);
        Host.Seconds(0.5f);
        Host.Release(KeyCode.W);
        Host.Mouse(10f, 5f);
        Host.Frames(2);
        // Moving 2.5 to 3.5 m along z in 0.5 s means 5 to 7 m/s, with the player starting out
        // facing +z.
        Assert.InRange(_player.transform.position.z - start.z, 2.5f, 3.5f);
        Assert.Equal(20f, _player.transform.eulerAngles.y, 1);
        // DeltaAngle maps a tilt stored as 350 to -10.
        Assert.Equal(-10f, Mathf.DeltaAngle(0f, _player.GetTilt()), 1);

        Host.Press(KeyCode.Space);
        Host.Frames(1);
        Assert.True(_player.IsJumping());
        Assert.Equal(_player.JumpVelocity, _player.GetComponent<Rigidbody>().velocity);
        Host.Seconds(0.5f);
        // Landing is a contact made by the host between the floor probe and the floor.
        Host.Touch(_player.GetComponentInChildren<FloorTriggerProbe>().gameObject, Host.Find("StartAreaFloor"));
        Assert.False(_player.IsJumping());

        // In the pause menu the controls leave the player alone.
        Host.Press(KeyCode.Escape);
        Host.Mouse(10f, 0f);
        Host.Frames(2);
        // Still 20 degrees: the mouse turn made while paused is ignored.
        Assert.Equal(20f, _player.transform.eulerAngles.y, 1);
        AssertNoExceptions();
    }

    [Fact]
    public void P2_SwordCutsVoxelBodyParts()
    {
        startStory();
        var enemy = this.enemy(0);
        int before = voxels(enemy).Length;

        // The swing starts 10 degrees right and sweeps 5 degrees left per frame for 3 frames,
        // ending 5 degrees left.
        swing(enemy, 0f, 10f, -5f, 3);
        Voxel[] cut = voxels(enemy).Where(voxel => voxel.Value == 1).ToArray();
        Assert.NotEmpty(cut);
        Assert.All(cut, voxel => Assert.Equal(Singleton<AttackManager>.Instance.HitColor, voxel.Color));

        Host.Seconds(Singleton<AttackManager>.Instance.VoxelCutDuration + 0.1f);
        Assert.DoesNotContain(voxels(enemy), voxel => voxel.Value == 1);
        // The count drops by exactly the number of cut voxels, so no other voxel was removed.
        Assert.Equal(before - cut.Length, voxels(enemy).Length);
        AssertNoExceptions();
    }

    [Fact]
    public void P3_SeveringAndDamage()
    {
        startStory();
        var enemy = this.enemy(0);

        // A level cut through the left arm below its joint: the loose lower end falls off.
        swing(enemy, 4f, 10f, -5f, 10);
        Host.Seconds(0.5f);
        var armEnd = garbage("SeveredBodyPart(Clone)SwordsmanLeftArm");
        Assert.Equal(GarbageState.ReadyToCollect, armEnd.State);
        Assert.Equal(MechBodyPartType.LeftArm, armEnd.SortingBodyPartType);
        Assert.True(enemy.IsAlive());

        // A low cut through the waist above the left leg: the leg comes off whole; the robot hops on one leg.
        swing(enemy, 16f, 10f, -5f, 10);
        Host.Seconds(0.5f);
        var leg = garbage("SeveredBodyPartChildConnections");
        Assert.Equal(MechBodyPartType.LeftLeg, leg.SortingBodyPartType);
        Assert.Equal("SwordsmanLeftLeg", leg.GetComponentInChildren<MechBodyPart>().name);
        Assert.True(enemy.IsAlive());
        Assert.True(enemy.GetCharacterModel().LegsAnimator.GetBool("IsOneLeggedRight"));

        // The other leg: with both legs gone the robot dies and becomes garbage.
        swing(enemy, 16f, -45f, 5f, 10);
        // Checked without a wait after the swing.
        Assert.False(enemy.IsAlive());
        Assert.True(enemy.IsDamaged(MechBodyPartType.RightLeg));
        Assert.Equal(GarbageState.ReadyToCollect, enemy.GetComponent<GarbageTarget>().State);
        AssertNoExceptions();
    }

    [Fact]
    public void P3_HeadOrRightArmLossKills()
    {
        startStory();
        var first = enemy(0);
        // Placed 3 m out at first; its own swing later moves it to 1 m.
        var second = enemy(1, 3f);
        swing(first, -20f, 10f, -5f, 10);
        Host.Seconds(1f);
        Assert.False(first.IsAlive());
        Assert.Equal(MechBodyPartType.Head, garbage("SeveredBodyPart(Clone)SwordsmanHead").SortingBodyPartType);

        // A downward chop through the right shoulder: the arm falls off, the sword is dropped, the robot dies.
        swing(second, -30f, -39f, 0f, 10, 6f);
        Assert.False(second.IsAlive());
        Assert.True(second.IsDamaged(MechBodyPartType.RightArm));
        // Expects exactly two DroppedSword targets once both robots have died.
        Assert.Equal(2, Object.FindObjectsOfType<GarbageTarget>().Count(target => target.name == "DroppedSword"));
        AssertNoExceptions();
    }

    [Fact]
    public void P4_Bow()
    {
        startStory();
        grant(UpgradeType.BowUnlock);
        Host.Press(KeyCode.Alpha2);
        // Tilts the view 8 degrees the other way from the mouse y sign, as the swing helper's tilt
        // trace shows.
        Host.Mouse(0f, -4f);
        Host.Frames(2);
        Assert.True(Host.Find("PlayerBow").activeInHierarchy);

        // Drawn: an arrow is nocked for one energy; released, it flies ahead and cuts the enemy in its path.
        Host.Hold(KeyCode.Mouse0);
        Host.Seconds(0.4f);
        var arrow = model.ArrowHolder.GetComponentInChildren<ArrowProjectile>();
        // Energy starts at 3 (see P7_Energy) and drops by 1 for the arrow. Recharge at up to 0.5
        // per second adds at most 0.2 over 0.4 s.
        Assert.InRange(energy, 2f, 2.5f);
        var enemy = this.enemy(0, 4f);
        int before = voxels(enemy).Length;
        Host.Release(KeyCode.Mouse0);
        Host.Frames(2);
        Vector3 released = arrow.transform.position;
        for (int i = 0; i < 8; i++)
        {
            touchAll(arrow.BladeCutArea.gameObject, enemy);
            Host.Frames(1);
        }
        // The arrow has moved more than 4 m along the player's forward direction, past the enemy's
        // distance.
        Assert.True(Vector3.Dot(arrow.transform.position - released, _player.transform.forward) > 4f);
        Host.Seconds(0.5f);
        Assert.True(voxels(enemy).Length < before);

        // Aim time slows time while drawing; a seeking arrow turns towards the enemy it was shot beside.
        grant(UpgradeType.ArrowWidth, UpgradeType.AimTime, UpgradeType.SeekingArrows);
        place(enemy, 8f);
        place((FirstPersonMover)enemies[1], -8f);
        // The player turns 20 degrees right after placing the enemies, so the front enemy is left
        // of the aim. Turning towards it lowers the arrow's yaw, hence the check below for a
        // negative DeltaAngle.
        Host.Mouse(10f, 0f);
        Host.Frames(2);
        Host.Hold(KeyCode.Mouse0);
        Host.Seconds(0.2f);
        // While the bow is being drawn with AimTime, the time scale is 0.3.
        Assert.Equal(0.3f, Time.timeScale, 2);
        var seeking = shoot(0.2f);
        Assert.Equal(1f, Time.timeScale, 2);
        float yaw = seeking.transform.eulerAngles.y;
        Host.Frames(10);
        Assert.True(Mathf.DeltaAngle(yaw, seeking.transform.eulerAngles.y) < -3f);
        AssertNoExceptions();
    }

    [Fact]
    public void P5_KickAndGetUp()
    {
        startStory();
        Random.InitState(3);
        Animator legs = model.LegsAnimator;
        Host.Press(KeyCode.Mouse1);
        Host.Frames(1);
        // Before KickUnlock, pressing the right mouse button plays no kick.
        Assert.NotEqual("KickForwardSideLeft", legs.CurrentState);
        grant(UpgradeType.KickUnlock);
        var enemy = this.enemy(0, 1.2f);
        var dead = this.enemy(1, 1.5f);
        // Moves the second robot 1 m to the player's right so both robots are touched by the same
        // kick probe.
        dead.transform.position += _player.transform.right;
        dead.Kill(null);
        // The AI is on in the arena (the lift's arrival, F4); a knocked-down robot gets up by its controls.
        Singleton<AIManager>.Instance.ActivateEnemyAI();

        Host.Press(KeyCode.Mouse1);
        Host.Frames(1);
        Assert.Equal("KickForwardSideLeft", legs.CurrentState);
        Host.Animation("PlayerLegs", "EnableLeftLegKickProbe");
        var probe = model.LowerLegLeft.GetComponentInChildren<KickTriggerProbe>().gameObject;
        Host.Touch(probe, enemy.gameObject);
        Host.Touch(probe, dead.gameObject);
        Assert.True(enemy.IsOnFloorFromKick());
        Assert.True(enemy.GetComponent<Rigidbody>().velocity.magnitude > 0f);
        // A player facing +z gives (0, 0.75, 1) times KickedVelocityMagnitude.
        Assert.Equal((_player.transform.forward + _player.transform.up * 0.75f) * _player.KickedVelocityMagnitude, dead.GetComponent<Rigidbody>().velocity);

        // Checked half a second before KickedTimeToStayDown runs out.
        Host.Seconds(enemy.KickedTimeToStayDown - 0.5f);
        Assert.True(enemy.HasFallenDown());
        // The robot gets up only after the host reports its floor contact.
        Host.Touch(enemy.GetComponentInChildren<FloorTriggerProbe>().gameObject, Host.Find("StartAreaFloor"));
        Host.Seconds(2f);
        Assert.False(enemy.HasFallenDown());
        // Once the kick's animation is over, the player swings again.
        Host.Press(KeyCode.Mouse0);
        Host.Frames(1);
        Assert.Equal("ReadyStrike", model.UpperAnimator.CurrentState);
        AssertNoExceptions();
    }

    [Fact]
    public void P6_Jetpack()
    {
        startStory();
        grant(UpgradeType.EnergyCapacity, UpgradeType.Jetpack);
        // Base energy of 3 plus 1 from EnergyCapacity.
        Assert.Equal(4f, energy);
        Vector3 start = _player.transform.position;

        Host.Hold(KeyCode.LeftShift);
        Host.Frames(2);
        Assert.True(_player.IsJetpackEngaged());
        Assert.True(Host.Find("PlayerJetpackFlame").activeInHierarchy);
        AudioClip loop = Singleton<AudioLibrary>.Instance.JetpackLoop.Clip;
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), source => source.clip == loop && source.loop && source.isPlaying);
        Host.Seconds(0.5f);
        // Covering 6 to 9 m in 0.5 s means 12 to 18 m/s.
        Assert.InRange(_player.transform.position.z - start.z, 6f, 9f);
        Assert.True(energy < 4f);

        Host.Release(KeyCode.LeftShift);
        Host.Seconds(1f);
        Assert.False(_player.IsJetpackEngaged());
        Assert.False(Host.Find("PlayerJetpackFlame").activeInHierarchy);
        // No source plays the loop clip, whether looping or not.
        Assert.DoesNotContain(Object.FindObjectsOfType<AudioSource>(), source => source.clip == loop && source.isPlaying);
        AssertNoExceptions();
    }

    [Fact]
    public void P7_Energy()
    {
        startStory();
        grant(UpgradeType.BowUnlock);
        Host.Press(KeyCode.Alpha2);
        Assert.Equal(3f, energy);

        for (int i = 0; i < 3; i++)
        {
            // Each shot nocks an arrow for one energy, so three shots take the 3 energy down below
            // 1.
            shoot(0.25f);
        }
        Assert.True(energy < 1f);
        Host.Press(KeyCode.Mouse0);
        Host.Frames(1);
        // Host.Screen lists the visible texts as "name: text".
        Assert.Contains("InsufficientEnergyText: Not Enough Energy!", Host.Screen());
        Assert.Null(model.ArrowHolder.GetComponentInChildren<ArrowProjectile>());

        float start = energy;
        Host.Seconds(1f);
        // Recharge is 0.5 per second, and EnergyRecharge raises it to 0.75.
        Assert.Equal(0.5f, energy - start, 2);
        grant(UpgradeType.EnergyRecharge);
        start = energy;
        Host.Seconds(1f);
        Assert.Equal(0.75f, energy - start, 2);
        AssertNoExceptions();
    }

    // The enemy strikes (as its AI does) and its sword meets the player's.
    private void enemyStrike(FirstPersonMover enemy)
    {
        // The attack key is held for one frame and then released, as the AI does.
        enemy.SetAttackKeyDown(true);
        Host.Frames(1);
        enemy.SetAttackKeyDown(false);
        // The enemy's swing-start event is sent directly to its upper animator object, since the
        // stub Animator fires no events.
        Engine.SendEvent(enemy.GetCharacterModel().UpperAnimator.gameObject, "OnSwordSwingStarted");
        Host.Touch(_player.GetComponentInChildren<SwordBlockArea>().gameObject, enemy.GetComponentInChildren<SwordBlockArea>().gameObject);
    }

    [Fact]
    public void P8_SwordBlockAndParry()
    {
        startStory();
        var enemy = this.enemy(0, 1.2f);
        Animator enemyUpper = enemy.GetCharacterModel().UpperAnimator;

        // Without the block upgrade the strike goes on.
        enemyStrike(enemy);
        Assert.True(enemy.IsSwingingSword());
        // Ends the unblocked swing so the next strike starts fresh.
        Engine.SendEvent(enemyUpper.gameObject, "OnSwordCutFinished");

        grant(UpgradeType.BlockSwords);
        Host.Seconds(0.5f);
        enemyStrike(enemy);
        Assert.False(enemy.IsSwingingSword());
        Assert.True(enemyUpper.GetBool("BounceSword"));
        Assert.StartsWith("Block", model.UpperAnimator.CurrentState);
        Assert.NotNull(Host.Find("SwordBlockVFX(Clone)"));

        grant(UpgradeType.UnbalanceOpponent);
        Host.Seconds(0.5f);
        enemyStrike(enemy);
        Assert.False(enemy.IsSwingingSword());
        Assert.True(enemyUpper.GetBool("BounceSwordUnbalanced"));
        Host.Seconds(0.2f);
        // BounceSwordUnbalanced is cleared again within 0.2 s.
        Assert.False(enemyUpper.GetBool("BounceSwordUnbalanced"));
        AssertNoExceptions();
    }

    [Fact]
    public void P9_MortarShellsAndShrapnel()
    {
        startStory();
        Random.InitState(1);
        Vector3 at = _player.transform.position;
        // Spawns the walker 2 m ahead, with the player's position as the second argument.
        var walker = Singleton<EnemyFactory>.Instance.SpawnEnemy(EnemyType.MortarWalker, at + _player.transform.forward * 2f, at).GetComponent<MortarWalker>();
        Host.Frames(1);
        // Fired as its AI fires (E4).
        walker.SetProjectileVelocity(10f);
        walker.SetAttackKeyDown(true);
        Host.Frames(1);
        var shell = Object.FindObjectsOfType<MortarProjectile>().Single();
        Host.Seconds(0.3f);
        Host.Touch(shell.gameObject, Host.Find("StartAreaFloor"));
        Host.Seconds(0.5f);
        // The shell is still active 0.5 s after landing and gone by 1.2 s.
        Assert.True(shell.gameObject.activeInHierarchy);
        Assert.False(_player.HasFallenDown());

        Host.Seconds(0.7f);
        Assert.False(shell.gameObject.activeInHierarchy);
        Assert.True(Host.Find("MortarExplodeVFX(Clone)").activeInHierarchy);
        BulletProjectile[] shrapnel = Object.FindObjectsOfType<BulletProjectile>();
        Assert.Equal(shell.NumShrapnelsToCreate, shrapnel.Length);
        Assert.True(_player.HasFallenDown());

        // A piece of shrapnel stabs the robot in its path.
        var enemy = (FirstPersonMover)enemies[0];
        Assert.False(enemy.HasFallenDown());
        // Adds (target − chest) to the robot's position, so its chest centre lands 1.5 m along the
        // first shrapnel's flight.
        enemy.transform.position = shrapnel[0].transform.position + shrapnel[0].transform.forward * 1.5f - enemy.GetCenterOfChestPosition() + enemy.transform.position;
        int before = voxels(enemy).Length;
        for (int i = 0; i < 10; i++)
        {
            touchAll(shrapnel[0].gameObject, enemy);
            Host.Frames(1);
        }
        // The shrapnel piece is deactivated after hitting the robot.
        Assert.False(shrapnel[0].gameObject.activeInHierarchy);
        Host.Seconds(0.3f);
        Assert.True(voxels(enemy).Length < before);
        AssertNoExceptions();
    }
}
