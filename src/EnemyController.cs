/*
 * Each physics step sets the body's velocity toward a player transform looked up in Awake, scaled
 * by the SlowReceiver's multiplier, and sets it to zero while no player is held.
 */
using UnityEngine;

/// <summary>
/// Plain foe that walks straight at the player and stands still when there is none.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Health))]
[RequireComponent(typeof(SlowReceiver))]
public class EnemyController : MonoBehaviour
{
    [Header("Target")]
    public Transform player;

    [Header("Movement")]
    public float moveSpeed = 2.5f;

    private Rigidbody2D body;
    private SlowReceiver slowReceiver;

    private void Awake()
    {
        body = GetComponent<Rigidbody2D>();
        slowReceiver = GetComponent<SlowReceiver>();

        // The lookup runs once; a player created later is never found, and a destroyed one
        // compares null in FixedUpdate.
        if (player == null)
        {
            PlayerController playerController = FindFirstObjectByType<PlayerController>();

            if (playerController != null)
            {
                player = playerController.transform;
            }
        }
    }

    private void FixedUpdate()
    {
        if (player == null)
        {
            body.linearVelocity = Vector2.zero;
            return;
        }

        Vector2 direction = ((Vector2)player.position - body.position).normalized;
        // With a slow of 0.5, the default speed 2.5 gives 1.25 units per second.
        body.linearVelocity = direction * moveSpeed * slowReceiver.SpeedMultiplier;
    }

    public void ApplySlow(float multiplier, float duration)
    {
        slowReceiver.ApplySlow(multiplier, duration);
    }
}
