/*
 * Drives a ranged spider enemy that keeps its distance from the player, shoots webs when it has a
 * clear line of sight, and bites at close range. Awake finds the player transform and its
 * PlayerController. Update runs the two timed attacks, and FixedUpdate sets the rigidbody velocity
 * on each physics step. While the player is immobilized, the spider stops keeping its distance and
 * closes in faster to bite. Movement goes through an optional EnemyNavigator2D, or in a straight
 * line when there is none.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Health))]
[RequireComponent(typeof(SlowReceiver))]
public class SpiderEnemy : MonoBehaviour
{
    [Header("Target")]
    public Transform player;

    [Header("Movement")]
    public float moveSpeed = 3.5f;
    public float preferredDistance = 4f;
    public float retreatDistance = 2.5f;
    /// <summary>
    /// Used only while closing on an immobilized player; with the defaults the chase speed is 3.5 *
    /// 1.5 = 5.25 before any slow.
    /// </summary>
    public float immobilizedTargetSpeedMultiplier = 1.5f;

    [Header("Web Shot")]
    public WebProjectile webProjectilePrefab;
    public Transform shootPoint;
    public float shootDistance = 7f;
    public float shootCooldown = 3f;
    public float firstShotDelay = 1f;
    /// <summary>
    /// Layers that block the line-of-sight ray for web shots.
    /// </summary>
    public LayerMask obstacleLayers;

    [Header("Bite")]
    public float biteDistance = 1f;
    public float biteDamage = 15f;
    public float biteCooldown = 1.2f;

    private Rigidbody2D body;
    private SlowReceiver slowReceiver;
    private EnemyNavigator2D navigator;
    private PlayerController playerController;
    private float nextShotTime;
    private float nextBiteTime;

    private void Awake()
    {
        body = GetComponent<Rigidbody2D>();
        slowReceiver = GetComponent<SlowReceiver>();
        navigator = GetComponent<EnemyNavigator2D>();

        if (player == null)
        {
            playerController = FindFirstObjectByType<PlayerController>();

            if (playerController != null)
            {
                player = playerController.transform;
            }

            return;
        }

        // An assigned player transform takes its PlayerController from itself or a parent; if none
        // is found, the immobilized chase in FixedUpdate never runs.
        playerController = player.GetComponentInParent<PlayerController>();
    }

    private void OnEnable()
    {
        // Reset on every enable, so a re-enabled spider waits the full first-shot delay again.
        nextShotTime = Time.time + firstShotDelay;
    }

    private void Update()
    {
        if (player == null)
        {
            return;
        }

        TryShoot();
        TryBite();
    }

    private void FixedUpdate()
    {
        if (player == null)
        {
            body.linearVelocity = Vector2.zero;
            return;
        }

        Vector2 toPlayer = (Vector2)player.position - body.position;
        float distance = toPlayer.magnitude;
        Vector2 direction = Vector2.zero;
        float activeTargetSpeedMultiplier = 1f;

        if (playerController != null && playerController.IsImmobilized)
        {
            // Stops at 85% of bite range (0.85 units with the defaults), so it sits inside bite
            // range instead of hovering at its edge.
            float minimumTargetDistance = biteDistance * 0.85f;

            if (distance > minimumTargetDistance)
            {
                direction = GetNavigationDirection(player.position, toPlayer.normalized);
                activeTargetSpeedMultiplier = immobilizedTargetSpeedMultiplier;
            }
        }
        else if (distance > preferredDistance)
        {
            direction = GetNavigationDirection(player.position, toPlayer.normalized);
        }
        else if (distance < retreatDistance)
        {
            // The target point is preferredDistance beyond the spider, directly away from the
            // player; with the player 1 unit to the right, it is 4 units to the left.
            Vector2 retreatDestination = body.position - (toPlayer.normalized * preferredDistance);
            direction = GetNavigationDirection(retreatDestination, -toPlayer.normalized);
        }
        else if (navigator != null)
        {
            // In the band between retreatDistance and preferredDistance (2.5 to 4 by default),
            // direction stays zero, so the spider holds still.
            navigator.ClearPath();
        }

        // SlowReceiver is a required component, so it is present here.
        body.linearVelocity =
            direction
            * moveSpeed
            * activeTargetSpeedMultiplier
            * slowReceiver.SpeedMultiplier;
    }

    private Vector2 GetNavigationDirection(Vector2 destination, Vector2 fallback)
    {
        if (navigator == null)
        {
            return fallback;
        }

        return navigator.GetDirection(body.position, destination);
    }

    private void TryShoot()
    {
        if (webProjectilePrefab == null || Time.time < nextShotTime)
        {
            return;
        }

        // The cooldown only advances when a shot is actually fired, so the range and sight checks
        // run again every frame until one succeeds.
        Vector2 toPlayer = (Vector2)player.position - body.position;

        if (toPlayer.magnitude > shootDistance || !CanSeePlayer(toPlayer))
        {
            return;
        }

        Vector2 origin = shootPoint != null
            ? (Vector2)shootPoint.position
            : body.position;

        WebProjectile projectile = Instantiate(
            webProjectilePrefab,
            origin,
            Quaternion.identity
        );

        // The aim comes from the body position, not from shootPoint.
        projectile.Launch(toPlayer.normalized);
        nextShotTime = Time.time + shootCooldown;
    }

    private void TryBite()
    {
        if (Time.time < nextBiteTime)
        {
            return;
        }

        if (Vector2.Distance(body.position, player.position) > biteDistance)
        {
            return;
        }

        // Health is read from the player transform itself, not from its parents.
        Health playerHealth = player.GetComponent<Health>();

        if (playerHealth == null)
        {
            return;
        }

        playerHealth.TakeDamage(biteDamage);
        nextBiteTime = Time.time + biteCooldown;
    }

    private bool CanSeePlayer(Vector2 offset)
    {
        RaycastHit2D hit = Physics2D.Raycast(
            body.position,
            offset.normalized,
            offset.magnitude,
            obstacleLayers
        );

        // The player counts as visible when nothing on obstacleLayers lies along the segment to
        // the player.
        return hit.collider == null;
    }

    private void OnDisable()
    {
        if (body != null)
        {
            body.linearVelocity = Vector2.zero;
        }
    }
}
