/*
 * Plays a Story game through the shared Host and checks how enemies behave: where they spawn, when
 * their AIController is on or off, how each enemy type attacks, and when one taunts. Each test
 * begins with startStory, which seeds Unity's Random with a fixed value and clicks the Story
 * button. Most tests then call enterArena to ride the lift up and close the tutorial overlay.
 * Enemies beyond the level's own are added with spawn, which picks a SpawnPoint of the wanted type
 * and hands the new enemy to EnemyFactory and AIManager. Time passes only through Host calls or
 * waitFor, which steps one frame at a time until a condition holds or its time budget runs out.
 */
using System.Collections.Generic;
using System.Linq;
using PicaVoxel;
using UnityEngine;
using Xunit;

// E: the enemies of a level, their AI, and their taunts. Enemies that Story1 doesn't hold are spawned at the
// level's own spawn points through EnemyFactory and AIManager, as LevelManager does for the later levels.
public class EnemyTests : GameTest
{
    [Fact]
    public void E1_LevelEnemiesSpawnWithAIHeld()
    {
        FirstPersonMover player = startStory();
        List<Character> swordsmen = enemies();
        SpawnPoint[] points = spawnPoints(EnemyType.Swordsman);
        // Spawn points and swordsmen are paired by index, so the order from FindObjectsOfType and
        // GetEnemyCharacters must match. Each swordsman must stand exactly on its point and face
        // yaw 180, compared to one decimal place.
        Assert.Equal(2, swordsmen.Count);
        for (int i = 0; i < swordsmen.Count; i++)
        {
            Assert.Equal(points[i].transform.position, swordsmen[i].transform.position);
            Assert.Equal(180f, swordsmen[i].transform.eulerAngles.y, 1);
        }
        // Story3's second bowman waits on the BowmanAITrigger.
        Character bowman = spawn(EnemyType.Bowman, true);
        // Three seconds before any lift ride, every enemy, the new bowman included, still has its
        // AI off, and the first swordsman has not left its point.
        Host.Seconds(3);
        Assert.All(enemies(), enemy => Assert.False(aiOn(enemy)));
        Assert.Equal(points[0].transform.position, swordsmen[0].transform.position);

        // Arriving in the arena turns on AI for both plain swordsmen, but not for a bowman whose
        // spawn point has an ActivationTrigger.
        enterArena(player);
        Assert.True(aiOn(swordsmen[0]) && aiOn(swordsmen[1]));
        Assert.False(aiOn(bowman));

        GameObject trigger = Host.Find("BowmanAITrigger");
        // A swordsman touching the trigger must not start the bowman; only the player's touch
        // does. After that the trigger object is destroyed, which Unity's overloaded == reports as
        // null.
        Host.Touch(trigger, swordsmen[0].gameObject);
        Host.Frames(1);
        Assert.False(aiOn(bowman));
        Host.Touch(trigger, player.gameObject);
        Host.Frames(1);
        Assert.True(aiOn(bowman));
        Assert.True(trigger == null);
        AssertNoExceptions();
    }

    [Fact]
    public void E2_SwordsmanChasesAndSwings()
    {
        FirstPersonMover player = startStory();
        var swordsman = (FirstPersonMover)enemies()[0];
        enterArena(player);
        // The swordsman starts more than 20 units away, so reaching ReadyStrike within 10 seconds,
        // under 2.5 units off, proves that it closed the distance.
        Assert.True(distance(swordsman, player) > 20f);

        Assert.True(waitFor(10f, () => swordsman.GetCharacterModel().UpperAnimator.CurrentState == "ReadyStrike"));
        Assert.True(distance(swordsman, player) < 2.5f);
        // A yaw error under 20 degrees means the swordsman is facing the player when it readies
        // the strike.
        Assert.True(Mathf.Abs(yawError(swordsman, player.transform.position)) < 20f);

        // The swing's animation event, on this swordsman's upper body, sets its blade cutting.
        Engine.SendEvent(swordsman.GetCharacterModel().UpperAnimator.gameObject, "OnSwordSwingStarted");
        Assert.True(swordsman.GetCharacterModel().SwordHitArea.IsCuttingEnabled());
        AssertNoExceptions();
    }

