/*
 * Starts each test in one of two ways: by riding the lift into Story1 through enterArena, or by
 * storing another level ID and restarting through startStoryAt. Either way, _player is set. The
 * tests then win by killing every enemy, advance simulated time through Host, and assert object
 * states, positions and voxel counts. Trigger contacts that the physics would make are simulated
 * with Host.Touch, directly or through touchAll, touchChunks, touchForcefield and fallOut.
 * Random.InitState(1) fixes Unity's random sequence wherever exact counts are asserted.
 */
using System.Collections.Generic;
using System.Linq;
using PicaVoxel;
using UnityEngine;
using Xunit;

// G and H: the garbage collection after a win, the garbage room, and the arena's hazards. A level with a hazard is
// reached by storing it as the Story game's current level, as the game does after the wins before it.
public class GarbageAndHazardTests : GameTest
{
    /// <summary>
    /// Set by enterArena or startStoryAt; winRound, touchForcefield and every test use it, so one
    /// of those must run first.
    /// </summary>
    private FirstPersonMover _player;

    [Fact]
    public void G1_GarbageCollection()
    {
        Random.InitState(1);
        enterArena();
        winRound();
        // Five seconds after the win: the chute door has swapped to its open form, two robots
        // exist, and two pieces are being collected.
        Host.Seconds(5);

        Assert.False(Host.Find("GarbageShuteStaticDoor").activeSelf);
        Assert.True(Host.Find("GarbageShuteDoor").activeSelf);
        Assert.Equal(2, Object.FindObjectsOfType<GarbageRobot>().Length);
        Assert.Equal(2, garbage().Count(piece => piece.State == GarbageState.BeingCollected));

        // Twenty seconds after the win in all: the robots are gone and all four pieces, the two
        // dead bodies and two swords counted in G2, lie in the chute between x 17 and 22.
        Host.Seconds(15);
        Assert.Empty(Object.FindObjectsOfType<GarbageRobot>());
        Assert.Equal(4, garbage().Count);
        Assert.All(garbage(), piece => Assert.Equal(GarbageState.InGarbageShute, piece.State));
        Assert.All(garbage(), piece => Assert.InRange(piece.transform.position.x, 17f, 22f));
        Assert.True(Host.Find("GarbageShuteStaticDoor").activeSelf);
        Assert.False(Host.Find("GarbageShuteDoor").activeSelf);
        AssertNoExceptions();
    }

    [Fact]
    public void G2_SortingConveyorsDisposalAndCleanup()
    {
        Random.InitState(1);
        enterArena();
        winRound();
        // The same twenty seconds as G1, after which every piece is in the chute.
        Host.Seconds(20);
        List<GarbageTarget> pieces = garbage();
        GarbageTarget[] swords = pieces.Where(piece => piece.SortingWeaponType == WeaponType.Sword).ToArray();
        // Bodies are the pieces with a Character; garbage() has already dropped any that are
        // alive.
        GarbageTarget[] bodies = pieces.Where(piece => piece.GetComponent<Character>() != null).ToArray();
        float[] startX = pieces.Select(piece => piece.transform.position.x).ToArray();
        Assert.Equal(new[] { 2, 2 }, new[] { swords.Length, bodies.Length });

        touchAll("GarbageConveyorMoveArea", pieces);
        Host.Seconds(1);
        // One second on the conveyor moves every piece more than 1.5 units toward +x.
        Assert.All(pieces, piece => Assert.True(piece.transform.position.x > startX[pieces.IndexOf(piece)] + 1.5f));

        touchAll("GarbageSorterTrigger", pieces);
        Host.Seconds(8);
        Vector3 weaponSorter = Host.Find("WeaponSorter").transform.position;
        Vector3 headSorter = Host.Find("HeadSorter").transform.position;
        // After sorting, swords are Sorted and lie nearer the weapon sorter than the head sorter,
        // while bodies stay in the chute.
        Assert.All(swords, sword => Assert.Equal(GarbageState.Sorted, sword.State));
        Assert.All(swords, sword => Assert.True((sword.transform.position - weaponSorter).magnitude < (sword.transform.position - headSorter).magnitude));
        Assert.All(bodies, body => Assert.Equal(GarbageState.InGarbageShute, body.State));

        Host.Touch(Host.Find("GarbageDisposalArea"), bodies[0].gameObject);
        Host.Touch(Host.Find("GarbageDisposalArea"), _player.gameObject);
        Host.Frames(1);
        // Unity's == reports a destroyed object as null, so this shows the disposal area destroyed
        // the body, while the player touching the same area lives.
        Assert.True(bodies[0] == null);
        Assert.True(_player != null && _player.IsAlive());

        // Back down to the upgrade room, then up to the next level: what is left unsorted is cleared on the way.
        Host.Touch(Host.Find("Lift"), _player.gameObject);
        // Six seconds is the lift ride, as in enterArena; the second touch rides back up.
        Host.Seconds(6);
        Host.Touch(Host.Find("Lift"), _player.gameObject);
        Host.Seconds(3);
        // The unsorted body is gone after the ride, the sorted swords remain, and the next level
        // has three living enemies.
        Assert.True(bodies[1] == null);
        Assert.All(swords, sword => Assert.True(sword != null));
        Assert.Equal(3, Singleton<CharacterTracker>.Instance.GetEnemyCharacters().Count(enemy => enemy != null && enemy.IsAlive()));
        Assert.True(_player != null);
        AssertNoExceptions();
    }

