using UnityEngine;

/// <summary>
/// One hit. BaseAmount is what the attacker deals; Amount is what the victim finally took.
/// </summary>
public class DamageInfo
{
    public float BaseAmount { get; set; }
    public float Amount { get; set; }
    public AttackerComponent Inflictor { get; set; }
    public DamageType Type { get; set; }
    public Vector3 origin { get; set; }

    public void ScaleBaseDamage(float multiplier)
    {
        BaseAmount *= multiplier;
    }
}