    // The upgrade room's preview makes each humanoid enemy of the next level jump, kick and swing; once the host reports
    // their landings, the swordsmen fight on as before.
    [Fact]
    public void E2_SwordsmenStrikeAgainAfterThePreviewsJump()
    {
        FirstPersonMover player = startStory();
        enterArena(player);
        // Killing every Story1 enemy wins the round, and the next touch of the lift takes the
        // player down.
        foreach (Character enemy in enemies())
        {
            enemy.Kill(player);
        }
        Host.Seconds(1.5f);
        Host.Touch(Host.Find("Lift"), player.gameObject);
        // The player stays until the garbage robots are done, as a ride up destroys the garbage that they carry.
        FirstPersonMover swordsman = null;
        // The wait ends only when no GarbageRobot is left and some swordsman is mid-jump. The
        // assignment inside the lambda keeps that jumping swordsman for the strike count below.
        Assert.True(waitFor(30f, () => Object.FindObjectsOfType<GarbageRobot>().Length == 0 &&
            (swordsman = (FirstPersonMover)enemies().FirstOrDefault(enemy => enemy.name.StartsWith("Swordsman") && ((FirstPersonMover)enemy).IsJumping())) != null));
        // The second ride, with six seconds of travel, brings the player back up to the arena.
        Host.Touch(Host.Find("Lift"), player.gameObject);
        Host.Seconds(6);
        foreach (Character enemy in enemies())
        {
            // Putting each enemy's FloorTriggerProbe in contact with ArenaFloor is how the host
            // reports that enemy's landing.
            Host.Touch(enemy.GetComponentInChildren<FloorTriggerProbe>().gameObject, Host.Find("ArenaFloor"));
        }

        Animator upper = swordsman.GetCharacterModel().UpperAnimator;
        string last = null;
        int strikes = 0;
        // The lambda counts entries into ReadyStrike, not frames spent in it, so passing needs two
        // separate swings. For example, the states Idle, ReadyStrike, ReadyStrike, Swing,
        // ReadyStrike give two strikes.
        Assert.True(waitFor(15f, () =>
        {
            strikes += upper.CurrentState == "ReadyStrike" && last != "ReadyStrike" ? 1 : 0;
            last = upper.CurrentState;
            return strikes > 1;
        }));
        AssertNoExceptions();
    }

    [Fact]
    public void E3_BowmanKeepsDistanceAimsWithLeadDrawsAndReleases()
    {
        FirstPersonMover player = startStory();
        var bowman = (FirstPersonMover)spawn(EnemyType.Bowman);
        enterArena(player);

        Animator upper = bowman.GetCharacterModel().UpperAnimator;
        // The bowman must start drawing within 6 seconds, with an arrow showing in its holder, and
        // then release within 2 more.
        Assert.True(waitFor(6f, () => upper.CurrentState == "Bow_DrawBack"));
        Assert.True(bowman.GetCharacterModel().ArrowHolder.gameObject.activeSelf);
        Assert.True(waitFor(2f, () => upper.CurrentState == "Bow_Release"));
        // Single also checks that exactly one arrow exists right after the release.
        ArrowProjectile arrow = Object.FindObjectsOfType<ArrowProjectile>().Single();
        Vector3 arrowStart = arrow.transform.position;
        Host.Frames(5);
        // A positive dot product between the arrow's motion over five frames and the line from its
        // start to the player means that it flies toward the player.
        Assert.True(Vector3.Dot(arrow.transform.position - arrowStart, player.transform.position - arrowStart) > 0f);

        Host.Seconds(4);
        // After four more seconds the bowman has settled between 7 and 13 units from the player.
        Assert.InRange(distance(bowman, player), 7f, 13f);
        Vector3 bowmanBefore = bowman.transform.position;
        // While the player holds W for one second, the bowman must move more than one unit along
        // +z.
        Host.Hold(KeyCode.W);
        Host.Seconds(1);
        Host.Release(KeyCode.W);
        Assert.True(bowman.transform.position.z > bowmanBefore.z + 1f);

        // Strafing: the bow turns ahead of the player, to where an arrow would meet it.
        float yawBefore = yawTo(bowman, player.transform.position);
        Host.Hold(KeyCode.D);
        Host.Seconds(1);
        // playerTurn is how far the bearing to the player swings during the strafe, and lead is
        // how far the bowman's facing runs past that bearing. The lead must be on the same side as
        // the turn and exceed 2 degrees; for example, a playerTurn of 12 with a lead of 4 passes.
        float playerTurn = Mathf.DeltaAngle(yawBefore, yawTo(bowman, player.transform.position));
        float lead = -yawError(bowman, player.transform.position);
        Host.Release(KeyCode.D);
        Assert.True(Mathf.Abs(playerTurn) > 5f);
        Assert.True(Mathf.Sign(lead) == Mathf.Sign(playerTurn) && Mathf.Abs(lead) > 2f);
        AssertNoExceptions();
    }