    [Fact]
    public void G3_GarbageForcefield()
    {
        enterArena();
        winRound();
        Host.Seconds(5);
        // touchForcefield places the player one unit on the arena side and runs a frame after the
        // contact.
        Vector3 start = touchForcefield();

        // The player is pushed more than a further unit back and is still moving toward -x.
        Assert.True(_player.transform.position.x < start.x - 1f);
        Assert.True(_player.GetComponent<Rigidbody>().velocity.x < 0f);
        Assert.Equal("AnnounceAccessDenied0", Host.Find("AnnouncerSpeaker").GetComponent<AudioSource>().clip.name);
        Assert.True(Host.Find("ForcefieldRepulseVFX").GetComponent<ParticleSystem>().isPlaying);
        AssertNoExceptions();
    }

    // The forcefield guards the garbage room only while the chute is open.
    [Fact]
    public void G3_ForcefieldRepelsOnlyWhileTheChuteIsOpen()
    {
        enterArena();
        Vector3 start = touchForcefield();
        // Before the win the chute is closed, so the contact leaves the player where it stood.
        Assert.Equal(start, _player.transform.position);

        winRound();
        // Twenty seconds after the win the chute is closed again, as in G1, and the field neither
        // moves the player nor plays the denial clip.
        Host.Seconds(20);
        Assert.True(Host.Find("GarbageShuteStaticDoor").activeSelf);
        start = touchForcefield();
        Assert.Equal(start, _player.transform.position);
        Assert.NotEqual("AnnounceAccessDenied0", Host.Find("AnnouncerSpeaker").GetComponent<AudioSource>().clip.name);
        AssertNoExceptions();
    }

    // A ride up while a garbage robot holds a piece: the ride destroys the piece, and the robot goes on without it.
    [Fact]
    public void G4_RideUpWhileAGarbageRobotHoldsAPiece()
    {
        Random.InitState(1);
        enterArena();
        winRound();
        // The player rides down at once; the loop then waits up to 30 half-second steps (15
        // seconds) until some robot is holding a piece.
        Host.Touch(Host.Find("Lift"), _player.gameObject);
        Host.Seconds(6);
        for (int i = 0; i < 30 && !Object.FindObjectsOfType<GarbageRobot>().Any(robot => robot.HasGarbageAttached()); i++)
        {
            Host.Seconds(0.5f);
        }
        Assert.Contains(Object.FindObjectsOfType<GarbageRobot>(), robot => robot.HasGarbageAttached());

        // The ride back up starts while the piece is held; twenty seconds later no robot remains
        // and no exception was logged.
        Host.Touch(Host.Find("Lift"), _player.gameObject);
        Host.Seconds(20);
        Assert.Empty(Object.FindObjectsOfType<GarbageRobot>());
        AssertNoExceptions();
    }

