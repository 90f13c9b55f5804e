/*
 * Exercises each scripted behaviour end to end: a test builds objects through Scene, drives the
 * mouse, buttons and keys through Input, advances time with Host.RunFrames and then reads
 * components, positions and the host's object list. Frame counts assume the 0.02 s frame the
 * inline comments use, so 50 frames make one second and a thrust of N at speed 5 adds N x 0.1 to
 * velocity each frame. Destroyed objects are checked with Unity's overloaded null comparison,
 * which reads true once the host has removed them.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job of ../shared/JOBS.md, run from the host's frames and the scripts' public calls.
/// </summary>
public class JobTests : SceneTest
{
    [Fact]
    public void PlayerFlightTurnsToTheMouseAndThrustsWithEffects()
    {
        PlayerShip player = Scene.Player(Scene.Cursor());
        // The mouse at (8, 0) sits straight to the right of the ship at the origin, so turning
        // toward it must leave the nose along +x.
        MouseAt(8f, 0f);
        // One idle frame lets the cursor reach the mouse point before thrust starts.
        Host.RunFrames(1);
        Input.SetMouseButton(0, true);
        Host.RunFrames(1);
        Assert.Equal(1f, player.transform.up.x, 3);
        Assert.Equal(10f, player.rb.velocity.x, 3); // 100 x speed 5 over 0.02 s
        Assert.Equal("engine", player.GetComponent<AudioSource>().played.Single().clip.name);
        Assert.True(player.GetComponentInChildren<TrailRenderer>().emitting);
        Assert.True(player.GetComponentInChildren<Light>().enabled);
        Assert.True(player.GetComponentInChildren<ParticleSystem>().emission.enabled);
        // A second held frame adds another 10, giving the 20 checked after release.
        Host.RunFrames(1);
        // One entry after two thrusting frames shows the engine clip is started once, not again on
        // every frame.
        Assert.Single(player.GetComponent<AudioSource>().played); // the engine clip is still playing
        Input.SetMouseButton(0, false);
        // The release frame adds no thrust, so velocity stays at 20 instead of reaching 30.
        Host.RunFrames(1);
        Assert.False(player.GetComponentInChildren<ParticleSystem>().emission.enabled);
        Assert.Equal(20f, player.rb.velocity.x, 3);
    }

    [Fact]
    public void SpeedKeysStepTheSpeed()
    {
        PlayerShip player = Scene.Player(Scene.Cursor());
        // With a starting speed of 5, two D presses and one A press give 5 + 1 + 1 - 1 = 6, so
        // each press steps the speed by one.
        Press(KeyCode.D);
        Press(KeyCode.D);
        Press(KeyCode.A);
        Assert.Equal(6f, player.speed);
    }

    [Fact]
    public void RightButtonFiresABulletAlongTheNose()
    {
        PlayerShip player = Scene.Player(Scene.Cursor());
        MouseAt(8f, 0f);
        Input.SetMouseButton(1, true);
        // 52 frames cover 1.04 s, and exactly one bullet is expected in that time.
        Host.RunFrames(52);
        Rigidbody bullet = Named("Bullet").Single().GetComponent<Rigidbody>();
        Assert.Equal(100f, bullet.velocity.x, 3);
        Assert.Equal(0f, bullet.velocity.y, 3);
        // The bullet has already moved for one frame, so stepping back one frame of velocity
        // recovers where it appeared.
        Vector3 spawn = bullet.transform.position - bullet.velocity * Host.FrameTime;
        Assert.Equal(0f, (spawn - player.bulletPos.position).magnitude, 3);
        AudioSource sounds = player.GetComponent<AudioSource>();
        Assert.Equal("gun", sounds.played.Single().clip.name);
        // The gun's pitch may vary, so only its range is checked.
        Assert.InRange(sounds.played.Single().pitch, 1.5f, 1.8f);
    }

    [Fact]
    public void CrashAndSelfDestructKillThePlayer()
    {
        PlayerShip player = Scene.Player(Scene.Cursor());
        Host.RunFrames(1);
        player.rb.velocity = new Vector3(1f, 0f, 0f); // what the wall left of an impact at 20
        // SendMessage calls the ship's collision handler directly with a built impact, without any
        // physics contact.
        player.gameObject.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = new Vector3(20f, 0f, 0f) });
        // Health falls from 20 to 15 for an impact at 20.
        Assert.Equal(15, player.currentHealth);
        Press(KeyCode.R);
        Assert.Equal(0, player.currentHealth);
        Assert.Single(Named("DeathFx"));
        Assert.Equal("explosion", player.GetComponent<AudioSource>().played.Last().clip.name);
        Assert.False(player.GetComponentInChildren<MeshRenderer>().enabled);
        float speed = player.rb.velocity.magnitude;
        // Thrust stays held after death, yet the ship must still slow down.
        Input.SetMouseButton(0, true);
        // 48 frames fall short of the one second after which the dead ship is gone, so it must
        // still exist here.
        Host.RunFrames(48);
        Assert.All(Named("Gib"), g => Assert.True(g.GetComponent<Rigidbody>().velocity.magnitude > 0f));
        Assert.True(player.rb.velocity.magnitude < speed);
        Assert.True(player != null);
        Host.RunFrames(2);
        // Two more frames pass the one-second mark and the host has destroyed the ship.
        Assert.True(player == null);
    }

    [Fact]
    public void CameraZoomsOutAboveSpeed40()
    {
        PlayerShip player = Scene.Player(Scene.Cursor());
        Host.RunFrames(1);
        player.rb.velocity = new Vector3(41f, 0f, 0f);
        Host.RunFrames(1);
        Assert.Equal(9, player.CVC.Priority);
        player.rb.velocity = new Vector3(40f, 0f, 0f);
        Host.RunFrames(1);
        // A speed of exactly 40 does not count as above the threshold, so the priority goes back
        // from 9 to 11.
        Assert.Equal(11, player.CVC.Priority);
    }

    [Fact]
    public void EnemyPursuesItsTarget()
    {
        GameObject target = Scene.Object("Target");
        target.tag = "Player";
        MacroAiScript enemy = Scene.Enemy("Enemy", new Vector3(0f, 20f, 0f));
        // Two frames let the enemy find its target and turn before the per-frame change is
        // measured.
        Host.RunFrames(2);
        Rigidbody rb = enemy.GetComponent<Rigidbody>();
        float before = rb.velocity.y;
        Host.RunFrames(1);
        // The enemy at (0, 20) faces the target at the origin, straight down.
        Assert.Equal(-1f, enemy.transform.up.y, 3);
        Assert.Equal(-1f, rb.velocity.y - before, 3); // 10 x speed 5 over 0.02 s
        Assert.True(enemy.GetComponentInChildren<MeshRenderer>().enabled);
        Assert.True(enemy.GetComponentInChildren<TrailRenderer>().emitting);
        Assert.True(enemy.GetComponentInChildren<Light>().enabled);
        Assert.True(enemy.GetComponentInChildren<ParticleSystem>().emission.enabled);
        // Moving at 6 toward the target turns the particle emission off.
        rb.velocity = new Vector3(0f, -6f, 0f);
        Host.RunFrames(1);
        Assert.False(enemy.GetComponentInChildren<ParticleSystem>().emission.enabled);
        UnityEngine.Object.Destroy(target);
        // Two frames after the target is destroyed, the enemy hides its mesh.
        Host.RunFrames(2);
        Assert.False(enemy.GetComponentInChildren<MeshRenderer>().enabled);
    }

    [Fact]
    public void EnemyFiresAtATargetInRangeAndItsBulletsExpire()
    {
        Scene.Object("Target").tag = "Player";
        MacroAiScript enemy = Scene.Enemy("Enemy", new Vector3(0f, 20f, 0f));
        // Speed 0 keeps the enemy 20 units from the target, so the range check does not change
        // during the test.
        enemy.speed = 0f;
        Host.RunFrames(60);
        GameObject bullet = Named("Enemy Bullet").Single();
        Assert.Equal(-100f, bullet.GetComponent<Rigidbody>().velocity.y, 3); // bulletSpeed at any range
        // The bullet was fired within the first 60 frames and still exists 200 frames later.
        Host.RunFrames(200);
        Assert.True(bullet != null);
        // 50 more frames pass its lifetime and the host has removed it.
        Host.RunFrames(50);
        Assert.True(bullet == null);
    }

    [Fact]
    public void EnemyDiesDroppingLootAndIsCulledFarFromThePlayer()
    {
        Scene.Player(Scene.Cursor());
        MacroAiScript enemy = Scene.Enemy("Enemy", new Vector3(0f, 20f, 0f));
        MacroAiScript straggler = Scene.Enemy("Straggler", new Vector3(0f, 1001f, 0f));
        Host.RunFrames(1);
        // The straggler 1001 units from the player is culled in the first frame, and its removal
        // drops the single piece of loot seen next.
        Assert.True(straggler == null);
        Assert.Single(Named("Loot"));
        enemy.DamageShip(4);
        // 4 damage leaves 6, so the enemy starts from 10.
        Assert.Equal(6, enemy.currentHealth);
        Vector3 position = enemy.transform.position;
        enemy.DamageShip(6);
        Host.RunFrames(1);
        Assert.True(enemy == null);
        // The second kill adds a second loot object next to the straggler's.
        Assert.Equal(2, Named("Loot").Length);
        Assert.Equal(0f, (Named("DeathFx").Last().transform.position - position).magnitude, 3);
    }

    [Fact]
    public void CursorFollowsTheMouseHidden()
    {
        Transform cursor = Scene.Cursor();
        MouseAt(2f, -1f);
        Host.RunFrames(1);
        Assert.Equal(0f, (cursor.position - new Vector3(2f, -1f, 0f)).magnitude, 3);
        // The cursor follows the mouse and stays hidden.
        Assert.False(Cursor.visible);
    }

    [Fact]
    public void MusicSurvivesASceneLoadAndACopyDestroysItself()
    {
        MusicManager first = Scene.Object("Music").AddComponent<MusicManager>();
        Host.RunFrames(1);
        Host.LoadScene();
        MusicManager copy = Scene.Object("Music").AddComponent<MusicManager>();
        Host.RunFrames(1);
        Assert.True(first != null);
        Assert.True(copy == null);
        // The copy added after the scene load destroys itself within a frame, and the static
        // instance still points at the first manager.
        Assert.Same(first, MusicManager.Instance);
    }

    [Fact]
    public void SpaceAfterTheCountdownSpawnsTheTriggerAboveThePlayer()
    {
        NextLevelScript level = Scene.Object("Next Level").AddComponent<NextLevelScript>();
        level.player = Scene.Object("Player", null, new Vector3(3f, 4f, 0f)).transform;
        level.triggerObject = Scene.Prefab("Trigger");
        level.cdMax = 1f;
        // 50 frames make one second, which meets cdMax.
        Host.RunFrames(50);
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        Press(KeyCode.Space);
        Press(KeyCode.Space);
        Console.SetOut(console);
        Assert.Equal(2, Named("Trigger").Length);
        // The trigger spawns 50 above the player at y 4, giving 54.
        Assert.Equal(54f, Named("Trigger")[0].transform.position.y, 3);
        Assert.Contains("Sequence started", log.ToString());
    }

    [Fact]
    public void TestShipFliesAndSelfDestructs()
    {
        Transform cursor = Scene.Cursor();
        // The hull is built directly and takes a cursor and health by hand, unlike Scene.Player.
        PlayerTestScript ship = Scene.Hull("Test Ship", new Vector3()).AddComponent<PlayerTestScript>();
        ship.mousePos = cursor;
        ship.maxHealth = 10;
        MouseAt(-8f, 0f);
        Host.RunFrames(1);
        Input.SetMouseButton(0, true);
        Host.RunFrames(1);
        Assert.Equal(-1f, ship.transform.up.x, 3);
        // This ship thrusts at 10 rather than the player's 100, so one frame at speed 5 adds 1.
        Assert.Equal(-1f, ship.rb.velocity.x, 3); // 10 x speed 5 over 0.02 s
        ship.DamagePlayer(4);
        Assert.Equal(6, ship.currentHealth);
        Press(KeyCode.R);
        Assert.False(ship.GetComponentInChildren<MeshRenderer>().enabled);
        float speed = ship.rb.velocity.magnitude;
        Host.RunFrames(48);
        Assert.True(ship.rb.velocity.magnitude < speed);
        // As with the player, the dead ship is gone after 50 frames.
        Host.RunFrames(2);
        Assert.True(ship == null);
    }

    [Fact]
    public void CreditsAreShownAtStartAndAfterEachChange()
    {
        TMP_Text text = Scene.Object("Credits").AddComponent<TMP_Text>();
        ScoreManager score = text.gameObject.AddComponent<ScoreManager>();
        score.scoreText = text;
        score.creditsHeld = 3;
        Host.RunFrames(1);
        // The count is shown on the first frame, before any change.
        Assert.Equal("credits: 3", text.text);
        score.UpdateCredits(25);
        Assert.Equal("credits: 28", text.text);
    }

    [Fact]
    public void VelocityReadOutShowsThePlayersSpeedRoundedDown()
    {
        PlayerShip player = Scene.Player(Scene.Cursor());
        TMP_Text text = Scene.Object("Velocity").AddComponent<TMP_Text>();
        text.gameObject.AddComponent<VelocityUi>().ps = player;
        Host.RunFrames(1);
        player.rb.velocity = new Vector3(0f, 9.9f, 0f);
        Host.RunFrames(1);
        // 9.9 shows as 9, so the speed is truncated, not rounded.
        Assert.Equal("Current Velocity: 9", text.text);
    }
}