    [Fact]
    public void E4_MortarWalkerFiresShellsAndItsCrystalExplodes()
    {
        FirstPersonMover player = startStory();
        var walker = (MortarWalker)spawn(EnemyType.MortarWalker);
        enterArena(player);

        // Waits up to 8 seconds for the walker's first shell.
        Assert.True(waitFor(8f, () => Object.FindObjectsOfType<MortarProjectile>().Length > 0));
        MortarProjectile shell = Object.FindObjectsOfType<MortarProjectile>().Single();
        // The shell's path is projected down to the player's height with landingPoint; it must
        // come down within 2 units of the player.
        Vector3 landing = landingPoint(shell.transform.position, shell.GetComponent<Rigidbody>().velocity, player.transform.position.y);
        Assert.True((landing - player.transform.position).magnitude < 2f);

        // The walker is held still with its crystal on the player's blade, and the player swings.
        walker.GetComponent<AIController>().enabled = false;
        Transform crystal = walker.GetComponentInChildren<ExplodeWhenCut>().transform;
        BladeCutArea sword = player.GetCharacterModel().SwordHitArea;
        // Moving the whole walker by the gap between the blade's edge-point center and the crystal
        // puts the crystal on that point.
        walker.transform.position += sword.GetEdgePointCenter() - crystal.position;
        // Body voxels are counted before the cut, so damage from the explosion shows up as fewer
        // active voxels afterwards.
        int bodyVoxels = activeVoxels(walker.transform.Find("MortarWalkerBody"));
        Host.Press(KeyCode.Mouse0);
        Host.Frames(1);
        // Fires OnSwordSwingStarted on PlayerUpperBody, the animation event that sets the blade
        // cutting, as in E2.
        Host.Animation("PlayerUpperBody", "OnSwordSwingStarted");
        // Up to four frames of touching the crystal's chunk while the mouse sweeps the blade; the
        // loop stops as soon as the walker dies.
        for (int i = 0; i < 4 && walker.IsAlive(); i++)
        {
            Host.Touch(sword.gameObject, crystal.GetComponentInChildren<Chunk>().gameObject);
            Host.Mouse(5f, 0f);
            Host.Frames(1);
        }
        Assert.False(walker.IsAlive());
        Assert.False(crystal.gameObject.activeSelf);
        Assert.NotNull(Host.Find("PowerCrystalExplosionVFX(Clone)"));
        Assert.True(activeVoxels(walker.transform.Find("MortarWalkerBody")) < bodyVoxels);
        AssertNoExceptions();
    }

    [Fact]
    public void E5_SummonWalkerBuildsAnEnemyWhoseAIStarts()
    {
        FirstPersonMover player = startStory();
        var walker = (SummonWalker)spawn(EnemyType.SummonWalker);
        enterArena(player);

        // Two swordsmen and the spawned walker make three enemies, so a fourth means that the
        // walker has started building.
        Assert.True(waitFor(6f, () => enemies().Count == 4));
        var built = (FirstPersonMover)enemies().Last();
        Host.Frames(10);
        Assert.True((walker.SpawnPoint.position - built.transform.position).magnitude < 0.5f);
        Assert.False(aiOn(built));
        // The finished enemy has 192 active voxels (asserted below), so fewer here means it is
        // still being assembled. Its AI stays off meanwhile.
        Assert.True(activeVoxels(built.transform) < 192);
        Assert.True(waitFor(1f, () => Object.FindObjectsOfType<ConstructionCube>().Any(cube => !cube.IsIdle())));
        ConstructionCube flying = Object.FindObjectsOfType<ConstructionCube>().First(cube => !cube.IsIdle());
        float cubeDistance = (flying.transform.position - built.transform.position).magnitude;
        Host.Frames(2);
        // Over two frames a flying cube must either draw nearer to the built enemy or be used up
        // and inactive.
        Assert.True((flying.transform.position - built.transform.position).magnitude < cubeDistance || !flying.gameObject.activeSelf);

        // AI turns on only after construction completes; the enemy must then close more than 2
        // units on the player within one second.
        Assert.True(waitFor(4f, () => aiOn(built)));
        Assert.Equal(192, activeVoxels(built.transform));
        float builtDistance = distance(built, player);
        Host.Seconds(1);
        Assert.True(distance(built, player) < builtDistance - 2f);
        AssertNoExceptions();
    }