    [Fact]
    public void H1_SawBlade()
    {
        startStoryAt("Story2");
        SawBlade blade = Object.FindObjectOfType<SawBlade>();
        Vector3 start = blade.transform.position;
        // Ten frames move the blade more than half a unit toward +x.
        Host.Frames(10);
        Assert.True(blade.transform.position.x > start.x + 0.5f);

        Character enemy = Singleton<CharacterTracker>.Instance.GetEnemyCharacters()[0];
        int voxels = activeVoxels(enemy);
        for (int i = 0; i < 5; i++)
        {
            // Each of the five frames puts the enemy at the blade's x and z and touches every
            // chunk with the cut area; half a second later fewer voxels are active.
            enemy.transform.position = new Vector3(blade.transform.position.x, 0f, blade.transform.position.z);
            touchChunks(Host.Find("SawBladeCutArea"), enemy);
            Host.Frames(1);
        }
        Host.Seconds(0.5f);
        Assert.True(activeVoxels(enemy) < voxels);

        // Back and forth between its start and end; after the win it stops once back at its start.
        float min = blade.transform.position.x, max = min;
        // Three hundred frames sample the full travel: the maximum meets SawBladeEnd's x to two
        // decimals, and the minimum falls below where the blade was first seen.
        for (int i = 0; i < 300; i++)
        {
            Host.Frames(1);
            min = Mathf.Min(min, blade.transform.position.x);
            max = Mathf.Max(max, blade.transform.position.x);
        }
        Assert.Equal(Host.Find("SawBladeEnd").transform.position.x, max, 2);
        Assert.True(min < start.x);

        winRound();
        Host.Seconds(8);
        // Eight seconds after the win the blade rests at its minimum, the end opposite
        // SawBladeEnd, with the blade, cut area and rotor all disabled.
        Assert.Equal(min, blade.transform.position.x, 2);
        Assert.False(blade.enabled);
        Assert.False(Host.Find("SawBladeCutArea").GetComponent<BladeCutArea>().IsCuttingEnabled());
        Assert.False(Host.Find("SawBladeRotor").GetComponent<Rotator>().enabled);
        AssertNoExceptions();
    }

    [Fact]
    public void H2_FloorSpikes()
    {
        Random.InitState(1);
        startStoryAt("Story3");
        FloorSpike[] spikes = Host.Find("FloorSpikePanel").GetComponent<FloorSpikePanel>().Spikes;
        Character enemy = Singleton<CharacterTracker>.Instance.GetEnemyCharacters()[0];
        enemy.transform.position = new Vector3(spikes[0].transform.position.x, 0f, spikes[0].transform.position.z);
        int voxels = activeVoxels(enemy);

        // The player's touch sets the panel off; the enemy stands on spike 0, whose chunks are
        // touched for six frames.
        Host.Touch(Host.Find("FloorSpikePanel"), _player.gameObject);
        for (int i = 0; i < 6; i++)
        {
            touchChunks(spikes[0].gameObject, enemy);
            Host.Frames(1);
        }
        // Spike 0 is up and spike 2 still down; 0.4 seconds later spike 3 is up too, so the spikes
        // rise one after another.
        Assert.True(spikes[0].transform.localPosition.y > 0.8f);
        Assert.False(spikes[2].gameObject.activeSelf);
        Host.Seconds(0.4f);
        Assert.True(spikes[3].gameObject.activeSelf);
        Assert.True(activeVoxels(enemy) < voxels);

        // A wave of the spike plane stabs pooled spikes up over its spike area, a row at a time as it crosses the arena.
        Host.Seconds(11.5f);
        // Wave spikes are told apart from the panel's spikes by their pooled clone name.
        FloorSpike[] waveSpikes = Object.FindObjectsOfType<FloorSpike>().Where(spike => spike.name == "FloorSpike(Clone)").ToArray();
        Assert.NotEmpty(waveSpikes);
        Bounds area = Host.Find("FloorSpikeArea").GetComponent<Collider>().bounds;
        Assert.All(waveSpikes, spike => Assert.InRange(spike.transform.position.x, area.min.x, area.max.x));
        AssertNoExceptions();
    }

    // The panel rests between activations and does nothing once the round is won.
    [Fact]
    public void H2_PanelRestsAndStopsAfterTheWin()
    {
        startStoryAt("Story3");
        FloorSpikePanel panel = Host.Find("FloorSpikePanel").GetComponent<FloorSpikePanel>();
        // Touches, reads spike 0 after one frame, then waits 1.5 seconds, so each call sees the
        // panel 1.5 seconds after the previous one.
        bool stabs()
        {
            Host.Touch(panel.gameObject, _player.gameObject);
            Host.Frames(1);
            bool stabbed = panel.Spikes[0].gameObject.activeSelf;
            Host.Seconds(1.5f);
            return stabbed;
        }

        Assert.True(stabs());
        // The touch 1.5 seconds after the first finds the panel resting; the one at 3 seconds
        // finds it ready again.
        Assert.False(stabs());
        Assert.True(stabs());
        // This wait would make the panel ready, so the false after winRound comes from the win,
        // not from rest.
        Host.Seconds(1.5f);
        winRound();
        Assert.False(stabs());
        AssertNoExceptions();
    }

