/*
 * Checks a wave attack through frame steps. Cast by the player, the wave spares the player, takes
 * 20 from a foe and halves its speed, and five seconds later it has not hit again and the slow has
 * ended. Launched at a wall, it bounces back and hits the foe again on the way, and after its two
 * damaging hits both the wave and the 40-health foe are gone.
 */
using NUnit.Framework;
using UnityEngine;
using static Scene;

public class WaveTests : SceneTest
{
    [Test]
    public void PlayerWalksThenCastsWaveThatSparesItAndHitsAndSlowsFoeOnce()
    {
        PlayerController player = Make<PlayerController>(0f, 0f, setup: p => { p.moveSpeed = 2f; p.wavePrefab = WavePrefab(); });
        Rigidbody2D foe = Make<EnemyController>(12f, 0f, setup: e => e.moveSpeed = 1f).GetComponent<Rigidbody2D>();

        Input.SetAxis("Horizontal", 1f);
        Run(0.5f);
        // Moving at 2 units a second for 0.5 s gives x = 1.
        Assert.That(player.transform.position.x, Is.EqualTo(1f).Within(0.05f));

        Input.SetAxis("Horizontal", 0f);
        Input.PressButton("Fire1");
        Run(2.5f);
        Assert.That(Live<Wave>(), Has.Length.EqualTo(1));
        Assert.That(player.GetComponent<Health>().CurrentHealth, Is.EqualTo(100f));
        Assert.That(foe.GetComponent<Health>().CurrentHealth, Is.EqualTo(80f));
        Assert.That(foe.linearVelocity.magnitude, Is.EqualTo(0.5f).Within(0.001f));

        Run(5f);
        Assert.That(foe.GetComponent<Health>().CurrentHealth, Is.EqualTo(80f));
        Assert.That(foe.linearVelocity.magnitude, Is.EqualTo(1f).Within(0.001f));
    }

    [Test]
    public void WaveBouncesOffWallHitsFoeAgainOnReentryAndIsSpentAfterMaxHitsAndFoeAtZeroIsDestroyed()
    {
        Wall(7f, 0f, 1f);
        Health foe = Make<EnemyController>(2f, 0f, setup: e => e.GetComponent<Health>().maxHealth = 40f).GetComponent<Health>();
        Wave prefab = WavePrefab();
        prefab.maxDamageHits = 2;
        Wave wave = Object.Instantiate(prefab, Vector2.zero, Quaternion.identity);
        wave.Launch(Vector2.right, null);

        Run(0.75f);
        Assert.That(foe.CurrentHealth, Is.EqualTo(20f));

        Run(1f);
        // The difference is near zero only if the wave now moves left at 4, the reverse of its
        // launch.
        Vector2 reflected = wave.GetComponent<Rigidbody2D>().linearVelocity - new Vector2(-4f, 0f);
        Assert.That(reflected.magnitude, Is.LessThan(0.001f));

        Run(1f);
        Assert.That(foe == null, Is.True);
        Assert.That(wave == null, Is.True);
    }
}
