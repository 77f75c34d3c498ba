/// <summary>
/// Per-hit scaling filled in by AttackerComponent.ScaleDamage handlers: an optional base damage
/// override and a factor per element.
/// </summary>
public class DamageMultiplier
{
    private readonly float[] _multipliers = new float[(int)DamageType.Count];

    public bool OverridingBaseDamage { get; private set; }
    public float BaseDamage { get; private set; }

    public DamageMultiplier()
    {
        Reset();
    }

    public void Reset()
    {
        OverridingBaseDamage = false;
        BaseDamage = 0;
        for (int i = 0; i < _multipliers.Length; i++)
        {
            _multipliers[i] = 1;
        }
    }

    public float GetDamageMultiplier(DamageType type)
    {
        return _multipliers[(int)type];
    }

    public void SetDamageMultiplier(DamageType type, float multiplier)
    {
        _multipliers[(int)type] = multiplier;
    }
}
