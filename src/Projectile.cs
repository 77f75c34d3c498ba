/*
 * Moves forward along its local right axis each physics step and damages whatever its collider
 * overlaps. ApplyDamage gathers up to 16 overlaps, skips the shooter's hierarchy and objects
 * already hit, and routes damage through the attacker's DealDamage. Overlaps on the "World" layer
 * that take no damage count down WorldHits and can destroy the projectile when DestroyOnEdge is
 * set. DestroyOnImpact ends it at the first damaging hit. Setup must run before FixedUpdate,
 * because damage is dealt through Attacker.
 */
using System.Collections.Generic;
using UnityEngine;

public class Projectile : MonoBehaviour
{
    public float Damage;
    public DamageType Type;
    public Transform IgnoreRoot;
    public bool DestroyOnImpact;
    public AttackerComponent Attacker;
    public Collider2D Collider;
    public float Speed;
    public bool DestroyOnEdge;
    public string impactSound;
    public int WorldHits;

    public bool ContinuousDamage;

    public bool FriendlyFire = true;

    /// <summary>
    /// Objects already touched, so each is hit once unless continuous damage clears this set on
    /// every call.
    /// </summary>
    protected HashSet<GameObject> hitHistory = new HashSet<GameObject>();


    public void Setup(AttackerComponent attacker, float speed, float damage, DamageType type, bool destroyOnImpact = false, string impactSound = null)
    {
        Speed = speed;
        Attacker = attacker;
        Damage = damage;
        Type = type;
        // Ignoring the attacker's root keeps the projectile off its shooter and anything else
        // under the same root.
        IgnoreRoot = attacker.transform.root;
        DestroyOnImpact = destroyOnImpact;
        this.impactSound = impactSound;
    }


    /// <summary>
    /// One buffer shared by all projectiles; any overlaps beyond 16 in a single query are not
    /// reported.
    /// </summary>
    protected static Collider2D[] Overlaps = new Collider2D[16];

    public bool ApplyDamage(Collider2D collider, float amountPerTick, bool continuous = false, DamageType type = DamageType.Physical)
    {
        if (continuous)
        {
            // Clearing lets the same targets be hit again on every call, so continuous damage
            // ticks each physics step.
            hitHistory.Clear();
        }
        ContactFilter2D filter = new ContactFilter2D();
        filter.useTriggers = false;
        filter.NoFilter();
        int count = collider.OverlapCollider(filter, Overlaps);
        for (int i = 0; i < count; ++i)
        {
            var otherCollider = Overlaps[i];

            if (hitHistory.Contains(otherCollider.gameObject))
            {
                continue;
            }
            if (otherCollider.transform.root == IgnoreRoot && IgnoreRoot != null)
            {
                continue;
            }

            // Recorded even for objects without health, so a wall counts against WorldHits only
            // once unless the history is cleared.
            hitHistory.Add(otherCollider.gameObject);

            var health = otherCollider.GetHealthComponent();
            // Targets in god mode fall through to the edge branch below, as objects without health
            // do.
            if (health && !health.IsGodMode)
            {
                Attacker.DealDamage(new DamageInfo
                {
                    Type = type,
                    BaseAmount = amountPerTick,
                    Inflictor = Attacker,
                    origin = collider.bounds.ClosestPoint(otherCollider.transform.position)
                },
                health
                );

                // Returns at once, so the remaining overlaps in the buffer are not processed this
                // step.
                if (DestroyOnImpact)
                {
                    return true;
                }
            }
            else if (DestroyOnEdge)
            {
                if (otherCollider.gameObject.layer == LayerMask.NameToLayer("World"))
                {
                    // Post-decrement: WorldHits 0 destroys on the first wall hit, while WorldHits
                    // 2 survives two and is destroyed on the third.
                    if (WorldHits-- <= 0)
                    {
                        if (impactSound != null)
                        {
                            SoundManager.PlaySpatialSound(transform.position, impactSound, null, MixerGroups.Master.Diagetic.Mixer);
                        }

                        // Destroy is deferred until the end of the frame, so the loop keeps
                        // running over the remaining overlaps.
                        Destroy(gameObject);
                    }
                }
            }
        }
        // Also reached when damage was dealt but DestroyOnImpact is off, so true means only "hit
        // and should be removed".
        return false;
    }

    void FixedUpdate()
    {
        // Speed is in units per second, scaled by the fixed step.
        transform.position += transform.right * Time.fixedDeltaTime * Speed;

        // Anything more than 100 units from the world origin is removed as a stray.
        if (transform.position.magnitude > 100)
        {
            Destroy(gameObject);
            return;
        }

        // Movement still happens while the collider is missing or disabled; only damage is
        // skipped.
        if (!Collider || !Collider.isActiveAndEnabled)
        {
            return;
        }

        bool didDamage = ApplyDamage(Collider, Damage, ContinuousDamage, Type);
        if (didDamage && DestroyOnImpact)
        {
            if (impactSound != null)
            {
                SoundManager.PlaySpatialSound(transform.position, impactSound, null, MixerGroups.Master.Diagetic.Mixer);
            }
            Destroy(gameObject);
        }
    }
}
