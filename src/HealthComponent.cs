using System;
using UnityEngine;

/// <summary>
/// Health of a character or object. Damage is scaled by DamageTakenMultiplier, soaked by
/// endurance while the owner blocks, and a negative amount heals.
/// </summary>
public class HealthComponent : MonoBehaviour
{
    public float BaseHealth = 100;

    [SerializeField]
    private float _currentHealth = -1;

    /// <summary>
    /// Takes damage but never drops below 1.
    /// </summary>
    public bool NoDeath;

    /// <summary>
    /// Factor on incoming damage (the owner's defence).
    /// </summary>
    public float DamageTakenMultiplier = 1;

    private float _invincibleUntil = float.NegativeInfinity;

    public event Action<DamageInfo> OnDamageTaken;

    public float CurrentHealth
    {
        get => _currentHealth;
        set => _currentHealth = value;
    }

    public bool IsAlive => _currentHealth > 0;

    /// <summary>
    /// True while a dash's invincibility lasts; hits are ignored.
    /// </summary>
    public bool IsGodMode => Time.time < _invincibleUntil;

    public DeathComponent Death => GetComponent<DeathComponent>();

    public void MakeInvincible(float seconds)
    {
        _invincibleUntil = Mathf.Max(_invincibleUntil, Time.time + seconds);
    }

    private void Awake()
    {
        if (_currentHealth < 0)
        {
            _currentHealth = BaseHealth;
        }
    }

    public void TakeDamage(DamageInfo info)
    {
        if (!IsAlive)
        {
            return;
        }
        float amount = info.BaseAmount;
        if (amount > 0)
        {
            if (IsGodMode)
            {
                return;
            }
            var immortal = GetComponent<ImmortalUntilDamagedByType>();
            if (immortal && immortal.BlocksHit(info))
            {
                return;
            }
            amount *= DamageTakenMultiplier;
            var pc = GetComponent<PlayerController>();
            if (pc && pc.Blocking && pc.EnduranceComponent)
            {
                amount -= pc.EnduranceComponent.Absorb(amount);
            }
        }
        info.Amount = amount;
        _currentHealth = Mathf.Min(_currentHealth - amount, BaseHealth);
        if (NoDeath && _currentHealth < 1)
        {
            _currentHealth = 1;
        }
        OnDamageTaken?.Invoke(info);
        if (!IsAlive)
        {
            var death = Death;
            if (death)
            {
                death.Die();
            }
        }
    }
}
