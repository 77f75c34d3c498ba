/*
 * Runs a boss lunge attack as a chain of delayed phases. Setup picks a target and starts the
 * windup. When WindupTime ends, the direction toward that target is fixed and the kick begins: the
 * boss moves at LungeSpeed while FixedUpdate emits flames, shakes the screen and tries to damage.
 * A hit, or World contact after HitWorldDelay, ends the kick early; otherwise KickTime ends it.
 * Recovery then completes the attack after RecoverTime. The WindingUp, Kicking and CoolingDown
 * flags carry the phase between the delayed callbacks and the per-frame updates.
 */
using System;
using Configuration;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Attacks.Boss3
{
    public class Boss3Trailblazer : Boss3BaseAttack
    {
        [SerializeField] private float _LungeSpeed = 1;

        /// <summary>
        /// Each tunable is read through GlobalConfig.GetConfiguredOverride, with the serialized
        /// field passed as the default and one key per setting.
        /// </summary>
        public float LungeSpeed => GlobalConfig.GetConfiguredOverride(_LungeSpeed, "Boss3.Attacks.Trailblazer.LungeSpeed");

        [SerializeField] private float _Damage = 3;

        public float Damage
        {
            get => GlobalConfig.GetConfiguredOverride(_Damage, "Boss3.Attacks.Trailblazer.Damage");
            set => _Damage = value;
        }

        [SerializeField] private float _WindupTime = .3f;

        public float WindupTime => GlobalConfig.GetConfiguredOverride(_WindupTime, "Boss3.Attacks.Trailblazer.WindupTime");

        [SerializeField] private float _KickTime = .3f;

        public float KickTime => GlobalConfig.GetConfiguredOverride(_KickTime, "Boss3.Attacks.Trailblazer.KickTime");

        [SerializeField] private float _HitWorldDelay = 0f;
        public float HitWorldDelay => GlobalConfig.GetConfiguredOverride(_HitWorldDelay, "Boss3.Attacks.Trailblazer.HitWorldDelay");

        [SerializeField] private float _KickDamageTime = .2f;

        public float KickDamageTime => GlobalConfig.GetConfiguredOverride(_KickDamageTime, "Boss3.Attacks.Trailblazer.KickDamageTime");

        [SerializeField] private float _RecoverTime = 1;

        public float RecoverTime => GlobalConfig.GetConfiguredOverride(_RecoverTime, "Boss3.Attacks.Trailblazer.RecoverTime");

        private Vector2 MoveVector = Vector2.zero;

        /// <summary>
        /// This buffer is reused for the wall check, so FixedUpdate allocates no array; any count
        /// above zero ends the kick, so room for 8 results is enough.
        /// </summary>
        Collider2D[] worldHits = new Collider2D[8];

        private bool canHitWorld;

        private bool Kicking;

        private AudioSource BlazeSound;

        public override void SetupAttack()
        {
            base.SetupAttack();
            BlazeSound = null;
            StartWindup();
        }

        public override void Interrupt()
        {
            CompleteAttack();
        }

        public override void OnAttackCompleted()
        {
            base.OnAttackCompleted();
            CoolingDown = false;
            WindingUp = false;
            Kicking = false;
        }

        private void UpdateMove()
        {
            // Movement only happens in the kick phase, so windup and recovery hold the boss still.
            // A target at offset (3, 4) gives a MoveVector of (0.6, 0.8), which becomes
            // DesiredMove at the default speed of 1.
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
                // Four particles are emitted per physics step; the integer Random.Range overloads
                // exclude the max, so rotation is -15..14 degrees and speed and size are 1 or 2.
                for (int i = 0; i < 4; i++)
                {
                    ParticleSystem.EmitParams particleOverrides = new()
                    {
                        position = Assignment.TrailblazerOrigin.position,
                        rotation3D = new(0, 0, Random.Range(-15, 15)),
                        velocity = (Vector2.up + Random.insideUnitCircle).normalized * Random.Range(1, 3),
                        startSize = Random.Range(1, 3),
                        startLifetime = Random.Range(0.5f, 1f),
                    };
                    Assignment.FlameRingParticleSystem.Emit(particleOverrides, 1);
                }
                ScreenShake.AddScreenShake(2, 0.5f, 8);
                bool Hit = ApplyDamage(TargetCollider, Damage, false, DamageType.Fire);

                if (Hit)
                {
                    StartRecover();
                }
                else if (TargetCollider && canHitWorld)
                {
                    ContactFilter2D filter = new();
                    filter.NoFilter();
                    // Only non-trigger colliders on the World layer count, so walls stop the lunge
                    // but trigger volumes do not.
                    filter.useTriggers = false;
                    filter.SetLayerMask(LayerMask.GetMask("World"));
                    int worldHitCount = TargetCollider.OverlapCollider(filter, worldHits);
                    if (worldHitCount > 0)
                        StartRecover();
                }
            }
        }

        private void StartWindup()
        {
            var tg = PickTarget();
            WindingUp = true;

            RunDelayed(() =>
            {
                // The direction is taken when the windup ends, not when the target is picked, so
                // the lunge aims where the target stands at that moment.
                MoveVector = ((Vector2)(tg.transform.position - transform.position)).normalized;
                StartKick();
            }, WindupTime);
        }

        private void StartKick()
        {
            BlazeSound = SoundManager.PlaySpatialSound(transform.position, "Sounds/Bosses/Boss1/Boss1_Trailblazer", null, MixerGroups.Master.Diagetic.Enemies.Mixer, 0.6f);
            // canHitWorld stays false for HitWorldDelay, so a kick that starts against a wall does
            // not end at once.
            canHitWorld = false;
            WindingUp = false;
            ScreenShake.AddScreenShake(5, 0.65f, 4);
            Kicking = true;
            RunDelayed(() => { canHitWorld = true; }, HitWorldDelay);
            RunDelayed(() =>
            {
                // A hit or wall contact may already have started recovery; this check stops a
                // second StartRecover and a second CompleteAttack from being scheduled.
                if (!CoolingDown)
                    StartRecover();
            }, KickTime);
        }

        private void StartRecover()
        {
            BlazeSound.FadeOut(0.25f);
            Kicking = false;
            CoolingDown = true;

            RunDelayed(() =>
            {
                CompleteAttack();
            }, RecoverTime);
        }
    }
}
