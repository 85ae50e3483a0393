/*
 * Steps a tree enemy's swing and reads the warning object and two Health targets. The warning is
 * up by 0.1 s, and by 1 s it is down and the target at 2 has taken 30 damage. The target at 4 is
 * out of reach, and the next hit comes between 3.3 s and 4.5 s.
 */
using NUnit.Framework;
using UnityEngine;
using static Scene;

public class TreeEnemyTests : SceneTest
{
    [Test]
    public void SwingWarnsThenHitsEachHealthInRangeOnceThenWaitsForCooldown()
    {
        GameObject warning = new GameObject("Warning");
        Make<TreeEnemy>(0f, 0f, setup: t => { t.attackWarning = warning; t.targetLayers = 1 << PlayerLayer; });
        Health near = Make<Health>(2f, 0f, layer: PlayerLayer);
        // A second collider on a child must not bring a second hit.
        GameObject child = new GameObject("Arm") { layer = PlayerLayer };
        child.transform.parent = near.transform;
        child.transform.position = new Vector2(2f, 0.2f);
        child.AddComponent<CircleCollider2D>();
        Health far = Make<Health>(4f, 0f, layer: PlayerLayer);

        Run(0.1f);
        Assert.That(warning.activeSelf, Is.True);
        Assert.That(near.CurrentHealth, Is.EqualTo(100f));

        Run(0.9f);
        Assert.That(warning.activeSelf, Is.False);
        Assert.That(near.CurrentHealth, Is.EqualTo(70f));
        Assert.That(far.CurrentHealth, Is.EqualTo(100f));

        Run(2.3f);
        Assert.That(near.CurrentHealth, Is.EqualTo(70f));
        Run(1.2f);
        Assert.That(near.CurrentHealth, Is.EqualTo(40f));
    }
}
