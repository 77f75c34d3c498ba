using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One attack of a moveset. AttackerComponent starts it (Initialize → SetupAttack), ticks it while
/// it is the current attack, and it ends with CompleteAttack. A plain BaseAttack is an empty slot.
/// </summary>
public class BaseAttack : ScriptableObject
{
    public AttackerComponent Attacker { get; private set; }

    public PlayerController Player => Attacker ? Attacker.Player : null;

    public Transform transform => Player.transform;

    public virtual string AttackName => GetType().Name;

    public virtual float EnduranceCost => 0;

    /// <summary>
    /// Victims already hit during this attack.
    /// </summary>
    protected HashSet<GameObject> hitHistory = new HashSet<GameObject>();

    /// <summary>
    /// Hitbox override; without it the owner's AttackAssignment colliders are used.
    /// </summary>
    public Collider2D Collider { get; set; }

    public Collider2D TargetCollider
    {
        get
        {
            if (Collider)
                return Collider;
            var assignment = Attacker ? Attacker.AttackAssignment : null;
            if (!assignment)
                return null;
            var list = Attacker.HeavyAttack == this && assignment.HeavyAttackColliders.Count > 0
                ? assignment.HeavyAttackColliders
                : assignment.LightAttackColliders;
            return list.Count > 0 ? list[0] : null;
        }
    }

    private bool _windingUp;
    private bool _coolingDown;

    /// <summary>
    /// The phase flags live on the owner's animation component when it has one, so an attack and
    /// its animation always agree.
    /// </summary>
    public bool WindingUp
    {
        get => Player && Player.Anim ? Player.Anim.WindingUp : _windingUp;
        set
        {
            _windingUp = value;
            if (Player && Player.Anim)
                Player.Anim.WindingUp = value;
        }
    }

    public bool CoolingDown
    {
        get => Player && Player.Anim ? Player.Anim.CoolingDown : _coolingDown;
        set
        {
            _coolingDown = value;
            if (Player && Player.Anim)
                Player.Anim.CoolingDown = value;
        }
    }

    public bool IsCurrentAttack => Attacker && Attacker.CurrentAttack == this;

    /// <summary>
    /// Binds the attack to its owner when a moveset registers it.
    /// </summary>
    public void Bind(AttackerComponent attacker)
    {
        Attacker = attacker;
    }

    public void Initialize(AttackerComponent attacker)
    {
        Attacker = attacker;
        hitHistory.Clear();
        WindingUp = false;
        CoolingDown = false;
        SetupAttack();
    }

    public virtual void SetupAttack()
    {
    }

    public virtual void Update()
    {
    }

    public virtual void FixedUpdate()
    {
    }

    public virtual void Interrupt()
    {
        CompleteAttack();
    }

    public virtual void AttackButtonReleased()
    {
    }

    /// <summary>
    /// Ends the attack if it is the current one; does nothing otherwise.
    /// </summary>
    public void CompleteAttack()
    {
        if (!IsCurrentAttack)
            return;
        Attacker.CurrentAttack = null;
        OnAttackCompleted();
        WindingUp = false;
        CoolingDown = false;
    }

    public virtual void OnAttackCompleted()
    {
    }

    public void RunDelayed(Action act, float delay)
    {
        Attacker.RunDelayed(act, delay);
    }

    public void WaitFrames(Action act, int frames)
    {
        Attacker.WaitFrames(act, frames);
    }

    private static readonly Collider2D[] Overlaps = new Collider2D[32];

    /// <summary>
    /// Damages each health that area touches, once per attack (every call when continuous), never
    /// the owner's own hierarchy. True if something was damaged.
    /// </summary>
    public bool ApplyDamage(Collider2D area, float amount, bool continuous = false, DamageType type = DamageType.Physical)
    {
        if (continuous)
            hitHistory.Clear();
        if (!area || !area.isActiveAndEnabled)
            return false;
        var filter = new ContactFilter2D();
        filter.NoFilter();
        int count = area.OverlapCollider(filter, Overlaps);
        bool hit = false;
        for (int i = 0; i < count; i++)
        {
            var other = Overlaps[i];
            hit |= Hit(other, amount, type, area.bounds.ClosestPoint(other.transform.position));
        }
        return hit;
    }

    /// <summary>
    /// Damages what a ray from origin along ray (its length is the reach) passes through.
    /// </summary>
    public bool ApplyDamage(Vector2 origin, Vector2 ray, float amount, bool continuous, DamageType type)
    {
        if (continuous)
            hitHistory.Clear();
        bool hit = false;
        foreach (var rh in Physics2D.RaycastAll(origin, ray, ray.magnitude))
        {
            hit |= Hit(rh.collider, amount, type, rh.point);
        }
        return hit;
    }

    private bool Hit(Collider2D other, float amount, DamageType type, Vector3 point)
    {
        if (other.transform.root == transform.root)
            return false;
        var health = other.GetHealthComponent();
        if (!health || health.IsGodMode || health.transform.root == transform.root || hitHistory.Contains(health.gameObject))
            return false;
        hitHistory.Add(health.gameObject);
        Attacker.DealDamage(new DamageInfo
        {
            Type = type,
            BaseAmount = amount,
            Inflictor = Attacker,
            origin = point
        }, health);
        return true;
    }
}