    [Fact]
    public void E5_SummonWalkerKilledWhileBuildingTakesItsEnemyAlong()
    {
        FirstPersonMover player = startStory();
        var walker = (SummonWalker)spawn(EnemyType.SummonWalker);
        enterArena(player);
        Assert.True(waitFor(8f, () => Object.FindObjectsOfType<ConstructionCube>().Any(cube => !cube.IsIdle())));
        var built = (FirstPersonMover)enemies().Last();

        // Killing the walker mid-build kills its unfinished enemy and removes every
        // ConstructionCube within two frames, leaving only the two swordsmen.
        walker.Kill(player);
        Host.Frames(2);
        Assert.False(built.IsAlive());
        Assert.Empty(Object.FindObjectsOfType<ConstructionCube>());
        Assert.Equal(2, enemies().Count);
        // The two extra seconds let any later callbacks run, so AssertNoExceptions also covers
        // them.
        Host.Seconds(2);
        AssertNoExceptions();
    }

    [Fact]
    public void E6_AIFreezesOnPlayerDeathAndResumesOnLiftArrival()
    {
        FirstPersonMover player = startStory();
        // A clone to take over, as the Clone upgrade makes one (U3).
        Singleton<CloneManager>.Instance.CreateClone(false);
        enterArena(player);
        Host.Seconds(1);
        Character swordsman = enemies()[0];
        Assert.True(aiOn(swordsman));

        // The player's death (F6).
        player.Kill(swordsman);
        Host.Frames(1);
        // One frame after the player's death, every enemy's AI is off.
        Assert.All(enemies(), enemy => Assert.False(aiOn(enemy)));
        Host.Seconds(1);
        // The position is recorded one second after the freeze and must stay exactly equal for the
        // next four seconds.
        Vector3 frozenAt = swordsman.transform.position;
        Host.Seconds(4);
        Assert.Equal(frozenAt, swordsman.transform.position);

        // After the death the tracker reports the clone as the player.
        FirstPersonMover clone = Singleton<CharacterTracker>.Instance.GetPlayer();
        Assert.NotSame(player, clone);
        Host.Touch(Host.Find("Lift"), clone.gameObject);
        // Three seconds into the ride, AI is still off. By six seconds the lift has arrived, every
        // enemy's AI is back on, and one second later the swordsman has moved.
        Host.Seconds(3);
        Assert.False(aiOn(swordsman));
        Host.Seconds(3);
        Assert.All(enemies(), enemy => Assert.True(aiOn(enemy)));
        Host.Seconds(1);
        Assert.NotEqual(frozenAt, swordsman.transform.position);
        AssertNoExceptions();
    }

    [Fact]
    public void E7_EnemyTauntsWhenIdle()
    {
        startStory();
        // The start time is kept so that the first taunt can be checked to come no sooner than 8
        // seconds in.
        float start = Time.time;
        WorldAudioSource taunt = null;
        Assert.True(waitFor(20f, () =>
        {
            // Taunts are WorldAudioSource objects whose clip name starts with SwordsmanTaunt. The
            // assert inside the lambda runs on every frame of the wait.
            WorldAudioSource[] taunts = Object.FindObjectsOfType<WorldAudioSource>()
                .Where(source => source.GetComponent<AudioSource>().clip.name.StartsWith("SwordsmanTaunt")).ToArray();
            // One enemy speaks at a time.
            Assert.True(taunts.Length <= 1);
            taunt = taunts.FirstOrDefault();
            return taunt != null;
        }));
        Assert.True(Time.time - start >= 8f);
        Host.Frames(1);
        // The taunt's source must sit exactly at the position of one of the enemies.
        Assert.Contains(enemies(), enemy => enemy.transform.position == taunt.transform.position);
        AssertNoExceptions();
    }

