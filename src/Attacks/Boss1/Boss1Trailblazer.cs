/*
 * Runs a boss lunge that winds up, then charges in a straight line at a target while emitting
 * flame particles. The charge ends on a hit, on touching world geometry, or after KickTime.
 * StartWindup picks the target; when WindupTime elapses, the direction is fixed from where that
 * target is at that moment and StartKick begins. While Kicking, FixedUpdate emits particles,
 * shakes the screen, tries fire damage and, after HitWorldDelay, checks for overlap with the World
 * layer. Any of these endings calls StartRecover, which fades the blaze sound and completes the
 * attack after RecoverTime.
 */
using UnityEngine;
using UnityEngine.Rendering;
using Attacks;
using UnityEngine.Audio;

namespace Attacks.Boss1
{
    public class Boss1Trailblazer : Boss1BaseAttack
    {
        [SerializeField] private float _LungeSpeed = 1;
        public float LungeSpeed { get { return Configuration.GlobalConfig.GetConfiguredOverride(_LungeSpeed, "Boss1.Attacks.Trailblazer.LungeSpeed"); } }

        [SerializeField] private float _Damage = 3;
        public float Damage { get { return Configuration.GlobalConfig.GetConfiguredOverride(_Damage, "Boss1.Attacks.Trailblazer.Damage"); } set { _Damage = value; } }

        [SerializeField] private float _WindupTime = 0.3f;
        public float WindupTime { get { return Configuration.GlobalConfig.GetConfiguredOverride(_WindupTime, "Boss1.Attacks.Trailblazer.WindupTime"); } }

        [SerializeField] private float _KickTime = 0.3f;
        public float KickTime { get { return Configuration.GlobalConfig.GetConfiguredOverride(_KickTime, "Boss1.Attacks.Trailblazer.KickTime"); } }

        [SerializeField] private float _HitWorldDelay;
        public float HitWorldDelay { get { return Configuration.GlobalConfig.GetConfiguredOverride(_HitWorldDelay, "Boss1.Attacks.Trailblazer.HitWorldDelay"); } }

        [SerializeField] private float _KickDamageTime = 0.2f;
        public float KickDamageTime { get { return Configuration.GlobalConfig.GetConfiguredOverride(_KickDamageTime, "Boss1.Attacks.Trailblazer.KickDamageTime"); } }

        [SerializeField] private float _RecoverTime = 1;
        public float RecoverTime { get { return Configuration.GlobalConfig.GetConfiguredOverride(_RecoverTime, "Boss1.Attacks.Trailblazer.RecoverTime"); } }

        private bool canHitWorld;
        private bool Kicking;
        private AudioSource BlazeSound;

        public override void SetupAttack()
        {
            base.SetupAttack();

            // Reset here; StartKick assigns the sound that StartRecover later fades.
            BlazeSound = null;
            StartWindup();
        }

        public override void Interrupt()
        {
            base.Interrupt();
            CompleteAttack();
        }

        public override void OnAttackCompleted()
        {
            base.OnAttackCompleted();
            CoolingDown = WindingUp = Kicking = false;
        }

        private Vector2 MoveVector = Vector2.zero;
        private void UpdateMove()
        {
            // Movement is requested only during the charge, while winding up and recovering hold
            // the boss still.
            if (!WindingUp && !CoolingDown)
            {
                Player.Move.DesiredMove = MoveVector * LungeSpeed;
            }
            else
            {
                Player.Move.DesiredMove = Vector2.zero;
            }
        }

        public override void Update()
        {
            UpdateMove();
        }

        Collider2D[] worldHits = new Collider2D[8];
        public override void FixedUpdate()
        {
            UpdateMove(); //Prevent flickering during motion update

            if (Kicking)
            {
                // Four particles per physics step. The integer overloads of Random.Range give a
                // whole-number rotation from -15 to 14 and a speed and size of 1 or 2, while
                // lifetime is a float from 0.5 to 1.
                for (int i = 0; i < 4; i++)
                {
                    ParticleSystem.EmitParams ep = new ParticleSystem.EmitParams();
                    ep.position = Assignment.TrailblazerOrigin.position;
                    ep.rotation3D = new Vector3(0, 0, Random.Range(-15, 15));
                    ep.velocity = (Vector2.up + Random.insideUnitCircle).normalized * Random.Range(1, 3);
                    ep.startSize = Random.Range(1, 3);
                    ep.startLifetime = Random.Range(0.5f, 1);
                    Assignment.FlameRingParticleSystem.Emit(ep, 1);
                }

                ScreenShake.AddScreenShake(2f, 0.5f, 8);

                // A hit ends the charge at once; otherwise, once HitWorldDelay has passed,
                // overlapping world geometry ends it.
                if (ApplyDamage(TargetCollider, Damage, false, DamageType.Fire))
                {
                    StartRecover();
                }
                else if (TargetCollider && canHitWorld)
                {
                    ContactFilter2D filter = new ContactFilter2D();
                    // SetLayerMask and useTriggers come after NoFilter, so the World mask without
                    // triggers is the filter left in effect.
                    filter.NoFilter();
                    filter.useTriggers = false;
                    filter.SetLayerMask(LayerMask.GetMask("World"));

                    // Only the count matters; the buffer is reused every step and holds up to
                    // eight overlapping colliders.
                    int worldHitCount = TargetCollider.OverlapCollider(filter, worldHits);
                    if (worldHitCount > 0)
                    {
                        StartRecover();
                    }
                }
            }
        }

        private void StartWindup()
        {
            PlayerController tg = PickTarget();
            WindingUp = true;

            RunDelayed(() =>
            {
                // Aimed at where the target stands when the windup ends, not where it stood when
                // it was picked.
                MoveVector = (tg.transform.position - transform.position).normalized;
                StartKick();
            }, WindupTime);
        }

        private void StartKick()
        {
            BlazeSound = SoundManager.PlaySpatialSound(transform.position, "Sounds/Bosses/Boss1/Boss1_Trailblazer", null, MixerGroups.Master.Diagetic.Enemies.Mixer, 0.6f);
            // Contact with world geometry is ignored until HitWorldDelay passes, so touching
            // geometry at the start of the charge does not end it.
            canHitWorld = false;
            WindingUp = false;

            ScreenShake.AddScreenShake(5f, 0.65f, 4f);

            Kicking = true;

            RunDelayed(() => {
                canHitWorld = true;
            }, HitWorldDelay);

            RunDelayed(() => {
                // The CoolingDown check prevents a second recovery when a hit or a wall has
                // already started one.
                if (!CoolingDown) StartRecover();
            }, KickTime);
        }

        private void StartRecover()
        {
            // Fades over a quarter second the sound started in StartKick.
            BlazeSound.FadeOut(0.25f);

            Kicking = false;
            // Setting CoolingDown also makes UpdateMove stop the boss.
            CoolingDown = true;

            RunDelayed(() =>
            {
                CompleteAttack();
            }, RecoverTime);
        }
    }
}
