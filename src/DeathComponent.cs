using System;
using UnityEngine;

/// <summary>
/// Raised once when its HealthComponent reaches 0. Minions set DestroyOnDeath to vanish.
/// </summary>
public class DeathComponent : MonoBehaviour
{
    public bool DestroyOnDeath;
    public float DestroyDelay;

    public event Action OnDeath;

    public void Die()
    {
        Debug.Log($"{name} died");
        OnDeath?.Invoke();
        if (DestroyOnDeath)
        {
            Destroy(gameObject, DestroyDelay);
        }
    }
}
