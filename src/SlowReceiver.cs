using UnityEngine;

/// <summary>
/// Holds the slow currently on its object; movers multiply their speed by SpeedMultiplier.
/// </summary>
public class SlowReceiver : MonoBehaviour
{
    private float slowMultiplier = 1f;
    private float slowEndTime;

    public float SpeedMultiplier => Time.time < slowEndTime ? slowMultiplier : 1f;

    public void ApplySlow(float multiplier, float duration)
    {
        // The latest slow replaces the one before, even when it is weaker or shorter.
        slowMultiplier = multiplier;
        slowEndTime = Time.time + duration;
    }
}
