/*
 * Runs a dash stab. After a 0.1 s delay it moves at 20 along a fixed direction for 0.3 s, calling
 * ApplyDamage each physics step. The first success plays the hit sound and, for player-controlled
 * characters, adds one ammo. The direction is the current movement input, or the facing from the
 * animator's x scale when input is near zero.
 */
using System;
using UnityEngine;

namespace Attacks.Player
{
    public class StabAttack : BaseAttack
    {
        public override string AttackName => "Stab";
        public override float EnduranceCost => 5.5f;

        public float Damage => 6;

        public DamageType Type;

        public bool didHit;

        private bool active;
        private Vector3 move;

        public override void SetupAttack()
        {
            Type = Attacker.PopOverriddenDamageType(DamageType.Physical);
            SoundManager.PlaySpatialSound(transform.position, "Sounds/Player/Attack miss", null, MixerGroups.Master.Diagetic.Players.Mixer, 0.6f);
            didHit = false;

            move = Player.Move.DesiredMove;

            // A sqrMagnitude below 0.1 means input under about 0.32; for example, (0.2, 0.2) gives
            // 0.08 and falls back to facing.
            if (Player.Move.DesiredMove.sqrMagnitude < 0.1f)
                move = Player.transform.right * Mathf.Sign(Player.Anim.Anim.transform.localScale.x);

            active = false;

            // Normalizing makes the dash speed 20 however far the stick is pushed.
            move = move.normalized;

            Collider = Player.GetComponent<Collider2D>();

            Attacker.RunDelayed(() =>
            {
                active = true;

                // The completion timer starts only when the dash begins, so the attack lasts 0.4 s
                // in all.
                Attacker.RunDelayed(() =>
                {
                    CompleteAttack();
                }, 0.3f);
            }, 0.1f);
        }

        public override void Interrupt()
        {
            CompleteAttack();
        }

        public override void OnAttackCompleted()
        {
            didHit = false;
        }

        public override void Update()
        {
            if (active) 
                Player.Move.DesiredMove = move * 20;
            else
                Player.Move.DesiredMove = Vector2.zero;
        }

        public override void FixedUpdate()
        {
            if (active)
            {
                var success = ApplyDamage(TargetCollider, Damage, false, Type);

                if (success && !didHit)
                {
                    if (Player.IsPlayer) Player.PlayerAssignment.AmmoCount++;
                    SoundManager.PlaySpatialSound(transform.position, "Sounds/Player/Jab hit", null, MixerGroups.Master.Diagetic.Players.Mixer, 0.6f);
                    didHit = true;
                }
            }
        }
    }
}
