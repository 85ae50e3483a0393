/*
 * Checks a stone guardian's melee and shard attacks by stepping frames and reading health,
 * position and the warning object. In melee it walks to within 1.5 of the player, stands still
 * while the warning shows and strikes for 35. After a cooldown it warns again but misses a player
 * who has moved away. Shards fall on the player's position, hurt only after a delay and are gone
 * once they have.
 */
using System.Linq;
using NUnit.Framework;
using UnityEngine;
using static Scene;

public class StoneGuardianTests : SceneTest
{
    [Test]
    public void GuardianWalksUpStrikesAfterWarningWaitsForCooldownAndMissesWhoLeaves()
    {
        Health player = Make<PlayerController>(0f, 0f).GetComponent<Health>();
        GameObject warning = new GameObject("Warning");
        StoneGuardian guardian = Make<StoneGuardian>(5f, 0f, setup: g => g.meleeWarning = warning);

        // At least one frame, so that the guardian's Start has hidden the warning.
        do
        {
            EngineLoop.Step(1f / 60f);
        }
        while (!warning.activeSelf && Time.time < 10f);

        float stoppedAt = guardian.transform.position.x;
        Assert.That(stoppedAt, Is.LessThanOrEqualTo(1.5f));
        Run(0.55f);
        Assert.That(guardian.transform.position.x, Is.EqualTo(stoppedAt));
        Assert.That(player.CurrentHealth, Is.EqualTo(100f));
        Run(0.1f);
        Assert.That(player.CurrentHealth, Is.EqualTo(65f));
        Assert.That(warning.activeSelf, Is.False);

        Run(2.25f);
        Assert.That(warning.activeSelf, Is.True);
        Assert.That(player.CurrentHealth, Is.EqualTo(65f));
        player.transform.position = new Vector2(-3f, 0f);
        Run(0.3f);
        Assert.That(player.CurrentHealth, Is.EqualTo(65f));
    }

    [Test]
    public void ShardVolleysLandOnAndAroundPlayerAndDamageAfterFalling()
    {
        Health player = Make<PlayerController>(0f, 0f, layer: PlayerLayer).GetComponent<Health>();
        ShardStrike shard = Make<ShardStrike>(0f, 0f, active: false, setup: s => s.targetLayers = 1 << PlayerLayer);
        // Out of reach and unmoving, so only shards touch the player; no shards asked for still drops one.
        StoneGuardian guardian = Make<StoneGuardian>(20f, 0f, setup: g => { g.shardPrefab = shard; g.shardCount = 0; g.moveSpeed = 0f; });

        Run(1.95f);
        Assert.That(Live<ShardStrike>(), Is.Empty);
        Run(0.1f);
        ShardStrike[] volley = Live<ShardStrike>();
        Assert.That(volley, Has.Length.EqualTo(1));
        Assert.That(Vector2.Distance(volley[0].transform.position, player.transform.position), Is.LessThan(0.001f));

        Run(0.7f);
        Assert.That(player.CurrentHealth, Is.EqualTo(100f));
        Run(0.1f);
        // Damage lands between 0.7 s and 0.8 s after the shard appears, and by then the shard is
        // gone.
        Assert.That(player.CurrentHealth, Is.EqualTo(80f));
        Assert.That(Live<ShardStrike>(), Is.Empty);

        // The count is read per volley, so raising it between volleys takes effect on the next
        // one.
        guardian.shardCount = 4;
        Run(4.2f);
        volley = Live<ShardStrike>();
        Assert.That(volley, Has.Length.EqualTo(4));
        Assert.That(volley.Select(s => Vector2.Distance(s.transform.position, player.transform.position)), Has.All.LessThanOrEqualTo(3f));
    }
}
