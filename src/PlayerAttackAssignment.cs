using Attacks.Player;
using UnityEngine;

/// <summary>
/// The player's kit. Movesets: 0 = staff Cast (light) and sword Stab (heavy), 1 = Enchant (light)
/// and sword Slash (heavy). Attunement: Fire raises damage and lowers defence, Water raises speed
/// and lowers damage, Earth (Holy) raises defence, shields with stamina and slows.
/// </summary>
public class PlayerAttackAssignment : AttackAssignment
{
    public Transform CastOrigin;
    public Sprite WaterProj;
    public Sprite RockProj;

    public int MaxAmmo = 5;
    public bool DisallowElementSwitch;

    [SerializeField]
    private int _ammoCount;

    [SerializeField]
    private DamageType _selectedMagicType = DamageType.Fire;

    public int AmmoCount
    {
        get => _ammoCount;
        set => _ammoCount = Mathf.Clamp(value, 0, MaxAmmo);
    }

    public DamageType SelectedMagicType
    {
        get => _selectedMagicType;
        set
        {
            _selectedMagicType = value;
            if (Player && Player.Health)
                Player.Health.DamageTakenMultiplier = DefenseMultiplier;
            var card = PlayerStatusUIManager.GetPlayerUI(Player);
            if (card)
                card.UpdateEnchantUI(value);
        }
    }

    public float DamageMultiplier => _selectedMagicType == DamageType.Fire ? 1.5f : _selectedMagicType == DamageType.Water ? 0.75f : 1f;

    /// <summary>
    /// Factor on damage taken.
    /// </summary>
    public float DefenseMultiplier => _selectedMagicType == DamageType.Fire ? 1.5f : _selectedMagicType == DamageType.Holy ? 0.5f : 1f;

    public float SpeedMultiplier => _selectedMagicType == DamageType.Water ? 1.5f : _selectedMagicType == DamageType.Holy ? 0.6f : 1f;

    public bool Blocking => _selectedMagicType == DamageType.Holy;

    /// <summary>
    /// With checkLock, a switch is refused while DisallowElementSwitch is set.
    /// </summary>
    public void SetMagicType(DamageType type, bool checkLock)
    {
        if (checkLock && DisallowElementSwitch)
        {
            Debug.Log($"{name} cannot switch element now");
            return;
        }
        if (type != _selectedMagicType)
            Debug.Log($"{name} attuned to {(type == DamageType.Holy ? "Earth" : type.ToString())}");
        SelectedMagicType = type;
    }

    public void NotifyNoAmmo()
    {
        Debug.Log($"{name} has no staff charges");
    }

    protected override void Awake()
    {
        base.Awake();
        Attacker.ScaleDamage += ScaleDamage;
        SelectedMagicType = _selectedMagicType;
    }

    private void ScaleDamage(DamageInfo info, DamageMultiplier multiplier)
    {
        for (var type = DamageType.Physical; type < DamageType.Count; type++)
            multiplier.SetDamageMultiplier(type, DamageMultiplier);
    }

    protected override void InternalAttackAssign()
    {
        Player.AddAttackPair<CastAttack, StabAttack>();
        Player.AddAttackPair<EnchantAttack, SlashAttack>();
        Player.SetAttackMode(0);
    }
}
