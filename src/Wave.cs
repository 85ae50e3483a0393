using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Projectile that keeps a constant speed, bounces off solid colliders, damages and slows each
/// target it enters, and expires after maxDamageHits hits.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
public class Wave : MonoBehaviour
{
    [Header("Wave")]
    public float speed = 4f;
    public float damage = 20f;
    public float slowMultiplier = 0.5f;
    public float slowDuration = 5f;
    [Tooltip("0 = wave never disappears")]
    public float lifetime;
    [Min(1)] public int maxDamageHits = 6;
    [SerializeField] private SpriteRenderer spriteRenderer;

    [Header("Bounce")]
    [Min(0f)] public float rapidBounceWindow = 0.15f;
    [Range(0f, 1f)] public float escapeFromWallStrength = 0.35f;
    [Min(0f)] public float separationDistance = 0.03f;

    private Rigidbody2D body;
    private Collider2D hitbox;
    private Health owner;
    private bool canDamageOwner;
    private int damageHits;
    private int rapidBounceCount;
    /// <summary>
    /// Negative infinity means the first bounce is never counted as rapid.
    /// </summary>
    private float lastBounceTime = float.NegativeInfinity;
    private Vector2 lastMovementDirection = Vector2.right;
    private readonly Dictionary<Health, int> overlaps = new Dictionary<Health, int>();
    private bool isSpent;

    private void Awake()
    {
        body = GetComponent<Rigidbody2D>();

        // Works even if the trigger collider is on a child of the projectile object.
        foreach (Collider2D childCollider in GetComponentsInChildren<Collider2D>())
        {
            if (childCollider.isTrigger)
            {
                // The first trigger collider found is the hitbox used for owner overlap checks;
                // without one, the owner is always damageable.
                hitbox = childCollider;
                break;
            }
        }
    }

    private void Start()
    {
        if (lifetime > 0f)
        {
            Destroy(gameObject, lifetime);
        }
    }

    public void Launch(Vector2 direction, Health skillOwner)
    {
        Vector2 normalizedDirection = direction.normalized;
        owner = skillOwner;
        // If the wave spawns inside its owner, the owner is exempt until they separate.
        canDamageOwner = !IsOverlappingOwner();
        lastMovementDirection = normalizedDirection;

        body.linearVelocity = normalizedDirection * speed;
        UpdateFacingDirection(normalizedDirection);
    }

