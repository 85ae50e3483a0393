/*
 * Flies at the velocity Launch sets and removes itself after lifetime seconds, or on its first
 * trigger contact with an object or parent that carries a PlayerController, which it roots.
 */
using UnityEngine;

/// <summary>
/// Spider web that flies straight and roots the player it touches; passes through everything else.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
public class WebProjectile : MonoBehaviour
{
    [Header("Web")]
    public float speed = 6f;
    public float rootDuration = 1.5f;
    public float lifetime = 3f;

    private Rigidbody2D body;

    private void Awake()
    {
        body = GetComponent<Rigidbody2D>();
    }

    private void Start()
    {
        Destroy(gameObject, lifetime);
    }

    public void Launch(Vector2 direction)
    {
        body.linearVelocity = direction.normalized * speed;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        PlayerController playerController = other.GetComponentInParent<PlayerController>();

        if (playerController == null)
        {
            return;
        }

        // Immobilize overwrites the end time, so a new hit roots for 1.5 s from now even if more
        // time was left.
        playerController.Immobilize(rootDuration);
        Destroy(gameObject);
    }
}
