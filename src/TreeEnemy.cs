/*
 * Runs a stationary area attack. When any collider on targetLayers with a Health in its parents is
 * inside attackRadius, it shows a warning, waits, then damages each Health found in the circle at
 * that moment. The isAttacking flag and nextAttackTime allow only one attack at a time and space
 * attacks by the cooldown after each strike. Targets that leave the circle during the warning take
 * no damage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Health))]
public class TreeEnemy : MonoBehaviour
{
    [Header("Attack")]
    public float attackRadius = 3f;
    public float attackDamage = 30f;
    public float warningDuration = 0.9f;
    public float attackCooldown = 2.5f;
    /// <summary>
    /// Filters both detection and damage, so any object with a Health on these layers is hit, not
    /// only the player.
    /// </summary>
    public LayerMask targetLayers;

    [Header("Visual")]
    public GameObject attackWarning;

    private bool isAttacking;
    private float nextAttackTime;

    private void Start()
    {
        if (attackWarning != null)
        {
            attackWarning.SetActive(false);
        }
    }

    private void Update()
    {
        if (isAttacking || Time.time < nextAttackTime)
        {
            return;
        }

        if (!HasTargetInRange())
        {
            return;
        }

        StartCoroutine(Attack());
    }

    private IEnumerator Attack()
    {
        isAttacking = true;

        if (attackWarning != null)
        {
            attackWarning.SetActive(true);
        }

        yield return new WaitForSeconds(warningDuration);

        DamageTargets();

        if (attackWarning != null)
        {
            attackWarning.SetActive(false);
        }

        // The cooldown is counted from the strike, so with the defaults the full cycle takes at
        // least 0.9 + 2.5 = 3.4 seconds.
        nextAttackTime = Time.time + attackCooldown;
        isAttacking = false;
    }

    private bool HasTargetInRange()
    {
        Collider2D[] targets = Physics2D.OverlapCircleAll(
            transform.position,
            attackRadius,
            targetLayers
        );

        foreach (Collider2D target in targets)
        {
            if (target.GetComponentInParent<Health>() != null)
            {
                return true;
            }
        }

        return false;
    }

    private void DamageTargets()
    {
        // The circle is checked again here, so only targets still inside after the warning are
        // hit.
        Collider2D[] targets = Physics2D.OverlapCircleAll(
            transform.position,
            attackRadius,
            targetLayers
        );

        HashSet<Health> damagedTargets = new HashSet<Health>();

        foreach (Collider2D target in targets)
        {
            Health health = target.GetComponentInParent<Health>();

            if (health != null && damagedTargets.Add(health))
            {
                // Damage the parent Health once. This avoids double hits from child colliders.
                health.TakeDamage(attackDamage);
            }
        }
    }
}
