/*
 * Controls a slow melee enemy that walks toward the player, strikes after a visible wind-up, and
 * on a timer drops a scatter of shard strikes around the player. Update starts the melee coroutine
 * and the shard volley on their timers. FixedUpdate moves the body, but holds it still while
 * isMeleeAttacking is set or while the player is already in clear melee range. The coroutine shows
 * the warning, waits, then checks range and line of sight again before dealing damage, so the
 * player can step away during the wind-up.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Health))]
[RequireComponent(typeof(SlowReceiver))]
public class StoneGuardian : MonoBehaviour
{
    [Header("Target")]
    public Transform player;

    [Header("Movement")]
    public float moveSpeed = 2f;

    [Header("Melee Attack")]
    public float meleeDistance = 1.5f;
    public float meleeDamage = 35f;
    public float meleeWarningDuration = 0.6f;
    /// <summary>
    /// The cooldown starts after the strike resolves, so with the defaults one melee cycle takes at
    /// least 0.6 + 1.8 = 2.4 seconds.
    /// </summary>
    public float meleeCooldown = 1.8f;
    public LayerMask obstacleLayers;
    public GameObject meleeWarning;

    [Header("Shard Volley")]
    public ShardStrike shardPrefab;
    public int shardCount = 4;
    /// <summary>
    /// Every shard after the first lands at a random point within this radius of the player.
    /// </summary>
    public float shardScatterRadius = 3f;
    public float shardCooldown = 5f;
    public float firstShardDelay = 2f;

    private Rigidbody2D body;
    private SlowReceiver slowReceiver;
    private EnemyNavigator2D navigator;
    /// <summary>
    /// Stays true for the whole coroutine; it freezes movement and blocks a second attack from
    /// starting.
    /// </summary>
    private bool isMeleeAttacking;
    private float nextMeleeTime;
    private float nextShardTime;

    private void Awake()
    {
        body = GetComponent<Rigidbody2D>();
        slowReceiver = GetComponent<SlowReceiver>();
        navigator = GetComponent<EnemyNavigator2D>();

        if (player == null)
        {
            PlayerController playerController = FindFirstObjectByType<PlayerController>();

            if (playerController != null)
            {
                player = playerController.transform;
            }
        }
    }

    private void Start()
    {
        SetMeleeWarning(false);
        // The shard delay is set once here, not on each enable.
        nextShardTime = Time.time + firstShardDelay;
    }

    private void Update()
    {
        if (player == null)
        {
            return;
        }

        TryStartMeleeAttack();
        TryThrowShards();
    }

    private void FixedUpdate()
    {
        if (player == null || isMeleeAttacking)
        {
            body.linearVelocity = Vector2.zero;
            return;
        }

        Vector2 toPlayer = (Vector2)player.position - body.position;

        // Melee range blocked by an obstacle does not count, so the guardian keeps navigating
        // around it.
        if (toPlayer.magnitude <= meleeDistance && HasClearMeleePath(toPlayer))
        {
            body.linearVelocity = Vector2.zero;
            return;
        }

        Vector2 direction = navigator != null
            ? navigator.GetDirection(body.position, player.position)
            : toPlayer.normalized;

        body.linearVelocity =
            direction * moveSpeed * slowReceiver.SpeedMultiplier;
    }

    private void TryStartMeleeAttack()
    {
        if (isMeleeAttacking || Time.time < nextMeleeTime)
        {
            return;
        }

        Vector2 toPlayer = (Vector2)player.position - body.position;

        if (toPlayer.magnitude > meleeDistance || !HasClearMeleePath(toPlayer))
        {
            return;
        }

        StartCoroutine(MeleeAttack());
    }

    private IEnumerator MeleeAttack()
    {
        isMeleeAttacking = true;
        SetMeleeWarning(true);

        yield return new WaitForSeconds(meleeWarningDuration);

        // The player may have been destroyed during the wait.
        if (player != null)
        {
            Vector2 toPlayer = (Vector2)player.position - body.position;

            if (toPlayer.magnitude <= meleeDistance && HasClearMeleePath(toPlayer))
            {
                Health playerHealth = player.GetComponent<Health>();

                if (playerHealth != null)
                {
                    playerHealth.TakeDamage(meleeDamage);
                }
            }
        }

        SetMeleeWarning(false);
        // Set even when the strike missed, so a dodged attack still costs the full cooldown.
        nextMeleeTime = Time.time + meleeCooldown;
        isMeleeAttacking = false;
    }

    private bool HasClearMeleePath(Vector2 offset)
    {
        // A near-zero offset means the two positions coincide, which is treated as clear instead
        // of casting a ray with no direction.
        if (offset.sqrMagnitude <= 0.0001f)
        {
            return true;
        }

        RaycastHit2D hit = Physics2D.Raycast(
            body.position,
            offset.normalized,
            offset.magnitude,
            obstacleLayers
        );

        return hit.collider == null;
    }

    private void TryThrowShards()
    {
        if (shardPrefab == null || Time.time < nextShardTime)
        {
            return;
        }

        // Guarantees at least one shard even when shardCount is zero or negative.
        int count = Mathf.Max(1, shardCount);
        // Sampled once, so every shard in the volley scatters around the same point even if the
        // player moves.
        Vector2 targetPosition = player.position;

        // One shard lands directly on the player. The rest are scattered around
        // the player's current position.
        for (int i = 0; i < count; i++)
        {
            Vector2 impactPosition = i == 0
                ? targetPosition
                : targetPosition + Random.insideUnitCircle * shardScatterRadius;

            Instantiate(shardPrefab, impactPosition, Quaternion.identity);
        }

        nextShardTime = Time.time + shardCooldown;
    }

    private void SetMeleeWarning(bool isVisible)
    {
        if (meleeWarning != null)
        {
            meleeWarning.SetActive(isVisible);
        }
    }

    private void OnDisable()
    {
        // Stops a wind-up in progress so it cannot resume later with the warning shown or deal
        // damage.
        StopAllCoroutines();
        isMeleeAttacking = false;
        SetMeleeWarning(false);

        if (body != null)
        {
            body.linearVelocity = Vector2.zero;
        }
    }
}
