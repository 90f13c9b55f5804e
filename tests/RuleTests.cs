/*
 * Pins the boundaries the job tests depend on, each test sitting just inside or just outside one
 * limit. Scenes are built and time is advanced the same way, so a failure here names the exact
 * threshold or clamp that changed.
 */
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// The branches that the jobs rest on, related cases grouped.
/// </summary>
public class RuleTests : SceneTest
{
    [Fact]
    public void ThrustIsWeakerWithinMaxDist()
    {
        PlayerShip player = Scene.Player(Scene.Cursor());
        MacroAiScript enemy = Scene.Enemy("Enemy", new Vector3(0f, 8f, 0f));
        MouseAt(3f, 0f);
        // The enemy 8 units above the player is within the distance that weakens thrust for both
        // ships.
        Host.RunFrames(2);
        Rigidbody enemyBody = enemy.GetComponent<Rigidbody>();
        float before = enemyBody.velocity.y;
        Input.SetMouseButton(0, true);
        Host.RunFrames(1);
        // The player's thrust falls from 100 to 30 near the enemy.
        Assert.Equal(3f, player.rb.velocity.x, 3); // 30 x speed 5 over 0.02 s
        // The enemy's thrust falls from 10 to 3, a change of 0.3 per frame.
        Assert.Equal(-0.3f, enemyBody.velocity.y - before, 3); // 3 x speed 5
    }

    [Fact]
    public void PlayerFiresOncePerTimeBetweenShots()
    {
        Scene.Player(Scene.Cursor());
        Input.SetMouseButton(1, true);
        // 150 frames cover three seconds, but only two bullets appear.
        Host.RunFrames(150);
        Assert.Equal(2, Named("Bullet").Length);
    }

    [Fact]
    public void CrashBelowTerminalVTakesNothingAndNoHealthKills()
    {
        PlayerShip player = Scene.Player(Scene.Cursor());
        Host.RunFrames(1);
        // An impact of 19.9 is just below the threshold at 20 and costs no health.
        player.gameObject.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = new Vector3(19.9f, 0f, 0f) });
        Assert.Equal(20, player.currentHealth);
        // Damage equal to the full 20 kills the ship without a self-destruct key.
        player.DamagePlayer(20);
        Assert.False(player.GetComponentInChildren<MeshRenderer>().enabled);
        Assert.Single(Named("DeathFx"));
    }

    [Fact]
    public void SpeedStaysWithin0To100()
    {
        PlayerShip player = Scene.Player(Scene.Cursor());
        player.speed = 100f;
        Press(KeyCode.D);
        // The speed does not rise past 100 or fall below 0.
        Assert.Equal(100f, player.speed);
        player.speed = 0f;
        Press(KeyCode.A);
        Assert.Equal(0f, player.speed);
    }

    [Fact]
    public void EnemyAimsAtTheNearestTargetAndHoldsFireOutOfRange()
    {
        GameObject near = Scene.Object("Near", null, new Vector3(3f, 0f, 0f));
        near.tag = "Player";
        Scene.Object("Far", null, new Vector3(0f, 40f, 0f)).tag = "Player";
        MacroAiScript enemy = Scene.Enemy("Enemy", new Vector3());
        enemy.speed = 0f;
        Host.RunFrames(2);
        // The target 3 units away wins over the one 40 units away.
        Assert.Equal(1f, enemy.transform.up.x, 3);
        Host.RunFrames(60); // within minRange
        near.transform.position = new Vector3(-50f, 0f, 0f);
        // After the move, the nearest target is 40 away, so neither 3 nor 40 lies within firing
        // range, while 20 did in the job test.
        Host.RunFrames(60); // beyond maxRange
        Assert.Empty(Named("Enemy Bullet"));
    }

    [Fact]
    public void NoCullWithin1000Units()
    {
        Scene.Player(Scene.Cursor());
        MacroAiScript enemy = Scene.Enemy("Enemy", new Vector3(0f, 999f, 0f));
        enemy.speed = 0f;
        // 999 units is within the cull distance, so the enemy stays and drops no loot.
        Host.RunFrames(2);
        Assert.True(enemy != null);
        Assert.Empty(Named("Loot"));
    }

    [Fact]
    public void SpaceBeforeTheCountdownEndsSpawnsNothing()
    {
        NextLevelScript level = Scene.Object("Next Level").AddComponent<NextLevelScript>();
        level.player = Scene.Object("Player").transform;
        level.triggerObject = Scene.Prefab("Trigger");
        level.cdMax = 1f;
        // 20 frames make 0.4 s, short of the one-second countdown.
        Host.RunFrames(20);
        Press(KeyCode.Space);
        Assert.Empty(Named("Trigger"));
    }

    [Fact]
    public void NegativeStoredCountShowsZero()
    {
        TMP_Text text = Scene.Object("Credits").AddComponent<TMP_Text>();
        ScoreManager score = text.gameObject.AddComponent<ScoreManager>();
        score.scoreText = text;
        score.creditsHeld = -5;
        Host.RunFrames(1);
        // A negative count shows a bare 0, without the credits label.
        Assert.Equal("0", text.text);
    }
}
