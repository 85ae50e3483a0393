/*
 * Runs a spider against a player frame by frame and reads its behaviour from positions, velocities
 * and health. Most timings are pinned by pairs of Run calls: the assert after one says something
 * has not happened yet, and the assert after the next says it has. The other tests check that a
 * wall on its obstacle layers blocks the shot and that a navigator brings it around a round wall.
 */
using NUnit.Framework;
using UnityEngine;
using static Scene;

public class SpiderEnemyTests : SceneTest
{
    [Test]
    public void SpiderHoldsFiresWebRushesRootedPlayerBitesOncePerCooldownThenBacksAway()
    {
        PlayerController player = Make<PlayerController>(0f, 0f);
        Health playerHealth = player.GetComponent<Health>();
        WebProjectile web = WebPrefab();
        web.rootDuration = 5f;
        // With a 60 s cooldown, only one web can fly during this test.
        SpiderEnemy spider = Make<SpiderEnemy>(3f, 0f, setup: s => { s.webProjectilePrefab = web; s.shootCooldown = 60f; });

        Rigidbody2D body = spider.GetComponent<Rigidbody2D>();
        Run(0.95f);
        Assert.That(Live<WebProjectile>(), Is.Empty);
        Assert.That(body.position.x, Is.EqualTo(3f));

        Run(0.5f);
        Assert.That(player.IsImmobilized, Is.True);
        Assert.That(Live<WebProjectile>(), Is.Empty);
        Run(0.1f);
        Assert.That(body.linearVelocity.magnitude, Is.EqualTo(5.25f).Within(0.001f));

        Run(0.4f);
        Assert.That(playerHealth.CurrentHealth, Is.EqualTo(85f));
        Run(0.7f);
        Assert.That(playerHealth.CurrentHealth, Is.EqualTo(85f));
        Run(0.6f);
        // The first bite takes 15 health, and the second lands between 2.65 s and 3.25 s from the
        // start.
        Assert.That(playerHealth.CurrentHealth, Is.EqualTo(70f));

        // Once the root wears off the player is too close, so the spider backs away.
        Run(3.2f);
        Assert.That(player.IsImmobilized, Is.False);
        Assert.That(body.linearVelocity.x, Is.EqualTo(3.5f).Within(0.001f));
    }

    [Test]
    public void WallOnObstacleLayersStopsTheShot()
    {
        PlayerController player = Make<PlayerController>(0f, 0f);
        Wall(1.5f, 0f, 0.5f);
        Make<SpiderEnemy>(3f, 0f, setup: s => { s.webProjectilePrefab = WebPrefab(); s.obstacleLayers = 1 << WallLayer; });

        Run(2f);
        Assert.That(Live<WebProjectile>(), Is.Empty);
        Assert.That(player.IsImmobilized, Is.False);
    }

    [Test]
    public void NavigatorTakesSpiderAroundWallWithoutEnteringIt()
    {
        PlayerController player = Make<PlayerController>(4f, 0f);
        Wall(0f, 0f, 1.5f);
        SpiderEnemy spider = Make<SpiderEnemy>(-8f, 0f, setup: s =>
            s.gameObject.AddComponent<EnemyNavigator2D>().obstacleLayers = 1 << WallLayer);

        // Checking every frame catches a path that cuts through the wall even briefly.
        for (int frame = 0; frame < 360; frame++)
        {
            EngineLoop.Step(1f / 60f);
            Assert.That(Vector2.Distance(spider.transform.position, Vector2.zero), Is.GreaterThan(1.5f));
        }

        Assert.That(Vector2.Distance(spider.transform.position, player.transform.position), Is.LessThanOrEqualTo(4f));
    }
}
