/*
 * Runs a light boss lunge with fixed values. It picks a random player, locks the direction toward
 * them at once and holds still for 0.7 s. It then lunges at speed 10 for 0.4 s, calling
 * ApplyDamage with 0.5 water damage on each physics step, and holds still for 0.4 s before
 * completing, 1.5 s in all. The phase flags pass state between the delayed steps and the per-frame
 * movement.
 */
using UnityEngine;

namespace Attacks.Boss3
{
    public class Boss3WeakSlap : Boss3BaseAttack
    {
        private float Damage => 0.5f;
        private float WindupTime => 0.7f;
        private float KickTime => 0.4f;
        private float RecoverTime => 0.4f;
        private float LungeSpeed => 10f;

        private Vector2 MoveVector = Vector2.zero;

        private bool Kicking;

        public override void SetupAttack()
        {
            StartWindup();
        }

        public override void Interrupt()
        {
            CompleteAttack();
        }

        public override void OnAttackCompleted()
        {
            CoolingDown = false;
            WindingUp = false;
            Kicking = false;
        }

        private void UpdateMove()
        {
            if (!WindingUp && !CoolingDown)
                Player.Move.DesiredMove = MoveVector * LungeSpeed;
            else
                Player.Move.DesiredMove = Vector2.zero;
        }

        public override void Update()
        {
            UpdateMove();
        }

        public override void FixedUpdate()
        {
            UpdateMove();

            if (Kicking)
            {
                // The result is ignored, so a hit does not cut the lunge short; the slap always
                // runs its full 0.4 s.
                ApplyDamage(TargetCollider, Damage, false, DamageType.Water);
            }
        }

        private void StartWindup()
        {
            var tg = PlayerManager.GetRandomPlayer();
            // The direction is fixed at the start of the windup, so a target that moves during the
            // 0.7 s windup can step out of the line.
            MoveVector = ((Vector2)(tg.transform.position - transform.position)).normalized;
            WindingUp = true;

            RunDelayed(StartKick, WindupTime);
        }

        private void StartKick()
        {
            SoundManager.PlaySpatialSound(transform.position, "Sounds/Bosses/Boss3/Boss3_Weak", null, MixerGroups.Master.Diagetic.Enemies.Mixer, 0.6f);
            Kicking = true;
            WindingUp = false;
            ScreenShake.AddScreenShake(2, 0.2f, 2);

            RunDelayed(() =>
            {
                Kicking = false;
                StartRecover();
            }, KickTime);
        }

        private void StartRecover()
        {
            CoolingDown = true;

            RunDelayed(() =>
            {
                CompleteAttack();
            }, RecoverTime);
        }
    }
}
