using UnityEngine;

/// <summary>
/// Hit points of the player or a foe. The object is destroyed when they reach zero, so callers
/// holding a reference see it become null and stop.
/// </summary>
public class Health : MonoBehaviour
{
    [Header("Health")]
    public float maxHealth = 100f;

    public float CurrentHealth { get; private set; }

    public bool IsDead => CurrentHealth <= 0f;

    private void Awake()
    {
        CurrentHealth = maxHealth;
    }

    public void TakeDamage(float amount)
    {
        // A dead object is already on its way out; further hits change nothing.
        if (IsDead)
        {
            return;
        }

        CurrentHealth = Mathf.Max(0f, CurrentHealth - amount);

        if (IsDead)
        {
            Destroy(gameObject);
        }
    }
}