    private static FirstPersonMover startStory()
    {
        // The fixed seed makes the random choices in each run repeat, and the two frames give the
        // game time to create the player.
        Random.InitState(7);
        Host.Click("StoryButton");
        Host.Frames(2);
        return Singleton<CharacterTracker>.Instance.GetPlayer();
    }

    // After the construction sequence, the player rides the lift up; on arrival the tutorial overlay is closed.
    private static void enterArena(FirstPersonMover player)
    {
        Host.Seconds(3.5f);
        Host.Touch(Host.Find("Lift"), player.gameObject);
        Host.Seconds(6);
        Host.Click("TutorialOverlayOKButton");
        Host.Frames(1);
    }

    private static List<Character> enemies()
    {
        return Singleton<CharacterTracker>.Instance.GetEnemyCharacters();
    }

    private static SpawnPoint[] spawnPoints(EnemyType type)
    {
        return Object.FindObjectsOfType<SpawnPoint>().Where(point => point.EnemyType == type).ToArray();
    }

    /// <summary>
    /// Picks the first spawn point of the type whose ActivationTrigger presence matches triggered;
    /// First throws if there is none. The enemy is spawned facing along the point's forward and
    /// then registered with AIManager for that point.
    /// </summary>
    private static Character spawn(EnemyType type, bool triggered = false)
    {
        SpawnPoint point = spawnPoints(type).First(p => (p.ActivationTrigger != null) == triggered);
        Transform enemy = Singleton<EnemyFactory>.Instance.SpawnEnemy(type, point.transform.position, point.transform.position + point.transform.forward);
        Singleton<AIManager>.Instance.OnEnemySpawnedFromSpawnPoint(enemy, point);
        return enemy.GetComponent<Character>();
    }

    private static bool aiOn(Character enemy)
    {
        // AI counts as on when the enemy's AIController component is enabled.
        return enemy.GetComponent<AIController>().enabled;
    }

    private static bool waitFor(float seconds, System.Func<bool> condition)
    {
        // Steps one frame at a time and checks the condition after each, so even a condition that
        // is already true costs one frame. With a FrameStep of 0.02 s, waitFor(1f, ...) runs about
        // 50 frames before giving up.
        for (float waited = 0f; waited < seconds; waited += Time.FrameStep)
        {
            Host.Frames(1);
            if (condition())
            {
                return true;
            }
        }
        return false;
    }

    private static float distance(Character a, Character b)
    {
        return (a.transform.position - b.transform.position).magnitude;
    }

    private static float yawTo(Character from, Vector3 target)
    {
        // Bearing from the character to the target as a Y rotation in degrees, from WorldQueries.
        return WorldQueries.GetRotationYFromDirection(target - from.transform.position);
    }

    // How far the character's facing is turned from the target, in degrees.
    private static float yawError(Character from, Vector3 target)
    {
        return Mathf.DeltaAngle(from.transform.eulerAngles.y, yawTo(from, target));
    }

    private static int activeVoxels(Transform root)
    {
        // Sums the active voxels in the current frame of every PicaVoxel Volume under root, root
        // included.
        return root.GetComponentsInChildren<Volume>().Sum(volume => volume.GetCurrentFrame().Voxels.Count(voxel => voxel.Active));
    }

    // Where a shell fired with this velocity comes down to the height y.
    private static Vector3 landingPoint(Vector3 start, Vector3 velocity, float y)
    {
        float g = Physics.gravity.magnitude;
        // Solves y = start.y + vy·t − g·t²/2 for its later root. For example, vy = 10 with the
        // start 2 above y and g = 9.81 gives sqrt(100 + 39.24) ≈ 11.80 and t ≈ 2.22 s. Drag is
        // ignored, so horizontal speed stays constant.
        float time = (velocity.y + Mathf.Sqrt(velocity.y * velocity.y + 2f * g * (start.y - y))) / g;
        return new Vector3(start.x + velocity.x * time, y, start.z + velocity.z * time);
    }
}
