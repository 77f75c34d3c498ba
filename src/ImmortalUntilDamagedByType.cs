using UnityEngine;

/// <summary>
/// Shields its HealthComponent until a hit of Type lands; that hit breaks the shield and counts.
/// </summary>
public class ImmortalUntilDamagedByType : MonoBehaviour
{
    public DamageType Type;

    [SerializeField]
    private bool _isImmortal = true;

    public bool IsImmortal => _isImmortal;

    /// <summary>
    /// Whether the shield stops this hit.
    /// </summary>
    public bool BlocksHit(DamageInfo info)
    {
        if (!_isImmortal || !enabled)
        {
            return false;
        }
        if (info.Type == Type)
        {
            _isImmortal = false;
            Debug.Log($"{name}'s shield is broken");
            return false;
        }
        return true;
    }
}
