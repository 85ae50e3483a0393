using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Falling shard dropped by the StoneGuardian: lands fallDuration after it appears and damages
/// each Health within impactRadius once.
/// </summary>
public class ShardStrike : MonoBehaviour
{
    [Header("Shard")]
    public float fallDuration = 0.8f;
    public float impactRadius = 0.8f;
    public float damage = 20f;
    public LayerMask targetLayers;

    private float landTime;

    private void Awake()
    {
        landTime = Time.time + fallDuration;
    }

    private void Update()
    {
        if (Time.time < landTime)
        {
            return;
        }

        HashSet<Health> damaged = new HashSet<Health>();

        foreach (Collider2D target in Physics2D.OverlapCircleAll(transform.position, impactRadius, targetLayers))
        {
            Health health = target.GetComponentInParent<Health>();

            // A Health with several colliders in the blast takes one hit.
            if (health != null && damaged.Add(health))
            {
                health.TakeDamage(damage);
            }
        }

        Destroy(gameObject);
    }
}
