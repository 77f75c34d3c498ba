using UnityEngine;

/// <summary>
/// A hurtbox whose damage goes to another object's health.
/// </summary>
public class HealthReference : MonoBehaviour
{
    public HealthComponent Health;
}
