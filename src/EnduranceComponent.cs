using UnityEngine;

/// <summary>
/// Stamina: spent by attacks, dashes and blocking, regained at RegenRate per second. Running out
/// starts a lockout (until InsufficientRecoverTime) with no spending and no regeneration; there is
/// no regeneration while the owner blocks (Earth).
/// </summary>
public class EnduranceComponent : MonoBehaviour
{
    public float BaseEndurance = 20;
    public float RegenRate = 4;
    public float RecoverTime = 1.5f;

    [SerializeField]
    private float _currentEndurance = -1;

    public float CurrentEndurance
    {
        get => _currentEndurance;
        set => _currentEndurance = value;
    }

    /// <summary>
    /// Time.timeSinceLevelLoad at which the lockout ends.
    /// </summary>
    public float InsufficientRecoverTime { get; private set; } = float.NegativeInfinity;

    private bool LockedOut => Time.timeSinceLevelLoad < InsufficientRecoverTime;

    private void Awake()
    {
        if (_currentEndurance < 0)
        {
            _currentEndurance = BaseEndurance;
        }
    }

    public bool TrySpend(float amount)
    {
        if (amount <= 0)
        {
            return true;
        }
        if (LockedOut)
        {
            return false;
        }
        if (_currentEndurance < amount)
        {
            InsufficientRecoverTime = Time.timeSinceLevelLoad + RecoverTime;
            return false;
        }
        _currentEndurance -= amount;
        return true;
    }

    /// <summary>
    /// Soaks up to amount of damage; returns how much was soaked.
    /// </summary>
    public float Absorb(float amount)
    {
        float soaked = Mathf.Min(amount, Mathf.Max(_currentEndurance, 0));
        _currentEndurance -= soaked;
        if (soaked < amount)
        {
            InsufficientRecoverTime = Time.timeSinceLevelLoad + RecoverTime;
        }
        return soaked;
    }

    private void Update()
    {
        var pc = GetComponent<PlayerController>();
        if (LockedOut || (pc && pc.Blocking))
        {
            return;
        }
        _currentEndurance = Mathf.Min(BaseEndurance, _currentEndurance + RegenRate * Time.deltaTime);
    }
}
