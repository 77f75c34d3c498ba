/*
 * Runs a short melee hit. It takes its damage type from PopOverriddenDamageType, with Physical as
 * the fallback argument, plays the miss sound and schedules completion after Duration. Until then,
 * every physics step calls ApplyDamage.
 */
using System;
using UnityEngine;

namespace Attacks.Player
{
    public class SlashAttack : BaseAttack
    {
        public override string AttackName => "Slash";
        public override float EnduranceCost => 3.25f;

        public float Damage = 5;

        public DamageType Type;

        public float Duration = .2f;
        public bool didHit;

        public override void SetupAttack()
        {
            Type = Attacker.PopOverriddenDamageType(DamageType.Physical);
            SoundManager.PlaySpatialSound(transform.position, "Sounds/Player/Attack miss", null, MixerGroups.Master.Diagetic.Players.Mixer, 0.6f);
            didHit = false;
            Collider = Player.GetComponent<Collider2D>();

            Attacker.RunDelayed(() =>
            {
                CompleteAttack();
            }, Duration);
        }

        public override void Interrupt()
        {
            CompleteAttack();
        }

        public override void FixedUpdate()
        {
            var success = ApplyDamage(TargetCollider, Damage, false, Type);
            // didHit limits the hit sound to the first successful step; damage is still attempted
            // on every step.
            if (success && !didHit)
            {
                SoundManager.PlaySpatialSound(transform.position, "Sounds/Player/Slash hit 1", null, MixerGroups.Master.Diagetic.Players.Mixer, 0.6f);
                didHit = true;
            }
        }
    }
}