    [Fact]
    public void H3_JumpPad()
    {
        startStoryAt("Story4");
        GameObject jumpPad = Host.Find("JumpPad(Clone)");
        Host.Touch(jumpPad, _player.gameObject);

        // The velocity is set to exactly 18 along the pad's up axis on contact, with no frame run.
        Assert.Equal(jumpPad.transform.up * 18f, _player.GetComponent<Rigidbody>().velocity);
        Assert.True(Host.Find("JumpPadVFX").GetComponent<ParticleSystem>().isPlaying);
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), source => source.isPlaying && source.clip.name == "JumpPadAcivate");
        AssertNoExceptions();
    }

    [Fact]
    public void H4_FalloutCatcher()
    {
        enterArena();
        fallOut(_player);
        // In the arena the player is put exactly at the restore point, and an enemy within 0.2 of
        // its spawn position.
        Assert.Equal(Host.Find("ArenaPlayerRestorePosition").transform.position, _player.transform.position);

        Character enemy = Singleton<CharacterTracker>.Instance.GetEnemyCharacters()[0];
        fallOut(enemy);
        Assert.True((enemy.GetSpawnPosition() - enemy.transform.position).magnitude < 0.2f);

        winRound();
        Host.Touch(Host.Find("Lift"), _player.gameObject);
        Host.Frames(1);
        fallOut(_player);
        // With the lift set off, the fall restores the player to the upgrade room spawn point
        // instead.
        Assert.Equal(Host.Find("UpgradeRoomSpawnPoint").transform.position, _player.transform.position);
        AssertNoExceptions();
    }

    private void startStoryAt(string levelID)
    {
        Host.Click("StoryButton");
        Host.Frames(1);
        // The first Story click starts a game so the level can be stored; restarting over the same
        // save folder makes the second click load that level.
        Singleton<GameDataManager>.Instance.SetCurrentLevelID(levelID);
        Host.Frames(1);
        Host.Start(SaveFolder);
        Host.Click("StoryButton");
        Host.Frames(2);
        _player = Singleton<CharacterTracker>.Instance.GetPlayer();
        // Guards that the stored level, not Story1, was spawned.
        Assert.Equal(levelID, Singleton<LevelManager>.Instance.GetLastSpawnedLevelID());
    }

    // Story1: the player rides the lift up and the round starts.
    private void enterArena()
    {
        Host.Click("StoryButton");
        Host.Frames(2);
        _player = Singleton<CharacterTracker>.Instance.GetPlayer();
        Host.Touch(Host.Find("Lift"), _player.gameObject);
        Host.Seconds(6);
        // Dismissing the tutorial overlay lets the round begin.
        Host.Click("TutorialOverlayOKButton");
        Host.Frames(1);
    }

    // Winning the round is F5's job: the enemies are killed straight away.
    private void winRound()
    {
        // The loop runs over a copy, so it does not depend on whether Kill alters the tracker's
        // list.
        foreach (Character enemy in Singleton<CharacterTracker>.Instance.GetEnemyCharacters().ToList())
        {
            enemy.Kill(_player);
        }
        Host.Frames(1);
    }

    // Every garbage piece: what isn't a living character.
    private static List<GarbageTarget> garbage()
    {
        // Pieces without a Character give null, which is not true, so they stay, as do dead
        // characters; only living ones are dropped.
        return Object.FindObjectsOfType<GarbageTarget>().Where(piece => piece.GetComponent<Character>()?.IsAlive() != true).ToList();
    }

    private static void touchAll(string areaName, IEnumerable<GarbageTarget> pieces)
    {
        foreach (GarbageTarget piece in pieces)
        {
            // The collider may sit on a child, so the touch is made with the first collider's
            // object.
            Host.Touch(Host.Find(areaName), piece.GetComponentInChildren<Collider>().gameObject);
        }
    }

    private static void touchChunks(GameObject blade, Character character)
    {
        foreach (Chunk chunk in character.GetComponentsInChildren<Chunk>())
        {
            Host.Touch(blade, chunk.gameObject);
        }
    }

    private static int activeVoxels(Character character)
    {
        // The count of Active voxels in each Volume's current frame serves as the damage measure.
        return character.GetComponentsInChildren<Volume>().Sum(volume => volume.GetCurrentFrame().Voxels.Count(voxel => voxel.State == VoxelState.Active));
    }

    // The player stands at the forcefield's arena side and walks into it; returns where it stood.
    private Vector3 touchForcefield()
    {
        GameObject forcefield = Host.Find("GarbageForceField");
        // One unit toward -x and 1.5 below the field's position, on its arena side.
        _player.transform.position = forcefield.transform.position + new Vector3(-1f, -1.5f, 0f);
        Vector3 start = _player.transform.position;
        Host.Touch(forcefield, _player.gameObject);
        Host.Frames(1);
        return start;
    }

    private static void fallOut(Character character)
    {
        // Put at y -59, below the arena, before the catcher is touched and a frame runs.
        character.transform.position = new Vector3(0f, -59f, 0f);
        Host.Touch(Host.Find("FalloutCatcher"), character.gameObject);
        Host.Frames(1);
    }
}