    private void FixedUpdate()
    {
        // Keep moving even after taking damage or after brushing a wall.
        Vector2 direction = body.linearVelocity.normalized;

        // Restores speed lost to physics contacts; a fully stopped body keeps its last direction
        // on file but stays still.
        if (direction.sqrMagnitude > 0.0001f)
        {
            lastMovementDirection = direction;
            body.linearVelocity = direction * speed;
            UpdateFacingDirection(direction);
        }

        // Once the owner has escaped the small spawn offset, treat the owner
        // like any other target.
        if (!canDamageOwner && !IsOverlappingOwner())
        {
            canDamageOwner = true;
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (isSpent)
        {
            return;
        }

        Health targetHealth = other.GetComponentInParent<Health>();

        if (targetHealth == null || targetHealth.IsDead)
        {
            return;
        }

        // While exempt, the owner is also not added to overlaps, so the owner is hit the first
        // time it re-enters after becoming damageable.
        if (targetHealth == owner && !canDamageOwner)
        {
            return;
        }

        // Count how many of this target's colliders are inside. Damage is applied
        // on the first one and only resumes after every collider has left.
        if (overlaps.TryGetValue(targetHealth, out int overlapCount))
        {
            overlaps[targetHealth] = overlapCount + 1;
            return;
        }

        overlaps.Add(targetHealth, 1);
        ApplyHit(targetHealth);
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        Health targetHealth = other.GetComponentInParent<Health>();

        // Exits from targets never counted, such as the exempt owner, are ignored.
        if (targetHealth == null || !overlaps.TryGetValue(targetHealth, out int overlapCount))
        {
            return;
        }

        if (overlapCount <= 1)
        {
            overlaps.Remove(targetHealth);
        }
        else
        {
            overlaps[targetHealth] = overlapCount - 1;
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (isSpent || collision.contactCount == 0)
        {
            return;
        }

        Vector2 incomingDirection = lastMovementDirection.normalized;

        if (incomingDirection.sqrMagnitude <= 0.0001f)
        {
            return;
        }

        // Only the first contact normal is used for the reflection.
        Vector2 contactNormal = collision.GetContact(0).normal;
        Vector2 bounceDirection = Vector2.Reflect(incomingDirection, contactNormal).normalized;
        bool isRapidCollision = Time.time - lastBounceTime <= rapidBounceWindow;
        // Counts bounces that each follow the previous one within rapidBounceWindow; a slow bounce
        // resets to zero.
        rapidBounceCount = isRapidCollision ? rapidBounceCount + 1 : 0;

        // After repeated quick bounces, blend the reflection along the wall so
        // the projectile can leave the corner instead of staying wedged there.
        if (rapidBounceCount >= 2)
        {
            // The tangent is the normal rotated 90 degrees; it is flipped to follow the incoming
            // slide direction.
            Vector2 wallTangent = new Vector2(-contactNormal.y, contactNormal.x);
            float tangentSide = Vector2.Dot(wallTangent, incomingDirection);

            // When the incoming direction has no tangent side (head-on hit),
            // use a stable instance-based side instead of random rotation.
            if (tangentSide < 0f || (Mathf.Abs(tangentSide) < 0.05f && (GetInstanceID() % 2 == 0)))
            {
                wallTangent = -wallTangent;
            }

            // With the default strength 0.35 the exit is mostly along the wall with a slight push
            // off it, about 19 degrees from the surface.
            bounceDirection = (wallTangent + contactNormal * escapeFromWallStrength)
                .normalized;
        }

        lastBounceTime = Time.time;
        lastMovementDirection = bounceDirection;

        // Move the body a tiny amount away from the collider before launching in
        // the new direction, reducing repeated contact with the same surface.
        body.position += contactNormal * separationDistance;
        body.linearVelocity = bounceDirection * speed;
        UpdateFacingDirection(bounceDirection);
    }

    private void ApplyHit(Health health)
    {
        health.TakeDamage(damage);
        damageHits++;

        // Each slow component on the Health's object is applied independently, so an object with
        // several gets slowed by each.
        EnemyController enemyController = health.GetComponent<EnemyController>();

        if (enemyController != null)
        {
            enemyController.ApplySlow(slowMultiplier, slowDuration);
        }

        SlowReceiver directSlowReceiver = health.GetComponent<SlowReceiver>();

        if (directSlowReceiver != null)
        {
            directSlowReceiver.ApplySlow(slowMultiplier, slowDuration);
        }

        PlayerController playerController = health.GetComponent<PlayerController>();

        if (playerController != null)
        {
            playerController.ApplySlow(slowMultiplier, slowDuration);
        }

        // isSpent stops further hits and bounces in the same frame before Destroy takes effect.
        if (damageHits >= maxDamageHits)
        {
            isSpent = true;
            body.linearVelocity = Vector2.zero;
            Destroy(gameObject);
        }
    }

    private void UpdateFacingDirection(Vector2 direction)
    {
        if (direction.sqrMagnitude <= 0.0001f)
        {
            return;
        }

        // Keep the whole object pointing toward where it is traveling.
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        body.SetRotation(angle);

        if (spriteRenderer != null)
        {
            // Flipped for leftward travel so the rotated sprite is not drawn upside down.
            spriteRenderer.flipY = direction.x < 0f;
        }
    }

    private bool IsOverlappingOwner()
    {
        if (owner == null || hitbox == null)
        {
            return false;
        }

        foreach (Collider2D ownerCollider in owner.GetComponentsInChildren<Collider2D>())
        {
            if (!ownerCollider.enabled)
            {
                continue;
            }

            // Physics2D.Distance reports overlaps regardless of which side is a
            // trigger or rigidbody, and works for any collider shape pair.
            ColliderDistance2D distance = Physics2D.Distance(hitbox, ownerCollider);

            if (distance.isOverlapped)
            {
                return true;
            }
        }

        return false;
    }
}
