using UnityEngine;

/// <summary>
/// Walks by the movement axes and casts the Wave skill toward the last direction walked.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Health))]
[RequireComponent(typeof(SlowReceiver))]
public class PlayerController : MonoBehaviour
{
    [Header("Movement")]
    public float moveSpeed = 5f;

    [Header("Wave Skill")]
    public Wave wavePrefab;
    public float waveSpawnOffset = 0.6f;

    private Rigidbody2D body;
    private Health health;
    private SlowReceiver slowReceiver;
    private Vector2 facing = Vector2.right;
    private float immobilizedUntil;

    public bool IsImmobilized => Time.time < immobilizedUntil;

    private Vector2 MoveInput => new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));

    private void Awake()
    {
        body = GetComponent<Rigidbody2D>();
        health = GetComponent<Health>();
        slowReceiver = GetComponent<SlowReceiver>();
    }

    private void Update()
    {
        // Facing stays on the last direction walked, so standing still casts the same way.
        if (MoveInput.sqrMagnitude > 0f)
        {
            facing = MoveInput.normalized;
        }

        if (wavePrefab != null && Input.GetButtonDown("Fire1"))
        {
            // Spawned a small offset ahead; Wave exempts its owner until the two separate.
            Wave wave = Instantiate(wavePrefab, body.position + facing * waveSpawnOffset, Quaternion.identity);
            wave.Launch(facing, health);
        }
    }

    private void FixedUpdate()
    {
        body.linearVelocity = IsImmobilized
            ? Vector2.zero
            : MoveInput.normalized * moveSpeed * slowReceiver.SpeedMultiplier;
    }

    public void ApplySlow(float multiplier, float duration)
    {
        slowReceiver.ApplySlow(multiplier, duration);
    }

    public void Immobilize(float duration)
    {
        immobilizedUntil = Time.time + duration;
    }
}
